// Written from its callers in 048, 049 and 113 (no part holds them): the format of a text box (its size, position,
// wrapping, line and fill) and the gradient of a page or shape background.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>The size, position, wrapping, line, fill and inner margins of a text box.</summary>
    public partial class TextBoxFormat : SerializableNode
    {
        public float Width = 100f;
        public float Height = 50f;
        public float HorizontalPosition;
        public float VerticalPosition;
        public HorizontalOrigin HorizontalOrigin = HorizontalOrigin.Column;
        public VerticalOrigin VerticalOrigin = VerticalOrigin.Paragraph;
        public WordHorizontalAlignment HorizontalAlignment = WordHorizontalAlignment.None;
        public WordVerticalAlignment VerticalAlignment = WordVerticalAlignment.None;
        public TextWrappingStyle TextWrappingStyle = TextWrappingStyle.InFrontOfText;
        public Color LineColor = Color.Black;
        public float LineWidth = 0.75f;
        public TextBoxLineStyle LineStyle = TextBoxLineStyle.Simple;
        public DashStyle LineDashing = DashStyle.Solid;
        public bool NoLine;
        public Color FillColor = Color.White;
        public bool AllowInTable = true;
        public bool FitShapeToText;
        public bool IsBehindText;
        public bool IsInHeaderFooter;
        /// <summary>The colour the box's text takes from the theme (Empty: none).</summary>
        public Color TextThemeColor = Color.Empty;
        public ComponentPro.Word.VerticalAlignment TextVerticalAlignment = ComponentPro.Word.VerticalAlignment.Top;
        public TextDirection TextDirection = TextDirection.Horizontal;
        public int ZIndexInternal;
        /// <summary>The VML style entries a reader kept as it found them ("name:value").</summary>
        public List<string> CssStyle = new List<string>();
        internal WrapType c_RD3 = WrapType.None;
        /// <summary>False when the shape is drawn without its line (VML stroked="f").</summary>
        internal bool c_T6X = true;
        /// <summary>The shape's index among the document's shapes.</summary>
        internal int c_CC2;
        /// <summary>The shape's text identifier (Office Art lTxid), as the readers hand it.</summary>
        internal float c_C0W;

        private MarginsF internalMargin = new MarginsF(7.2f, 3.6f, 7.2f, 3.6f);
        private Background fillEffects = new Background(BackgroundType.NoBackground);

        public TextBoxFormat() : base(null, null)
        {
        }

        /// <summary>The space between the box's border and its text, in points.</summary>
        public MarginsF InternalMargin
        {
            get { return internalMargin; }
            set { internalMargin = value; }
        }

        /// <summary>The box's fill (colour, gradient, picture or texture).</summary>
        public Background FillEfects
        {
            get { return fillEffects; }
            set { fillEffects = value; }
        }

        /// <summary>Which sides of the box the text wraps on.</summary>
        internal TextWrappingType TextWrappingType = TextWrappingType.Both;

        internal bool AutoFit
        {
            get { return FitShapeToText; }
            set { FitShapeToText = value; }
        }

        internal bool IsHeader
        {
            get { return IsInHeaderFooter; }
            set { IsInHeaderFooter = value; }
        }

        internal bool c_NZW
        {
            get { return IsBehindText; }
            set { IsBehindText = value; }
        }

        internal bool _isBelowText
        {
            get { return IsBehindText; }
        }

        internal bool _allowInCell
        {
            get { return AllowInTable; }
        }

        internal int _zOrder
        {
            get { return ZIndexInternal; }
        }

        internal int c_V4X
        {
            get { return ZIndexInternal; }
            set { ZIndexInternal = value; }
        }

        internal List<string> everyItemStyles
        {
            get { return CssStyle; }
        }

        internal bool _hasCssStyle
        {
            get { return CssStyle.Count > 0; }
        }

        internal bool c_E2Y
        {
            get { return _hasCssStyle; }
        }

        /// <summary>Gives the format to its text box (and the box's document).</summary>
        internal void SetOwner(OwnerHolder owner)
        {
            c_DNW(owner);
            if (owner != null)
                c_U7Q = owner.Document;
        }

        /// <summary>Takes the fill of a .doc shape.</summary>
        internal void TakeShapeFill(ShapeContainerRecord shape, WordDocument doc)
        {
            fillEffects = new Background(doc, shape);
        }

        public object Clone()
        {
            return c_NV1();
        }

        internal override object c_NV1()
        {
            TextBoxFormat clone = (TextBoxFormat)base.c_NV1();
            clone.internalMargin = internalMargin.Clone();
            clone.fillEffects = fillEffects.c_HBC();
            clone.CssStyle = new List<string>(CssStyle);
            return clone;
        }
    }

    /// <summary>A two-colour gradient: its colours, direction and variant.</summary>
    public partial class BackgroundGradient : SerializableNode
    {
        public Color Color1 = Color.White;
        public Color Color2 = Color.White;
        public GradientShadingStyle ShadingStyle = GradientShadingStyle.Horizontal;
        public GradientShadingVariant ShadingVariant = GradientShadingVariant.ShadingDown;

        public BackgroundGradient() : base(null, null)
        {
        }

        /// <summary>The gradient of a .doc shape's fill: its fill colour and its back colour.</summary>
        internal BackgroundGradient(WordDocument doc, ShapeContainerRecord properties) : base(doc, null)
        {
            Color1 = properties.c_TU1(false);
            Color2 = properties.c_TU1(true);
        }

        public BackgroundGradient Clone()
        {
            return (BackgroundGradient)c_NV1();
        }
    }
}
