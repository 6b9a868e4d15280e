// Stand-in for the DrawingML shape model that 113's renderer draws and no part of 048/049 holds (the shape, its
// preset geometry, line and arrowheads, charts, content controls): the members the renderer calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    /// <summary>The preset geometries the renderer draws (their names as the renderer and the shape paths give them).</summary>
    internal enum AutoShapeType
    {
        accentBorderCallout1,
        accentBorderCallout2,
        accentBorderCallout3,
        accentCallout1,
        accentCallout2,
        accentCallout3,
        Arc,
        arc,
        AutoShape_5Pointed_Star,
        AutoShape_Donut,
        AutoShape_Ellipse,
        AutoShape_FoldedCorner,
        AutoShape_Frame,
        AutoShape_Heptagon,
        AutoShape_Hexagon,
        AutoShape_LeftArrow,
        AutoShape_LeftArrowCallout,
        AutoShape_LeftRightArrow,
        AutoShape_LeftRightUpArrow,
        AutoShape_LeftUpArrow,
        AutoShape_LightningBolt,
        AutoShape_NoSymbol,
        AutoShape_Plaque,
        AutoShape_Ribbon2,
        AutoShape_StraightConnector_1,
        AutoShape_TextPlainText,
        AutoShape_TextSlantUp,
        AutoShape_Trapezoid,
        BentArrow,
        BentConnector3,
        BentUpArrow,
        Bevel,
        BlockArc,
        borderCallout1,
        borderCallout2,
        borderCallout3,
        callout1,
        callout2,
        callout3,
        Can,
        catLeft,
        Chevron,
        chevron,
        chord,
        Chord,
        CircularArrow,
        Cloud,
        cloud,
        CloudCallout,
        cloudCallout,
        corner,
        Corner,
        Cross,
        Cube,
        CurvedConnector,
        CurvedConnector3,
        curvedDownArrow,
        CurvedDownArrow,
        CurvedDownRibbon,
        CurvedLeftArrow,
        curvedLeftArrow,
        curvedRightArrow,
        CurvedRightArrow,
        CurvedUpArrow,
        curvedUpArrow,
        CurvedUpRibbon,
        Decagon,
        decagon,
        DiagonalStripe,
        Diamond,
        diamond,
        Dodecagon,
        Donut,
        donut,
        DoubleBrace,
        DoubleBracket,
        DoubleWave,
        doubleWave,
        downArrow,
        DownArrow,
        DownArrowCallout,
        DownRibbon,
        ElbowConnector,
        ellipseRibbon,
        Explosion1,
        Explosion2,
        FivePointStar,
        FlowChartAlternateProcess,
        FlowChartCard,
        FlowChartCollate,
        FlowChartConnector,
        FlowChartData,
        FlowChartDecision,
        FlowChartDelay,
        FlowChartDirectAccessStorage,
        FlowChartDisplay,
        FlowChartDocument,
        FlowChartExtract,
        FlowChartInternalStorage,
        flowChartMagneticDisk,
        FlowChartMagneticDisk,
        FlowChartMagneticTape,
        FlowChartManualInput,
        FlowChartManualOperation,
        FlowChartMerge,
        FlowChartMultiDocument,
        FlowChartOffPageConnector,
        FlowChartOr,
        FlowChartPredefinedProcess,
        FlowChartPreparation,
        FlowChartProcess,
        FlowChartPunchedTape,
        FlowChartSequentialAccessStorage,
        FlowChartSort,
        FlowChartStoredData,
        FlowChartSummingJunction,
        FlowChartTerminator,
        FoldedCorner,
        FourPointStar,
        Frame,
        frame,
        HalfFrame,
        halfFrame,
        Heart,
        heptagon,
        Heptagon,
        hexagon,
        Hexagon,
        hexagon2,
        HexagonHorizontal,
        HexagonVertical,
        homePlate,
        HomePlate,
        horizontalScroll,
        HorizontalScroll,
        IrregularSeal1,
        IrregularSeal2,
        irregularSeal2,
        IsoscelesTriangle,
        LeftArrow,
        LeftArrowCallout,
        LeftBrace,
        LeftBracket,
        LeftRightArrow,
        LeftRightArrowCallout,
        leftRightArrowCallout,
        leftRightArrowCallout2,
        LeftRightUpArrow,
        leftRightUpArrow,
        leftRightUpArrowCallout,
        LeftUpArrow,
        LightningBolt,
        Line,
        LineCallout1,
        LineCallout1AccentBar,
        LineCallout2AccentBar,
        LineCallout2BorderAndAccentBar,
        LineCallout3,
        LineCallout3AccentBar,
        LineCallout3BorderAndAccentBar,
        LineCallout3BorderandAccentBar,
        LineCallout3NoBorder,
        LineCallout4,
        LineCallout4AccentBar,
        LineCallout4BorderAndAccentBar,
        LineCallout4BorderandAccentBar,
        LineCallout4NoBorder,
        mathDivide,
        MathDivide,
        MathDivision,
        mathEqual,
        MathEqual,
        mathMinus,
        MathMinus,
        MathMultiply,
        mathMultiply,
        mathNotEqual,
        MathNotEqual,
        mathPlus,
        MathPlus,
        Moon,
        NoSymbol,
        NotchedRightArrow,
        Octagon,
        Oval,
        oval,
        OvalCallout,
        par,
        Parallelogram,
        Pentagon,
        pentagon,
        Pie,
        Plaque,
        Plus,
        Psc_ActionButtonForward,
        Psc_AnchorPoint,
        Psc_Arc,
        Psc_BallonRectangleWithFoldedLeftCorner,
        Psc_BallonRectangleWithFoldedTopCorner,
        Psc_Bevel,
        Psc_BevelRectangle,
        Psc_BlockArcDown,
        Psc_BlockArcUp,
        Psc_Callout90,
        Psc_Callout90Double,
        Psc_CloudCallout,
        Psc_DoubleArrow,
        Psc_DoubleBracket,
        Psc_DownArrowCallout,
        Psc_EllipseRibbon,
        Psc_EllipseRibbon2,
        Psc_EqualBetweenNotEqual,
        Psc_Explosion1,
        Psc_Explosion2,
        Psc_Explosion3,
        Psc_FlowChartAlternateProcess,
        Psc_FlowChartCollate,
        Psc_FlowChartConnector,
        Psc_FlowChartDecision,
        Psc_FlowChartDelay,
        Psc_FlowChartHeptagon,
        Psc_FlowChartHexagon2,
        Psc_FlowChartIoNoA,
        Psc_FlowChartOffpageConnector,
        Psc_FlowChartOr,
        Psc_FlowChartPredefinedProcess,
        Psc_FlowChartPreparation,
        Psc_FlowChartProcess,
        Psc_FlowChartPunchedCard,
        Psc_FlowChartPunchedTape,
        Psc_FlowChartSort,
        Psc_Heptagon,
        Psc_IrregularSeal1,
        Psc_IrregularSeal2,
        Psc_IrregularSeal4,
        Psc_LeftRightArrowVerticalLine,
        Psc_Line_FlowChart_Decision,
        Psc_LineCross,
        Psc_LineInvertedTriangle,
        Psc_LineUpDown,
        Psc_MetalRoundedRectangle,
        Psc_Octagon,
        Psc_Plaque,
        Psc_Round2SameRect,
        Psc_RoundedRectangleWithRoundedCorners,
        Psc_Snip2SameRect,
        Psc_SplitRectangle,
        Psc_UnionArrowRight,
        Psc_UpDownArrowCallout,
        Psc_UpDownArrowHorizontalLine,
        Psc_WedgeEllipseCallout,
        Psc_WedgeRectCallout,
        Psc_WedgeRoundRectCallout,
        QuadArrow,
        QuadArrowCallout,
        quadArrowCallout,
        Rectangle,
        RectangularCallout,
        RegularPentagon,
        ribbon,
        Ribbon,
        ribbon2,
        RightArrow,
        RightArrowCallout,
        RightBrace,
        RightBracket,
        RightTriangle,
        round1Rect,
        Round1Rectangle,
        round2DiagRect,
        Round2DiagRectangle,
        Round2SameRectangle,
        round2SameRectangle,
        RoundDiagonalCornerRectangle,
        RoundedRectangle,
        RoundedRectangularCallout,
        roundedRectangularCallout,
        roundRect,
        RoundSameSideCornerRectangle,
        RoundSingleCornerRectangle,
        seal12,
        seal16,
        seal24,
        seal32,
        seal8,
        SixteenPointStar,
        SmileyFace,
        snip1Rect,
        Snip1Rectangle,
        snip2DiagRect,
        Snip2DiagRectangle,
        Snip2SameRectangle,
        snip2SameRectangle,
        SnipAndRoundSingleCornerRectangle,
        SnipDiagCornerRectangle,
        SnipDiagonalCornerRectangle,
        snipRoundRect,
        SnipRoundRectangle,
        SnipSameSideCornerRectangle,
        SnipSingleCornerRectangle,
        Star10,
        star10,
        Star10Point,
        star12,
        Star12,
        Star12Point,
        Star16,
        Star16Point,
        Star24,
        Star24Point,
        Star32,
        Star32Point,
        Star4,
        Star4Point,
        star5,
        Star5,
        Star5Point,
        Star6,
        star6,
        Star6Point,
        star7,
        Star7,
        Star7Point,
        Star8,
        Star8Point,
        StraightConnector,
        StripedRightArrow,
        Sun,
        swooshArrow,
        Tear,
        teardrop,
        Teardrop,
        TenPointStar,
        ThirtyTwoPointStar,
        trapezoid,
        Trapezoid,
        Triangle,
        triangle,
        TwelvePointStar,
        TwentyFourPointStar,
        UpArrow,
        UpArrowCallout,
        UpDownArrow,
        upDownArrow,
        UpDownArrowCallout,
        upDownArrowCallout,
        upDownArrowCallout2,
        upDownArrowCallout3,
        UpRibbon,
        UTurnArrow,
        VerticalScroll,
        verticalScroll,
        wave,
        Wave,
        wedgeEllipseCallout,
        WedgeEllipseCallout,
        WedgeRectangularCallout,
        wedgeRectCallout,
        WedgeRoundRectangularCallout,
        wedgeRoundRectCallout
    }

    internal enum ArrowheadLength
    {
        Short,
        Medium,
        Long,
        Narrow
    }

    internal enum ArrowheadWidth
    {
        Narrow,
        Medium,
        Wide
    }

    /// <summary>The head at a line's end (the names DrawingML and VML give the same heads both stand).</summary>
    internal enum ArrowheadStyle
    {
        None,
        Triangle,
        ArrowheadTriangle,
        Open,
        ArrowheadOpen,
        Closed,
        Oval,
        CurvedOval,
        Diamond
    }

    internal enum LineDashing
    {
        Solid,
        Dot,
        Dash,
        DashGEL,
        DashDotGEL,
        LongDashGEL,
        LongDashDotGEL,
        LongDashDotDotGEL
    }

    /// <summary>A shape's outline: single or compound.</summary>
    internal enum LineStyle
    {
        Single,
        Double,
        ThickThin,
        ThinThick,
        Triple
    }

    internal enum FillType
    {
        Solid,
        Gradient,
        Pattern,
        Picture,
        Texture
    }

    /// <summary>A colour at a position of a gradient.</summary>
    internal class GradientStopEntry
    {
        internal Color Color;
        internal float Position;
    }

    internal class GradientFill
    {
        internal List<GradientStopEntry> GradientStops = new List<GradientStopEntry>();
    }

    /// <summary>How a shape is filled.</summary>
    internal class FillFormat
    {
        internal bool Fill = true;
        internal FillType FillType;
        internal Color Color;
        internal Color ForeColor;
        internal GradientFill GradientFill;
    }

    /// <summary>A shape's outline: whether it has one, colour, weight, style, dashes and arrowheads.</summary>
    internal class LineFormat
    {
        internal bool Line = true;
        internal Color Color;
        internal Color ForeColor;
        internal float Weight = 0.75f;
        internal LineStyle Style;
        internal LineDashing DashStyle;
        internal ArrowheadStyle BeginArrowheadStyle;
        internal ArrowheadStyle EndArrowheadStyle;
        internal ArrowheadWidth BeginArrowheadWidth = ArrowheadWidth.Medium;
        internal ArrowheadWidth EndArrowheadWidth = ArrowheadWidth.Medium;
        internal ArrowheadLength BeginArrowheadLength = ArrowheadLength.Medium;
        internal ArrowheadLength EndArrowheadLength = ArrowheadLength.Medium;
    }

    /// <summary>The text inside a shape: its direction and margins.</summary>
    internal class TextFrame
    {
        internal TextDirection TextDirection;
        internal MarginsF InternalMargin = new MarginsF();
    }

    /// <summary>How the text wraps around a floating item.</summary>
    internal class WrapFormat
    {
        internal TextWrappingStyle TextWrappingStyle;
    }

    /// <summary>A floating shape with a size (the base of the DrawingML shape).</summary>
    internal abstract class ShapeBase : ShapeObject
    {
        protected ShapeBase(WordDocument doc) : base(doc)
        {
        }

        internal float Width;
        internal float Height;
    }

    /// <summary>A DrawingML shape in a paragraph (the model's floating shape with its geometry, fill, outline and text).</summary>
    internal class Shape : ShapeBase
    {
        internal Shape(WordDocument doc) : base(doc)
        {
        }

        internal AutoShapeType AutoShapeType = AutoShapeType.Rectangle;
        /// <summary>The shape's own adjustments by name (formulas such as "val 25000").</summary>
        internal Dictionary<string, string> ShapeGuide = new Dictionary<string, string>();
        internal FillFormat FillFormat = new FillFormat();
        internal LineFormat LineFormat = new LineFormat();
        internal TextFrame TextFrame = new TextFrame();
        internal WrapFormat WrapFormat = new WrapFormat();
        /// <summary>Where the shape's text is laid out.</summary>
        internal RectangleF TextLayoutingBounds;
        internal bool FlipHorizantal;
        internal bool FlipVertical;
        internal bool IsBelowText;
        internal bool IsHorizontalRule;
        internal bool Is2007Shape = true;
        internal int ZOrderPosition;
        /// <summary>The text colour the shape's style gives.</summary>
        internal Color FontRefColor;

        internal override TextWrappingStyle GetTextWrappingStyle()
        {
            return WrapFormat.TextWrappingStyle;
        }
    }

    /// <summary>What draws a chart as an image (no chart engine is in the tree: it writes nothing, and the renderer
    /// draws no image for an empty one).</summary>
    internal class ChartImageSource
    {
        internal double Width;
        internal double Height;

        internal void SaveAsImage(System.IO.Stream stream)
        {
        }
    }

    /// <summary>A chart in a paragraph: its size and wrapping, and what draws it.</summary>
    internal class Chart : ShapeObject
    {
        internal Chart(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.Chart; }
        }

        internal float Width;
        internal float Height;
        internal bool IsBelowText;
        internal WrapFormat WrapFormat = new WrapFormat();
        internal ChartImageSource MsChart = new ChartImageSource();

        internal override TextWrappingStyle GetTextWrappingStyle()
        {
            return WrapFormat.TextWrappingStyle;
        }

        /// <summary>Readies the chart's image source for drawing: its size.</summary>
        internal void PrepareImageSource()
        {
            MsChart.Width = Width;
            MsChart.Height = Height;
        }
    }

    /// <summary>A border as a shape's outline gives it.</summary>
    internal class BorderFormat
    {
        internal BorderStyle BorderLineStyle;
        internal float LineWidth;
        /// <summary>The border's colour (empty: automatic).</summary>
        internal Color LineColorExt;
    }

    /// <summary>A content control around body items (a block of paragraphs and tables): a node the renderer passes
    /// over, drawing its items.</summary>
    internal class BlockContentControl : WidgetBase
    {
        internal BlockContentControl(WordDocument doc) : base(doc, null)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.BlockContentControl; }
        }
    }

    /// <summary>A content control around runs of a paragraph: a node the renderer passes over, drawing its runs.</summary>
    internal class InlineContentControl : ParagraphItem
    {
        internal InlineContentControl(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.InlineContentControl; }
        }
    }
}
