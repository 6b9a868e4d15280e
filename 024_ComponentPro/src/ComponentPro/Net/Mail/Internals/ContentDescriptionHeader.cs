/*
 * Keeps one header value as an immutable string, and only the public constructor checks it as
 * unstructured text. Clone and LoadFromReader go through the private constructor and skip that
 * check, but null is still rejected on every path. LoadFromReader unfolds the reader's raw value
 * before storing it, and Encode folds it again through MimeUtils.FoldText with a limit of 256.
 */
namespace ComponentPro.Net.Mail.Internals
{
  using System;
  using System.IO;

  using ComponentPro.Net.Mail;

  sealed class ContentDescriptionHeader : IHeader
  {
    #region Constructors

    public ContentDescriptionHeader(string value)
      : this(value, true) { }

    ContentDescriptionHeader(string value, bool assertValue)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      if (assertValue)
        HeaderUtils.AssertUnstructuredText(value, "value", true);
      this._value = value;
    }

    #endregion

    #region Fields

    private readonly string _value;

    #endregion

    #region IHeader Implementation
    public IHeader Clone()
    {
      return new ContentDescriptionHeader(this._value, false);
    }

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
      MimeUtils.FoldText(writer, this._value, 256);
    }
    #endregion

    internal static IHeader LoadFromReader(HeaderReader reader)
    {
		// The raw value is unfolded here so the stored text carries no folding, and Encode can
		// refold it from scratch.
		string val = MimeUtils.UnfoldText(reader.CurrentRawValue);
        return new ContentDescriptionHeader(val, false);
    }
  }
}
