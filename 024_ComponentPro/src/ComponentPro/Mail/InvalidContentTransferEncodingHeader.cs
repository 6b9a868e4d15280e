/*
 * Holds a Content-Transfer-Encoding header value as a list of text elements. Create reads atoms
 * and dots from the parser until end of input or a non-atom char. ToString and Length join the
 * elements with single spaces, except between two PreservableLwsp elements in a row, and Encode
 * writes that joined text as an unstructured value folded at 76.
 */
namespace ComponentPro.Mail {
  using ComponentPro.Net.Mail;
  using System;
  using System.Collections;
  using System.IO;
  using System.Text;

  class InvalidContentTransferEncodingHeader : IHeader {
    private readonly ArrayList elements;

    public InvalidContentTransferEncodingHeader(String headerValue) {
      this.elements = new ArrayList();
      this.elements.Add(new Atom(headerValue));
    }

    /// <summary>
    /// ArrayList.Clone is shallow, so a clone shares element objects but has its own list.
    /// </summary>
    private InvalidContentTransferEncodingHeader(ArrayList elements) {
      this.elements = (ArrayList)elements.Clone();
    }

    public IHeader Clone() {
      return new InvalidContentTransferEncodingHeader(this.elements);
    }

    public InvalidContentTransferEncodingHeader() {
      this.elements = new ArrayList();
    }

    /// <summary>
    /// Atoms with header line breaks become PreservableLwsp with the breaks removed. If the flag is
    /// false and elements exist, all text and the new element are merged with no space into one
    /// Atom, e.g. "7" and "bit" give "7bit".
    /// </summary>
    public void AddElement(TextElement element, bool allowsToJoinWithPrecedingElement) {
      if (element is Atom) {
        element = PreservableLwsp.Create(element);
      }

      if (allowsToJoinWithPrecedingElement || this.elements.Count == 0) {
        this.elements.Add(element);
        return;
      }

      String joined = this.ToString() + element.ToString();
      this.elements.Clear();
      this.elements.Add(new Atom(joined));
    }

    /// <summary>
    /// Must match ToString: Atom "8" then Atom "bit" gives 1 + 1 + 3 = 5, for "8 bit".
    /// </summary>
    public Int32 Length {
      get {
        if (this.elements.Count == 0) {
          return 0;
        }

        Int32 length = 0;
        Boolean previousIsLwsp = false;

        for (Int32 i = 0; i < this.elements.Count; i++) {
          TextElement e = (TextElement)this.elements[i];
          Boolean isLwsp = e is PreservableLwsp;

          if (i > 0) {
            if (!isLwsp || !previousIsLwsp) {
              length++;
            }
          }

          length += e.Length;
          previousIsLwsp = isLwsp;
        }

        return length;
      }
    }

    public override String ToString() {
      StringBuilder sb = new StringBuilder();
      Boolean previousIsLwsp = false;

      for (Int32 i = 0; i < this.elements.Count; i++) {
        TextElement e = (TextElement)this.elements[i];
        Boolean isLwsp = e is PreservableLwsp;

        if (i > 0) {
          if (!isLwsp || !previousIsLwsp) {
            sb.Append(' ');
          }
        }

        sb.Append(e.ToString());
        previousIsLwsp = isLwsp;
      }

      return sb.ToString();
    }

    /// <summary>
    /// The public overload never allows encoded words.
    /// </summary>
    public void Encode(TextWriter writer) {
      this.Encode(writer, false);
    }

    internal void Encode(TextWriter writer, Boolean allowsEncodedWords) {
      if (this.elements.Count == 0) {
        return;
      }

      String s = this.ToString();
      HeaderUtils.WriteNonStructuredHeaderValue(writer, s, false, allowsEncodedWords, 76);
    }

    internal static InvalidContentTransferEncodingHeader Create(InternalMimeParser parser) {
      InvalidContentTransferEncodingHeader h = new InvalidContentTransferEncodingHeader();

      while (true) {
        parser.SkipCommentsAndLws(new char[0]);

        if (parser.Eof) {
          return h;
        }

        // A dot is kept as its own atom, so "x.y" reads as three elements and shows as "x . y".
        if (parser.Ch == '.') {
          h.AddElement(new Atom("."), true);
          parser.MoveNext();
          parser.SkipCommentsAndLws(new char[0]);
          continue;
        }

        if (!Rfc2822Parser.IsAtom(parser.Ch)) {
          break;
        }

        TextElement a = parser.ParseAtom();
        h.AddElement(a, true);
      }

      // Consumes the non-atom char that ended the loop.
      parser.MoveNext();
      return h;
    }
  }
}
