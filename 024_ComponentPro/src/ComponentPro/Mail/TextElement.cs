/*
 * Immutable text pieces for header values: Atom keeps text as given, Line strips header line
 * breaks when built, and PreservableLwsp marks text whose breaks were removed.
 */
namespace ComponentPro.Mail {
  using System;

  abstract class TextElement {
    private readonly String text;

    protected TextElement(String text) {
      this.text = text;
    }

    public override String ToString() {
      return this.text;
    }

    public virtual Int32 Length {
      get {
        return this.text.Length;
      }
    }
  }

  class Atom : TextElement {
    public Atom(String atom) : base(atom) {
    }
  }

  class PreservableLwsp : Atom {
    private PreservableLwsp(String lwsp) : base(lwsp) {
    }

    /// <summary>
    /// Returns the given element itself when removing header breaks changes nothing, so only
    /// altered text becomes a PreservableLwsp.
    /// </summary>
    public static TextElement Create(TextElement element) {
      String lwsp = element.ToString();
      String lwsp2 = Rfc2822Parser.RemoveHeaderBreaks(lwsp);

      if (lwsp == lwsp2) {
        return element;
      }

      return new PreservableLwsp(lwsp2);
    }
  }

  class Line : TextElement {
    public Line(String line) : base(Rfc2822Parser.RemoveHeaderBreaks(line)) {
    }
  }
}
