/*
 * A node in a parsed RTF group tree. It holds its child elements and a link to its parent. The
 * decoder and the Unicode skip count are inherited: a node that sets neither asks its parent on
 * first read and then caches the answer.
 */
using ComponentPro.Globalization;


using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Net.Mail {
  internal class RtfNode {

    private Decoder _decoder;
    private int _skipUnicodeChars = -1;

    public readonly RtfNode Parent;
    public readonly List<RtfElement> Elements = new List<RtfElement>();

    public RtfNode(RtfNode parent) {
      Parent = parent;
    }

    public void SetDecoder(Decoder decoder) {
      _decoder = decoder;
    }

    public void SetSkipUnicodeChars(int skipUnicodeChars) {
      _skipUnicodeChars = skipUnicodeChars;
    }

    public override string ToString() {

      if (Elements.Count == 0)
        return string.Empty;

      return Elements[0].ToString();

    }

    public Decoder Decoder {
      get {
        // On first read without its own decoder, the node takes the parent's decoder and caches it
        // in the field.
        if (_decoder == null)
          _decoder = Parent.Decoder;
        return _decoder;
      }
    }

    /// <summary>
    /// True for the root node and for its direct children.
    /// </summary>
    public bool IsFirstLevelNode {
      get { return Parent == null || Parent.Parent == null; }
    }

    public int SkipUnicodeChars {
      get {
        // -1 means not set here. The first read copies the parent's value and caches it.
        if (_skipUnicodeChars == -1)
          _skipUnicodeChars = Parent.SkipUnicodeChars;
        return _skipUnicodeChars;
      }
    }

  }

}
