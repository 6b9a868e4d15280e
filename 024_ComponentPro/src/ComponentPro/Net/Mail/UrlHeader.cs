/*
 * Holds one URL as a mail header value, taken from a Uri's absolute form, a checked string, or
 * parsed header text, and written back inside angle brackets. Parse rebuilds the URL from raw
 * text, while Clone and Parse skip the string checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Mail
{
  internal class UrlHeader : IHeader {
    private readonly string url;

    public UrlHeader(Uri url) {
      if (url is null)
        throw new ArgumentNullException("url");

      string absoluteUri = url.AbsoluteUri;
      ArgumentValidator.ValidateString(absoluteUri, "url", false);
      this.url = absoluteUri;
    }

    public UrlHeader(string url)
      : this(url, true) {
    }

    /// <summary>
    /// The flag lets Clone and Parse skip the null and string checks, since their input comes from
    /// an existing header or from text already parsed.
    /// </summary>
    private UrlHeader(string url, bool validate) {
      if (validate) {
        if (url is null)
          throw new ArgumentNullException("url");
        ArgumentValidator.ValidateString(url, "url", false);
      }

      this.url = url;
    }

    public static implicit operator UrlHeader(Uri url) => new UrlHeader(url);

    public IHeader Clone() => new UrlHeader(this.url, false);

    public string Url => this.url;

    public override string ToString() => this.url;

    public void Encode(TextWriter writer) {
      if (writer is null)
        throw new ArgumentNullException("writer");
      writer.Write("<" + this.url + ">");
    }

    internal static UrlHeader Parse(HeaderReader reader) {
      reader.SkipWhitespace(new char[0]);
      StringBuilder stringBuilder = new StringBuilder();
      // Reading stops at the first '>' or at end of input, so text with no closing bracket keeps
      // everything read.
      while (!reader.IsAtEnd) {
        char ch = reader.ReadChar();
        if (ch == '>')
          break;
        if (ch == '\t')
          continue;
        // A '<' clears everything gathered so far, so "x <a b>" yields "a%20b": the space is
        // written as a percent sign and two hex digits.
        if (ch == '<')
          stringBuilder.Length = 0;
        else if (ch <= ' ' || ch == '\x007F')
          stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "%{0:X2}", (byte)ch);
        else
          stringBuilder.Append(ch);
      }
      return new UrlHeader(stringBuilder.ToString(), false);
    }
  }
}
