/*
 * Models a break item inside a paragraph, holding a break type and a TextRange created with it.
 * Attaching or detaching a line break pushes that range's text into, or out of, the owning
 * paragraph. Only the break type is saved and loaded. The layout node and the measured size depend
 * on the break type and on the neighbouring items.
 */
using System;
using System.Drawing;

namespace ComponentPro.Word {
  public partial class Break : ParagraphItem, IMeasurableWidget, ILayoutWidget {
    public override NodeType NodeType {
      get { return NodeType.Break; }
    }

    public BreakType BreakType {
      get { return m_breakType; }
    }

    internal TextRange c_C1W {
      get { return m_textRange; }
      set { m_textRange = value; }
    }

    /// <summary>
    /// Adds the break's own text length on top of the base value, even for page and column breaks,
    /// whose text is never pushed into the paragraph.
    /// </summary>
    internal override int c_UPW {
      get {
        return base.c_UPW + m_textRange.Text.Length;
      }
    }

    public Break(WordDocument doc)
      : this(doc, BreakType.LineBreak) {
    }

    public Break(WordDocument doc, BreakType breakType)
      : base(doc) {
      m_breakType = breakType;
      m_textRange = new TextRange(doc);
    }

    internal override void c_VPW(Paragraph owner, int index) {
      base.c_VPW(owner, index);
      // Only line breaks push their text into the paragraph through ReplaceRangeText, at offset 0. Page and
      // column breaks contribute nothing.
      if (OwnerParagraph != null && m_breakType == BreakType.LineBreak) {
        OwnerParagraph.ReplaceRangeText(this, 0, m_textRange.Text);
      }
    }

    internal override void c_WPW() {
      base.c_WPW();
      if (OwnerParagraph != null && m_breakType == BreakType.LineBreak) {
        // Removal passes the text length as the offset with an empty replacement, undoing the
        // insert at offset 0 done in c_VPW.
        OwnerParagraph.ReplaceRangeText(this, m_textRange.Text.Length, string.Empty);
      }
    }

    internal override void c_EU1(INodeAttributeWriter writer) {
      base.c_EU1(writer);
      writer.WriteAttribute("type", ParagraphItemType.Break);
      writer.WriteAttribute("BreakType", BreakType);
    }

    internal override void c_XT1(INodeAttributeReader reader) {
      base.c_XT1(reader);
      // Only the break type is read back; the TextRange keeps whatever the constructor gave it.
      m_breakType = (BreakType)reader.ReadEnum("BreakType", typeof(BreakType));
    }

    internal override void c_LU1() {
      c_K1A.SetStoreValue("text-range", m_textRange);
    }

    #region Write plan conversion
    #region Create Layout Info Node
    protected override void CreateLayoutInfo() {
      // Page and column breaks get the same node with c_PF3 set; a line break sets c_RP2 instead.
      // Any other BreakType leaves c_T41 unassigned.
      switch (m_breakType) {
        case BreakType.PageBreak:
          c_T41 = new LineLayoutInfo(c_Q3A.B, false);
          c_T41.c_PF3 = true;
          break;
        case BreakType.LineBreak:
          c_T41 = new LineLayoutInfo(c_Q3A.B, false);
          c_T41.c_RP2 = true;
          break;
        case BreakType.ColumnBreak:
          c_T41 = new LineLayoutInfo(c_Q3A.B, false);
          c_T41.c_PF3 = true;
          break;
      }
    }

    #endregion Create Layout Info Node

    SizeF IMeasurableWidget.Measure(DocumentRenderer measurer) {
      SizeF size = new SizeF();
      Paragraph paragraph = OwnerParagraph;
      TextRange textRange = null;
      // Example with items [TextRange, line Break, line Break]. The last break (index 2) follows a
      // line break and is last, so it is measured as "." in the TextRange at 0, and the later
      // height rule skips it. The middle break (index 1) follows a TextRange and is not last, so
      // it stays zero-sized.
      int index = paragraph.Items.IndexOf(this);
      if (index > 0) {
        if (paragraph.Items[index - 1] is Break || paragraph.Items.Count == index + 1) {
          Break previousBreak = paragraph.Items[index - 1] as Break;
          if (previousBreak != null && previousBreak.BreakType == BreakType.LineBreak || paragraph.Items.Count == index + 1) {
            // The search starts at this break and walks back to the nearest TextRange; if none is
            // found the size stays zero.
            for (int i = index; i >= 0; i--) {
              if (paragraph.Items[i] is TextRange) {
                textRange = paragraph.Items[i] as TextRange;
                break;
              }
            }
            if (textRange != null) {
              size = measurer.MeasureTextRange(textRange, ".");
            }
            else {
              size = new SizeF();
            }
          }
        }
      }
      // A line break that is not last and either starts the paragraph or follows another break
      // gets the height of a space in its own range's font. Its width stays as computed above.
      if (this != null && this.BreakType == BreakType.LineBreak && index < paragraph.Items.Count - 1) {
        if (index == 0 || paragraph.Items[index - 1] is Break) {
          size.Height = measurer.MeasureString(" ", c_C1W.CharacterFormat.Font, null).Height;
        }
      }
      return size;
    }
    #endregion
    BreakType m_breakType;
    TextRange m_textRange;
  }
}
