/*
 * Stores one header's data as an immutable string, and the public constructor validates it as
 * unstructured text. Clone copies the stored text and LoadFromReader takes the reader's unfolded
 * raw value, both without validation. Encode folds with a limit of 76, not the 256 used by
 * ContentDescriptionHeader.
 */
namespace ComponentPro.Net.Mail.Internals
{
  using System;
  using System.IO;

  using ComponentPro.Net.Mail;

  sealed class DataHeader : IHeader
  {
    #region Constructors

    public DataHeader(string data)
      : this(data, true) { }

    /// <summary>
    /// Passing false skips only the text check; the null check still runs, so a null from any
    /// caller throws.
    /// </summary>
    DataHeader(string data, bool assertValue)
    {
      if (data == null)
        throw new ArgumentNullException("data");
      if (assertValue)
        HeaderUtils.AssertUnstructuredText(data, "data", true);
      this._value = data;
    }

    #endregion

    #region Fields

    private readonly string _value;

    #endregion

    #region IHeader Implementation
    public IHeader Clone()
    {
      return new DataHeader(this._value, false);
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
      MimeUtils.FoldText(writer, this._value, 76);
    }
    #endregion

    internal static IHeader LoadFromReader(HeaderReader reader)
    {
      string val = MimeUtils.UnfoldText(reader.CurrentRawValue);
      return new DataHeader(val, false);
    }
  }
}
