// The enums of the formats, styles, lists, page setup, backgrounds and document options that 048, 049 and 113 use
// and no part declares, written from their callers. Where a caller casts a stored number of the .doc format to the
// enum, the values are that format's (underline kinds, list number alignment, follow character, outline level,
// note positions and numbering, shape positions); where the callers name one value twice, the second name is an
// alias of the first.
namespace ComponentPro.Word
{
    public enum UnderlineStyle
    {
        None = 0,
        Single = 1,
        Words = 2,
        Double = 3,
        Dotted = 4,
        Thick = 6,
        Dash = 7,
        DotDash = 9,
        DotDotDash = 10,
        Wavy = 11,
        DottedHeavy = 20,
        DashHeavy = 23,
        DotDashHeavy = 25,
        DotDotDashHeavy = 26,
        WavyHeavy = 27,
        DashLong = 39,
        WavyDouble = 43,
        DashLongHeavy = 55,
        U_Single = Single,
        U_SingleOnWords = Words,
        U_Double = Double,
        U_Dotted = Dotted,
        U_ThickSingle = Thick,
        U_DottedThick = DottedHeavy,
        U_DottedThick2 = 21,
        U_Dashed = Dash,
        U_DotDash = DotDash,
        U_DotDotDash = DotDotDash,
        U_Wavy = Wavy,
        U_DashedLong = DashLong,
        U_DashedThick = DashHeavy,
        U_DashedLongThick = DashLongHeavy,
        U_DashDotThick = DotDashHeavy,
        U_DashDotDotThick = DotDotDashHeavy,
        U_WavyThick = WavyHeavy,
        U_WavyDouble = WavyDouble
    }

    /// <summary>The dash of a shape's line (Office Art line dashing).</summary>
    public enum DashStyle
    {
        Solid = 0,
        Dot = 5,
        DashGEL = 6,
        LongDashGEL = 7,
        DashDotGEL = 8,
        LongDashDotGEL = 9,
        LongDashDotDotGEL = 10,
        DashDot = DashDotGEL
    }

    /// <summary>A shape's horizontal position relative to its origin (None: at its absolute offset).</summary>
    public enum AbsoluteHorizontalPosition
    {
        None = 0,
        Left = 1,
        Center = 2,
        Right = 3,
        Inside = 4,
        Outside = 5
    }

    /// <summary>A shape's vertical position relative to its origin (None: at its absolute offset).</summary>
    public enum AbsoluteVerticalPosition
    {
        None = 0,
        Top = 1,
        Center = 2,
        Bottom = 3,
        Inside = 4,
        Outside = 5
    }

    /// <summary>How a page or a text box is filled.</summary>
    public enum BackgroundType
    {
        NoBackground = 0,
        Gradient = 1,
        Picture = 2,
        Texture = 3,
        Color = 4,
        None = NoBackground,
        Off = NoBackground,
        Frame = Picture,
        Loaded = Picture,
        PicType = Picture,
        ColorType = Color
    }

    public enum ListNumberAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Centered = Center
    }

    public enum GradientShadingStyle
    {
        Horizontal,
        Vertical,
        DiagonalUp,
        DiagonalDown,
        FromCorner,
        FromCenter
    }

    /// <summary>The variant of a gradient (the samples number them: Style2 is the second).</summary>
    public enum GradientShadingVariant
    {
        ShadingUp,
        ShadingDown,
        ShadingOut,
        ShadingMiddle,
        Style2 = ShadingDown
    }

    /// <summary>What follows a list level's number (the level's ixchFollow).</summary>
    public enum FollowCharacterType
    {
        Tab = 0,
        Space = 1,
        Nothing = 2
    }

    public enum OutlineLevel
    {
        Level1 = 0,
        Level2 = 1,
        Level3 = 2,
        Level4 = 3,
        Level5 = 4,
        Level6 = 5,
        Level7 = 6,
        Level8 = 7,
        Level9 = 8,
        BodyText = 9,
        Body = BodyText
    }

    public enum ImageCaptionPosition
    {
        AboveItem,
        BelowItem,
        Above = AboveItem
    }

    /// <summary>A paragraph's alignment (its jc).</summary>
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3
    }

    /// <summary>Where footnotes stand (the document options' fpc).</summary>
    public enum FootnotePosition
    {
        DisplayEndOfSection = 0,
        BottomOfPage = 1,
        BeneathText = 2
    }

    /// <summary>Where endnotes stand (the document options' epc).</summary>
    public enum EndnotePosition
    {
        EndOfSection = 0,
        EndOfDocument = 3,
        DisplayEndOfSection = EndOfSection
    }

    /// <summary>When footnote numbers start again (the document options' rncFtn).</summary>
    public enum FootnoteNumberingRule
    {
        Continuous = 0,
        RestartSection = 1,
        RestartPage = 2
    }

    /// <summary>When endnote numbers start again (the document options' rncEdn).</summary>
    public enum EndnoteNumberingRule
    {
        Continuous = 0,
        RestartSection = 1,
        RestartPage = 2
    }

    /// <summary>
    /// The keys of a paragraph format that are not loaded from its sprms. The paragraph style is named by the
    /// paragraph, not stored among the format's keys, so StyleName is no key of the store.
    /// </summary>
    internal enum ParagraphPropertyKey
    {
        StyleName = -1
    }

    /// <summary>A run's direction override.</summary>
    public enum BiDiOverride
    {
        None,
        RightToLeftOverride
    }

    public enum DocumentVersion
    {
        Word97,
        Word2000,
        Word2002,
        Word2003,
        Word2007
    }
}

/// <summary>The version of the .doc stream an element was read from.</summary>
internal enum WordStreamVersion
{
}
