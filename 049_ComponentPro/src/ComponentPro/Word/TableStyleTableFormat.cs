// Written from their callers (TableStyle, the DOCX readers DocxDocumentReader and writers DocxPartWriter/DocxDocumentWriter, WordDocument, the RTF reader): the table, row and cell formats of a table style, the table and character styles under the names the obfuscated callers use.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>The cell format of a table style: the readable CellFormat under the names its callers use.</summary>
    internal class TableStyleCellFormat : CellFormat
    {
        internal TableStyleCellFormat(WordDocument document) : base(document) { }

        internal BorderCollection c_N4X { get { return Borders; } }
        internal Paddings c_GDY { get { return Paddings; } }
        internal bool c_NDY { get { return TextWrap; } set { TextWrap = value; } }
        internal VerticalAlignment c_QZW { get { return VerticalAlignment; } set { VerticalAlignment = value; } }
        internal Color c_WUN { get { return ForeColor; } set { ForeColor = value; } }
        internal Color c_AAL { get { return BackColor; } set { BackColor = value; } }
        internal TextureStyle c_AWX { get { return TextureStyle; } set { TextureStyle = value; } }
    }

    /// <summary>The row format of a table style: cell spacing (1), alignment (5), hidden (2), header (3) and whether the row may break across pages (4).</summary>
    internal class TableStyleRowFormat : FormatBase
    {
        internal TableStyleRowFormat(WordDocument document) : base(document) { }

        internal float c_EDY { get { return (float)this[1]; } set { this[1] = value; } }
        internal bool c_KDY { get { return (bool)this[2]; } set { this[2] = value; } }
        internal bool c_MDY { get { return (bool)this[3]; } set { this[3] = value; } }
        internal bool c_LDY { get { return (bool)this[4]; } set { this[4] = value; } }
        internal RowAlignment c_PZW { get { return (RowAlignment)this[5]; } set { this[5] = value; } }

        internal override bool IsSet(int key) { return HasKey(key); }

        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case 1: return 0f;
                case 2: return false;
                case 3: return false;
                case 4: return true;
                case 5: return RowAlignment.Left;
                default: throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// The table format of a table style: borders (1), paddings (3), column and row band sizes (4, 5),
    /// cell spacing (6), left indent (7), alignment (9) and shading (fore 10, back 11, texture 12).
    /// </summary>
    internal class TableStyleTableFormat : FormatBase
    {
        internal TableStyleTableFormat(WordDocument document) : base(document) { }

        internal BorderCollection c_N4X { get { return this[1] as BorderCollection; } }
        internal Paddings c_GDY { get { return this[3] as Paddings; } }
        internal long c_DDY { get { return (long)this[4]; } set { this[4] = value; } }
        internal long c_BDY { get { return (long)this[5]; } set { this[5] = value; } }
        internal float c_EDY { get { return (float)this[6]; } set { this[6] = value; } }
        internal float c_FDY { get { return (float)this[7]; } set { this[7] = value; } }
        internal RowAlignment c_PZW { get { return (RowAlignment)this[9]; } set { this[9] = value; } }
        internal Color c_WUN { get { return (Color)this[10]; } set { this[10] = value; } }
        internal Color c_AAL { get { return (Color)this[11]; } set { this[11] = value; } }
        internal TextureStyle c_AWX { get { return (TextureStyle)this[12]; } set { this[12] = value; } }

        internal override bool IsSet(int key) { return HasKey(key); }

        protected internal override void EnsureComposites()
        {
            if (HasKey(1)) EnsureComposites(new int[] { 1 });
            if (HasKey(3)) EnsureComposites(new int[] { 3 });
        }

        protected override FormatBase GetDefComposite(int key)
        {
            switch (key)
            {
                case 1: return GetDefComposite(1, new BorderCollection(this, 1));
                case 3: return GetDefComposite(3, new Paddings(this, 3));
                default: return null;
            }
        }

        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case 4: return 0L;
                case 5: return 0L;
                case 6: return 0f;
                case 7: return 0f;
                case 9: return RowAlignment.Left;
                case 10: return Color.Empty;
                case 11: return Color.Empty;
                case 12: return TextureStyle.TextureNone;
                default: throw new NotImplementedException();
            }
        }
    }

    /// <summary>A table style: the readable TableStyle under the names its callers use.</summary>
    internal class c_A1A : TableStyle
    {
        internal c_A1A(WordDocument document) : base(document) { }

        /// <summary>The conditional style of the part, added when the style has none.</summary>
        internal ConditionalTableStyle GetOrAddConditionalStyle(TableStyleOverrideType type)
        {
            ConditionalTableStyle style;
            return ConditionalStyles.TryGetValue(type, out style) ? style : AddConditionalStyle(type);
        }
    }

    /// <summary>The style of one part of a table (a conditional format of a table style).</summary>
    internal class ConditionalTableStyle : TableStyle
    {
        internal ConditionalTableStyle(TableStyleOverrideType type, WordDocument document) : base(type, document) { }
    }

    /// <summary>A character style: the readable CharacterStyle under the name its callers use.</summary>
    internal class c_X0A : CharacterStyle
    {
        internal c_X0A(WordDocument document) : base(document) { }

        /// <summary>ParagraphItem.c_WNW: the target document has no style of this name, so a copy joins its styles.</summary>
        internal void c_OH2(WordDocument doc)
        {
            doc.Styles.Add(Clone());
        }

        /// <summary>ParagraphItem.c_WNW: the target already has a style of this name; a copy under the first
        /// free name (name_1, name_2 ...) joins its styles and is the style the run names from now on.</summary>
        internal IStyle c_QH2(WordDocument doc, IStyle existing)
        {
            Style copy = (Style)Clone();
            string name = existing.Name;
            for (int i = 1; doc.Styles.FindByName(name, StyleType.CharacterStyle) != null; i++)
                name = existing.Name + "_" + i;
            copy.Rename(name);
            doc.Styles.Add(copy);
            return copy;
        }
    }
}
