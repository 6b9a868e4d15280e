// Written from its callers in 048 and 049: the members of ParagraphFormat that its readers and writers use and
// ParagraphFormat.cs does not declare. A frame (a positioned paragraph) is kept under keys of its own; its members
// stand under the several names the callers give them (FrameX, TextFrameXPosition and PageLimit are the frame's
// horizontal position; the readers keep the horizontal anchor in TextFrameVerticalPositionType and the vertical one
// in TextFrameHorizontalPositionType, as WordReader names them).
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class ParagraphFormat
    {
        internal const short FrameKey = 100;
        internal const short FrameXKey = 101;
        internal const short FrameYKey = 102;
        internal const short FrameHorizontalAnchorKey = 103;
        internal const short FrameVerticalAnchorKey = 104;
        internal const short FrameWrapKey = 105;
        internal const short OverriddenListKey = 106;
        internal const short FrameWidthKey = 107;
        internal const short FrameHeightKey = 108;

        /// <summary>True when the paragraph's formatting was changed with revision marks on.</summary>
        internal bool mChanged;

        /// <summary>A value c_TS2 drops when the format takes another's sprms (nothing reads it).</summary>
        internal object c_ST2;

        /// <summary>True while a reader reads the paragraph mark's deletion.</summary>
        internal bool _delPara;

        /// <summary>Paragraph properties a reader kept as streams, as it found them.</summary>
        internal System.Collections.Generic.List<System.IO.Stream> _formatUnknowns
        {
            get { return DirectParagraphProps; }
        }

        private T GetStored<T>(short key, T defaultValue)
        {
            return HasKey(key) ? (T)this[key] : defaultValue;
        }

        /// <summary>True when the paragraph is a frame.</summary>
        internal bool HasFrame
        {
            get { return GetStored(FrameKey, false); }
            set { this[FrameKey] = value; }
        }

        internal bool IsFrame
        {
            get { return HasFrame; }
        }

        /// <summary>The frame's width and height in points (0: as wide or high as its text).</summary>
        internal float FrameWidth
        {
            get { return GetStored(FrameWidthKey, 0f); }
            set { this[FrameWidthKey] = value; HasFrame = true; }
        }

        internal float FrameHeight
        {
            get { return GetStored(FrameHeightKey, 0f); }
            set { this[FrameHeightKey] = value; HasFrame = true; }
        }

        /// <summary>True when the paragraph has no borders.</summary>
        internal bool HasNoBorder()
        {
            return Borders == null || Borders.NoBorder;
        }

        /// <summary>The frame's horizontal position in twips, or (negative) its alignment (PageNumberAlignment).</summary>
        internal short FrameX
        {
            get { return GetStored(FrameXKey, (short)0); }
            set { this[FrameXKey] = value; HasFrame = true; }
        }

        internal short TextFrameXPosition
        {
            get { return FrameX; }
            set { FrameX = value; }
        }

        internal short PageLimit
        {
            get { return FrameX; }
            set { FrameX = value; }
        }

        /// <summary>The frame's vertical position in twips.</summary>
        internal short FrameY
        {
            get { return GetStored(FrameYKey, (short)0); }
            set { this[FrameYKey] = value; HasFrame = true; }
        }

        internal short TextFrameYPosition
        {
            get { return FrameY; }
            set { FrameY = value; }
        }

        /// <summary>What the frame's horizontal position is measured from (FrameHorzAnchor: column, margin, page).</summary>
        internal byte FrameHorizontalAnchor
        {
            get { return GetStored(FrameHorizontalAnchorKey, (byte)0); }
            set { this[FrameHorizontalAnchorKey] = value; HasFrame = true; }
        }

        internal byte SizeLimit
        {
            get { return FrameHorizontalAnchor; }
            set { FrameHorizontalAnchor = value; }
        }

        internal byte TextFrameVerticalPositionType
        {
            get { return FrameHorizontalAnchor; }
            set { FrameHorizontalAnchor = value; }
        }

        /// <summary>What the frame's vertical position is measured from (FrameVertAnchor: margin, page, text).</summary>
        internal byte FrameVerticalAnchor
        {
            get { return GetStored(FrameVerticalAnchorKey, (byte)0); }
            set { this[FrameVerticalAnchorKey] = value; HasFrame = true; }
        }

        internal byte XAnchor
        {
            get { return FrameVerticalAnchor; }
            set { FrameVerticalAnchor = value; }
        }

        internal byte TextFrameHorizontalPositionType
        {
            get { return FrameVerticalAnchor; }
            set { FrameVerticalAnchor = value; }
        }

        /// <summary>True when text wraps around the frame.</summary>
        internal bool FrameWrapAround
        {
            get { return GetStored(FrameWrapKey, false); }
            set { this[FrameWrapKey] = value; HasFrame = true; }
        }

        internal bool WrapAround
        {
            get { return FrameWrapAround; }
            set { FrameWrapAround = value; }
        }

        internal bool TextFrameWrap
        {
            get { return FrameWrapAround; }
            set { FrameWrapAround = value; }
        }

        /// <summary>True when a list level's paragraph format overrides the list's.</summary>
        internal bool OverriddenList
        {
            get { return GetStored(OverriddenListKey, false); }
            set { this[OverriddenListKey] = value; }
        }

        /// <summary>No space is added between paragraphs of the same style (contextual spacing).</summary>
        internal bool ContextualSpacing
        {
            get { return c_YFY; }
            set { c_YFY = value; }
        }

        internal bool NoSpaceBetweenParagraphsOfSameStyle
        {
            get { return c_YFY; }
            set { c_YFY = value; }
        }

        internal bool mIsAutoModified
        {
            get { return c_YFY; }
        }

        /// <summary>The colour of the shading pattern.</summary>
        internal Color ShadingColor
        {
            get { return c_WUN; }
        }

        internal Color ForeColor
        {
            get { return c_WUN; }
        }

        internal TextureStyle TextureStyle
        {
            get { return c_AWX; }
            set { c_AWX = value; }
        }

        internal bool IsFormatChanged
        {
            get { return !IsDefault; }
        }

        internal bool HasBackColor()
        {
            return IsSet(c_BU0) && !BackColor.IsEmpty;
        }

        internal bool HasShading()
        {
            return IsSet(c_WBZ) || IsSet(c_XBZ);
        }

        /// <summary>True when the flag under the key is set on this format.</summary>
        internal bool GetBit(int key)
        {
            return HasKey(key) && this[key] is bool && (bool)this[key];
        }

        /// <summary>Takes the values of another paragraph format.</summary>
        internal void CopyFormat(ParagraphFormat source)
        {
            c_KZX(source);
        }

        /// <summary>True when the paragraph drops the numbering its style gives (its list format is empty).</summary>
        internal bool IsListIgnored
        {
            get
            {
                Paragraph paragraph = Owner as Paragraph;
                return paragraph != null && paragraph.ListFormat.IsEmptyList;
            }
        }

        internal void SetTabs(TabCollection tabs)
        {
            this[c_T1Z] = tabs;
        }
    }

    /// <summary>What a frame's horizontal position is measured from (the .doc pcHorz values).</summary>
    public enum FrameHorzAnchor
    {
        Column = 0,
        Margin = 1,
        Page = 2
    }

    /// <summary>What a frame's vertical position is measured from (the .doc pcVert values).</summary>
    public enum FrameVertAnchor
    {
        Margin = 0,
        Page = 1,
        Text = 2
    }

    /// <summary>The keys of a paragraph format's properties, as the writers test them with IsSet.</summary>
    internal static class ParagraphFormatProperty
    {
        internal const int Bidi = ParagraphFormat.c_NEY;
    }
}
