/*
 * Holds a generic header value, and the public constructor requires it to be US-ASCII text. Clone
 * and LoadFromReader skip that check and instead rewrite line breaks to CRLF. LoadFromReader
 * starts from CurrentHeaderValue rather than the raw value and runs NormalizeNewLines on it before
 * the constructor normalizes again. Encode uses a FoldText overload with two flags and a limit of
 * 108.
 */
namespace ComponentPro.Net.Mail.Internals
{
  using System;
  using System.IO;

  using ComponentPro.Net.Mail;

  sealed class GenericHeaderV3 : IHeader
  {
    #region Constructors

    public GenericHeaderV3(string value)
      : this(value, true) { }

    GenericHeaderV3(string value, bool assertValue)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      // The unchecked path drops every CR and expands each LF to CRLF, so "a\r\nb\rc" becomes
      // "a\r\nbc". A lone CR is lost, while CRLF input comes out unchanged, so repeated Clone
      // calls keep the value stable.
      if (assertValue)
        HeaderUtils.AssertUsAsciiText(value, "value", true);
      else
        value = value.Replace("\r", "").Replace("\n", "\r\n");

      this._value = value;
    }

    #endregion

    #region Fields

    private readonly string _value;

    #endregion

    #region IHeader Implementation

    public IHeader Clone()
    {
      return new GenericHeaderV3(this._value, false);
    }

    public string Value
    {
      get { return this._value; }
    }

    /// <summary>
    /// Returns the value of this header.
    /// </summary>
    public override string ToString()
    {
      return this._value;
    }

    /// <summary>
    /// Writes this header out to the given <c>TextWriter</c>.
    /// </summary>
    /// <param name="writer">Writer to encode header to.</param>
    /// <exception cref="ArgumentNullException"><paramref name="writer"/> is null.</exception>
    public void Encode(TextWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");
      MimeUtils.FoldText(writer, this._value, true, false, 108);
    }

    #endregion

    #region HeaderLoadHandler
    internal static IHeader LoadFromReader(HeaderReader reader)
    {
      string val = reader.CurrentHeaderValue;
      val = HeaderUtils.NormalizeNewLines(val);
      return new GenericHeaderV3(val, false);
    }

    #endregion
  }
}
