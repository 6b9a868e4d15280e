// Written from its callers in 048, 049 and 113 (no part holds them): a border, the borders of a paragraph, cell,
// row, picture or page, and the paddings of a cell or row. Each is a format nested in its owner's property store
// (FormatBase(parent, key)); a collection's sides are nested in it the same way.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>One border line: its style, colour, width, distance from the text and shadow.</summary>
    public partial class Border : FormatBase
    {
        internal const int BorderTypeKey = 1;
        internal const int ColorKey = 2;
        internal const int LineWidthKey = 3;
        internal const int SpaceKey = 4;
        internal const int ShadowKey = 5;
        internal const int ExplicitKey = 6;

        /// <summary>The side of its collection a border stands on (the collection's keys).</summary>
        internal enum Side
        {
            None = 0,
            Left = 1,
            Top = 2,
            Right = 3,
            Bottom = 4,
            Horizontal = 5,
            Vertical = 6,
            DiagonalDown = 7,
            DiagonalUp = 8
        }

        /// <summary>Set while a reader fills the border.</summary>
        internal bool IsReading;

        private readonly Side position;

        internal Border(FormatBase parent, int key) : base(parent, key)
        {
            position = parent is BorderCollection ? (Side)key : Side.None;
        }

        internal Side BorderPosition
        {
            get { return position; }
        }

        internal BorderStyle BorderLineStyle
        {
            get { return BorderType; }
            set { BorderType = value; }
        }

        internal bool IsBorderDefined
        {
            get { return IsValid; }
        }

        internal bool HasNoneStyle
        {
            get { return HasExplicitNone; }
        }

        /// <summary>The line's width in points.</summary>
        internal float GetLineWidth()
        {
            return LineWidth;
        }

        public BorderStyle BorderType
        {
            get { return (BorderStyle)this[BorderTypeKey]; }
            set { this[BorderTypeKey] = value; }
        }

        public Color Color
        {
            get { return (Color)this[ColorKey]; }
            set { this[ColorKey] = value; }
        }

        public float LineWidth
        {
            get { return (float)this[LineWidthKey]; }
            set { this[LineWidthKey] = value; }
        }

        public float Space
        {
            get { return (float)this[SpaceKey]; }
            set { this[SpaceKey] = value; }
        }

        public bool Shadow
        {
            get { return (bool)this[ShadowKey]; }
            set { this[ShadowKey] = value; }
        }

        /// <summary>True when the border was given "none" on purpose (it then hides an inherited border).</summary>
        internal bool HasExplicitNone
        {
            get { return (bool)this[ExplicitKey]; }
            set { this[ExplicitKey] = value; }
        }

        /// <summary>True when the border's style was set on it.</summary>
        internal bool IsValid
        {
            get { return HasKey(BorderTypeKey); }
        }

        internal void InitFormatting(Color color, float lineWidth, BorderStyle borderType, bool shadow)
        {
            Color = color;
            LineWidth = lineWidth;
            BorderType = borderType;
            Shadow = shadow;
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            switch (key)
            {
                case BorderTypeKey:
                    return BorderStyle.None;
                case ColorKey:
                    return Color.Black;
                case LineWidthKey:
                case SpaceKey:
                    return 0f;
                default:
                    return false;
            }
        }
    }

    /// <summary>The borders of a paragraph, cell, row, picture or page, one per side.</summary>
    public partial class BorderCollection : FormatBase
    {
        internal const int LeftKey = 1;
        internal const int TopKey = 2;
        internal const int RightKey = 3;
        internal const int BottomKey = 4;
        internal const int HorizontalKey = 5;
        internal const int VerticalKey = 6;
        internal const int DiagonalDownKey = 7;
        internal const int DiagonalUpKey = 8;

        public BorderCollection() : base()
        {
        }

        internal BorderCollection(FormatBase parent, int key) : base(parent, key)
        {
        }

        public Border Left
        {
            get { return (Border)this[LeftKey]; }
        }

        public Border Top
        {
            get { return (Border)this[TopKey]; }
        }

        public Border Right
        {
            get { return (Border)this[RightKey]; }
        }

        public Border Bottom
        {
            get { return (Border)this[BottomKey]; }
        }

        public Border Horizontal
        {
            get { return (Border)this[HorizontalKey]; }
        }

        public Border Vertical
        {
            get { return (Border)this[VerticalKey]; }
        }

        /// <summary>The diagonal from the top left corner to the bottom right one.</summary>
        public Border DiagonalDown
        {
            get { return (Border)this[DiagonalDownKey]; }
        }

        /// <summary>The diagonal from the top right corner to the bottom left one.</summary>
        public Border DiagonalUp
        {
            get { return (Border)this[DiagonalUpKey]; }
        }

        private Border[] Sides
        {
            get { return new Border[] { Left, Top, Right, Bottom, Horizontal, Vertical }; }
        }

        /// <summary>Sets the colour of every side.</summary>
        public Color Color
        {
            get { return Left.Color; }
            set { foreach (Border border in Sides) border.Color = value; }
        }

        /// <summary>Sets the width of every side.</summary>
        public float LineWidth
        {
            get { return Left.LineWidth; }
            set { foreach (Border border in Sides) border.LineWidth = value; }
        }

        /// <summary>Sets the style of every side.</summary>
        public BorderStyle BorderLineStyle
        {
            get { return Left.BorderType; }
            set { foreach (Border border in Sides) border.BorderType = value; }
        }

        /// <summary>True when no side has a border.</summary>
        public bool NoBorder
        {
            get
            {
                foreach (Border border in Sides)
                    if (border.BorderType != BorderStyle.None && border.BorderType != BorderStyle.Cleared)
                        return false;
                return true;
            }
        }

        /// <summary>True when no side was set.</summary>
        internal bool IsEmpty
        {
            get
            {
                foreach (Border border in Sides)
                    if (border.IsValid)
                        return false;
                return !DiagonalDown.IsValid && !DiagonalUp.IsValid;
            }
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return null;
        }

        protected override FormatBase GetDefComposite(int key)
        {
            if (key >= LeftKey && key <= DiagonalUpKey)
                return GetDefComposite(key, new Border(this, key));
            return null;
        }
    }

    /// <summary>The space between a cell's or row's borders and its text, in points.</summary>
    public partial class Paddings : FormatBase
    {
        internal const int LeftKey = 1;
        internal const int TopKey = 2;
        internal const int RightKey = 3;
        internal const int BottomKey = 4;

        internal Paddings(FormatBase parent, int key) : base(parent, key)
        {
        }

        public float Left
        {
            get { return (float)this[LeftKey]; }
            set { this[LeftKey] = value; }
        }

        public float Top
        {
            get { return (float)this[TopKey]; }
            set { this[TopKey] = value; }
        }

        public float Right
        {
            get { return (float)this[RightKey]; }
            set { this[RightKey] = value; }
        }

        public float Bottom
        {
            get { return (float)this[BottomKey]; }
            set { this[BottomKey] = value; }
        }

        /// <summary>True when no side was set.</summary>
        internal bool IsEmpty
        {
            get { return !HasKey(LeftKey) && !HasKey(TopKey) && !HasKey(RightKey) && !HasKey(BottomKey); }
        }

        internal bool IsPaddingEmpty
        {
            get { return IsEmpty; }
        }

        internal override bool IsSet(int key)
        {
            return HasKey(key);
        }

        internal override object GetDefaultValue(int key)
        {
            return 0f;
        }
    }

    /// <summary>The keys of a Paddings' sides, as the cells test them with HasKey.</summary>
    internal static class PaddingMargin
    {
        internal const int Left = Paddings.LeftKey;
        internal const int Top = Paddings.TopKey;
        internal const int Right = Paddings.RightKey;
        internal const int Bottom = Paddings.BottomKey;
    }
}
