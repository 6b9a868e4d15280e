/*
 * Named integer codes for the drawing and document formats this library reads and writes. They
 * cover property identifiers grouped by topic, shape kinds, drawing record types, picture format
 * codes, property-set value types, and a set of small ordinal enums. No enum here has members
 * beyond its values, so the numbers themselves are the contract with whatever bytes or native
 * calls use them. Property identifier enums share one numbering space split into blocks of 64, and
 * record types line up with picture codes by offset, as traced on those enums. Changing any value
 * changes what is read or written.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
namespace ComponentPro.Word
{
    /// <summary>
    /// Text property ids take the block that starts at 128 (2 × 64). Ids in a block run from its
    /// base up to base + 63, and FitTextToShape sits at that top: 128 + 63 = 191.
    /// </summary>
    internal enum EscherTextProperty
    {
        TextId = 128,
        TextLeft = 129,
        TextTop = 130,
        TextRight = 131,
        TextBottom = 132,
        WrapText = 133,
        ScaleText = 134,
        AnchorText = 135,
        TextFlow = 136,
        FontRotation = 137,
        NextShape = 138,
        TextDirection = 139,
        /// <summary>
        /// The ids from 187 to 191 form a separate run at the top of the block, apart from the low
        /// run 128–139; nothing between 140 and 186 is named.
        /// </summary>
        SelectText = 187,
        AutoTextMargin = 188,
        RotateText = 189,
        FitShapeToText = 190,
        FitTextToShape = 191,
    }
    /// <summary>
    /// The block base is 192 (3 × 64), and Strikethrough at 255 is the block's top (192 + 63).
    /// </summary>
    internal enum EscherGeoTextProperty
    {
        Unicode = 192,
        Rtf = 193,
        Align = 194,
        Size = 195,
        Spacing = 196,
        Font = 197,
        /// <summary>
        /// As in the text block, the upper run 240–255 is kept apart from the low ids 192–197.
        /// </summary>
        ReverseRows = 240,
        HasText = 241,
        Vertical = 242,
        Kern = 243,
        Tight = 244,
        Stretch = 245,
        ShrinkFit = 246,
        BestFit = 247,
        Normalize = 248,
        DxMeasure = 249,
        Bold = 250,
        Italic = 251,
        Underline = 252,
        Shadow = 253,
        SmallCaps = 254,
        Strikethrough = 255,
    }
    /// <summary>
    /// Members are not declared in numeric order, so a value can't be read from its position in the
    /// list; Rectangle is 1 and the largest value is TextBox at 202.
    /// </summary>
    internal enum EscherShapeType
    {
        AccentBorderCallout1 = 50,
        AccentBorderCallout2 = 51,
        AccentBorderCallout3 = 52,
        AccentBorderCallout90 = 181,
        AccentCallout1 = 44,
        AccentCallout2 = 45,
        AccentCallout3 = 46,
        AccentCallout90 = 179,
        ActionButtonBackPrevious = 194,
        ActionButtonBeginning = 196,
        ActionButtonBlank = 189,
        ActionButtonDocument = 198,
        ActionButtonEnd = 195,
        ActionButtonForwardNext = 193,
        ActionButtonHelp = 191,
        ActionButtonHome = 190,
        ActionButtonInformation = 192,
        ActionButtonMovie = 200,
        ActionButtonReturn = 197,
        ActionButtonSound = 199,
        Arc = 19,
        Arrow = 13,
        Balloon = 17,
        BentArrow = 91,
        BentConnector2 = 33,
        BentConnector3 = 34,
        BentConnector4 = 35,
        BentConnector5 = 36,
        BentUpArrow = 90,
        Bevel = 84,
        BlockArc = 95,
        BorderCallout1 = 47,
        BorderCallout2 = 48,
        BorderCallout3 = 49,
        BorderCallout90 = 180,
        BracePair = 186,
        BracketPair = 185,
        Callout1 = 41,
        Callout2 = 42,
        Callout3 = 43,
        Callout90 = 178,
        Can = 22,
        Chevron = 55,
        CircularArrow = 99,
        CloudCallout = 106,
        Cube = 16,
        CurvedConnector2 = 37,
        CurvedConnector3 = 38,
        CurvedConnector4 = 39,
        CurvedConnector5 = 40,
        CurvedDownArrow = 105,
        CurvedLeftArrow = 103,
        CurvedRightArrow = 102,
        CurvedUpArrow = 104,
        NotchedCircularArrow = 100,
        Diamond = 4,
        Donut = 23,
        DoubleWave = 188,
        DownArrow = 67,
        DownArrowCallout = 80,
        Ellipse = 3,
        EllipseRibbon = 107,
        EllipseRibbon2 = 108,
        FlowChartAlternateProcess = 176,
        FlowChartCollate = 125,
        FlowChartConnector = 120,
        FlowChartDecision = 110,
        FlowChartDelay = 135,
        FlowChartDisplay = 134,
        FlowChartDocument = 114,
        FlowChartExtract = 127,
        FlowChartInputOutput = 111,
        FlowChartInternalStorage = 113,
        FlowChartMagneticDisk = 132,
        FlowChartMagneticDrum = 133,
        FlowChartMagneticTape = 131,
        FlowChartManualInput = 118,
        FlowChartManualOperation = 119,
        FlowChartMerge = 128,
        FlowChartMultidocument = 115,
        FlowChartOfflineStorage = 129,
        FlowChartOffpageConnector = 177,
        FlowChartOnlineStorage = 130,
        FlowChartOr = 124,
        FlowChartPredefinedProcess = 112,
        FlowChartPreparation = 117,
        FlowChartProcess = 109,
        FlowChartPunchedCard = 121,
        FlowChartPunchedTape = 122,
        FlowChartSort = 126,
        FlowChartSummingJunction = 123,
        FlowChartTerminator = 116,
        FoldedCorner = 65,
        /// <summary>
        /// Group, OleControl and OleObject take the negative values -1, -2 and -3, below None at 0,
        /// so they never collide with a positive shape kind.
        /// </summary>
        Group = -1,
        Heart = 74,
        Hexagon = 9,
        HomePlate = 15,
        HorizontalScroll = 98,
        HostControl = 201,
        Image = 75,
        IrregularSeal1 = 71,
        IrregularSeal2 = 72,
        LeftArrow = 66,
        LeftArrowCallout = 77,
        LeftBrace = 87,
        LeftBracket = 85,
        LeftRightArrow = 69,
        LeftRightArrowCallout = 81,
        LeftRightUpArrow = 182,
        LeftUpArrow = 89,
        LightningBolt = 73,
        Line = 20,
        Moon = 184,
        /// <summary>
        /// None is 0, so a default-initialized EscherShapeType reads as None.
        /// </summary>
        None = 0,
        NoSmoking = 57,
        NotchedRightArrow = 94,
        Octagon = 10,
        OleObject = -3,
        OleControl = -2,
        Parallelogram = 7,
        Pentagon = 56,
        Plaque = 21,
        Plus = 11,
        QuadArrow = 76,
        QuadArrowCallout = 83,
        Rectangle = 1,
        Ribbon = 53,
        Ribbon2 = 54,
        RightArrowCallout = 78,
        RightBrace = 88,
        RightBracket = 86,
        RightTriangle = 6,
        RoundRectangle = 2,
        Seal = 18,
        Seal16 = 59,
        Seal24 = 92,
        Seal32 = 60,
        Seal4 = 187,
        Seal8 = 58,
        SmileyFace = 96,
        Star = 12,
        StraightConnector1 = 32,
        StripedRightArrow = 93,
        Sun = 183,
        TextBox = 202,
        TextArchDownCurve = 145,
        TextArchDownPour = 149,
        TextArchUpCurve = 144,
        TextArchUpPour = 148,
        TextButtonCurve = 147,
        TextButtonPour = 151,
        TextCanDown = 175,
        TextCanUp = 174,
        TextCascadeDown = 155,
        TextCascadeUp = 154,
        TextChevron = 140,
        TextChevronInverted = 141,
        TextCircleCurve = 146,
        TextCirclePour = 150,
        TextCurve = 27,
        TextCurveDown = 153,
        TextCurveUp = 152,
        TextDeflate = 161,
        TextDeflateBottom = 163,
        TextDeflateInflate = 166,
        TextDeflateInflateDeflate = 167,
        TextDeflateTop = 165,
        TextFadeDown = 171,
        TextFadeLeft = 169,
        TextFadeRight = 168,
        TextFadeUp = 170,
        TextHexagon = 26,
        TextInflate = 160,
        TextInflateBottom = 162,
        TextInflateTop = 164,
        TextOctagon = 25,
        TextOnCurve = 30,
        TextOnRing = 31,
        TextPlainText = 136,
        TextRing = 29,
        TextRingInside = 142,
        TextRingOutside = 143,
        TextSimple = 24,
        TextSlantDown = 173,
        TextSlantUp = 172,
        TextStop = 137,
        TextTriangle = 138,
        TextTriangleInverted = 139,
        TextWave = 28,
        TextWave1 = 156,
        TextWave2 = 157,
        TextWave3 = 158,
        TextWave4 = 159,
        ThickArrow = 14,
        Trapezoid = 8,
        Triangle = 5,
        UpArrow = 68,
        UpArrowCallout = 79,
        UpDownArrow = 70,
        UpDownArrowCallout = 82,
        UturnArrow = 101,
        VerticalScroll = 97,
        Wave = 64,
        WedgeEllipseCallout = 63,
        WedgeRectCallout = 61,
        WedgeRoundRectCallout = 62,
    }
    /// <summary>
    /// Picture ids take the block at 256 (4 × 64), and Active at 319 is its top. Crop entries come
    /// first, then the picture reference with its name and flags, then the color adjustments.
    /// </summary>
    internal enum EscherBlipProperty
    {
        CropFromTop = 256,
        CropFromBottom = 257,
        CropFromLeft = 258,
        CropFromRight = 259,
        /// <summary>
        /// Blip through TransparentColor (260–263) carry the same numbers as the first four members
        /// of EscherPictureProperty, so a cast between the two enums maps Blip to Blip, BlipName to
        /// BlipName, and so on.
        /// </summary>
        Blip = 260,
        BlipName = 261,
        BlipFlags = 262,
        TransparentColor = 263,
        Contrast = 264,
        Brightness = 265,
        Gamma = 266,
        PictureId = 267,
        DoubleColorModification = 268,
        FillColorModification = 269,
        LineColorModification = 270,
        PrintBlip = 271,
        PrintBlipName = 272,
        PrintBlipFlags = 273,
        NoHitTestPicture = 316,
        Grayscale = 317,
        BiLevel = 318,
        Active = 319,
    }
    /// <summary>
    /// Methods and Properties repeat the first two values of MemberFlags (0 and 1), so an int taken
    /// from one converts to the member of the same name in the other.
    /// </summary>
    internal enum MemberKind
    {
        Methods = 0,
        Properties = 1,
    }
    /// <summary>
    /// Each preset is named after its own value; None is 0 and is the default-initialized value.
    /// </summary>
    internal enum WidthPreset
    {
        None = 0,
        Width534 = 534,
        Width980 = 980,
        Width1346 = 1346,
        Width1760 = 1760,
        Width1130 = 1130,
        /// <summary>
        /// Width1130 and Width1130Alternate are both 1130. They compare equal, a variable holding
        /// either can't tell which name was used, and ToString or Enum.GetName may return either
        /// name.
        /// </summary>
        Width1130Alternate = 1130,
        Width1960 = 1960,
        Width2048 = 2048,
    }
    /// <summary>
    /// Geometry ids take the block at 320 (5 × 64), up to FillOk at 383 (320 + 63).
    /// </summary>
    internal enum EscherGeometryProperty
    {
        Left = 320,
        Top = 321,
        Right = 322,
        Bottom = 323,
        ShapePath = 324,
        Vertices = 325,
        SegmentInfo = 326,
        /// <summary>
        /// The ten adjust ids are consecutive, so AdjustN = 326 + N. Adjust1 is 327, and Adjust10
        /// is 326 + 10 = 336.
        /// </summary>
        Adjust1 = 327,
        Adjust2 = 328,
        Adjust3 = 329,
        Adjust4 = 330,
        Adjust5 = 331,
        Adjust6 = 332,
        Adjust7 = 333,
        Adjust8 = 334,
        Adjust9 = 335,
        Adjust10 = 336,
        ShadowOk = 378,
        ThreeDOk = 379,
        LineOk = 380,
        GeoTextOk = 381,
        FillShadeShapeOk = 382,
        FillOk = 383,
    }
    /// <summary>
    /// Zero-based positions 0–3, so a member's integer value can index a four-element array
    /// directly.
    /// </summary>
    internal enum QuarterIndex
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
    }
    /// <summary>
    /// The built-in formats Emf to Dib (2–7) match the offsets of the picture record types in
    /// EscherRecordType: BlipFirst is 61464, and 61464 + Png (6) = 61470 = BlipPng.
    /// </summary>
    internal enum EscherBlipType
    {
        Error = 0,
        Unknown = 1,
        Emf = 2,
        Wmf = 3,
        Pict = 4,
        Jpeg = 5,
        Png = 6,
        Dib = 7,
        /// <summary>
        /// FirstClient and LastClient bound a range. Any code from 32 to 255 inclusive falls inside
        /// it even without a name, and a cast such as (EscherBlipType)40 is legal.
        /// </summary>
        FirstClient = 32,
        LastClient = 255,
    }
    /// <summary>
    /// Fill ids take the block at 384 (6 × 64), with NoFillHitTest at the top, 447.
    /// </summary>
    internal enum EscherFillProperty
    {
        Type = 384,
        Color = 385,
        Opacity = 386,
        BackColor = 387,
        BackOpacity = 388,
        ColorModification = 389,
        Blip = 390,
        BlipName = 391,
        BlipFlags = 392,
        Width = 393,
        Height = 394,
        Angle = 395,
        Focus = 396,
        ToLeft = 397,
        ToTop = 398,
        ToRight = 399,
        ToBottom = 400,
        RectLeft = 401,
        RectTop = 402,
        RectRight = 403,
        RectBottom = 404,
        DzType = 405,
        ShadePreset = 406,
        ShadeColors = 407,
        OriginX = 408,
        OriginY = 409,
        ShapeOriginX = 410,
        ShapeOriginY = 411,
        ShadeType = 412,
        /// <summary>
        /// Filled through NoFillHitTest (443–447) again sit at the top of the block, separate from
        /// the low run 384–412.
        /// </summary>
        Filled = 443,
        HitTestFill = 444,
        FillShape = 445,
        UseRect = 446,
        NoFillHitTest = 447,
    }
    /// <summary>
    /// Level0 to Level9 equal 0 to 9, so a member converts to and from its digit by a plain cast.
    /// </summary>
    internal enum DigitLevel
    {
        Level0 = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        Level9 = 9,
    }
    /// <summary>
    /// Every value fits in one byte; Oem is 255, the byte maximum.
    /// </summary>
    internal enum FontCharacterSet
    {
        Ansi = 0,
        Default = 1,
        Oem = 255,
    }
    /// <summary>
    /// Members without an initializer take the previous value plus one, so Code0 to Code9 are 0 to
    /// 9. The later members are explicit, and their hex literals match their names in decimal: 0x12
    /// is 18, 0x13 is 19 and 0x62 is 98. No member is 11, 13 or 15–17.
    /// </summary>
    internal enum SpecialCode
    {
        Code0,
        Code1,
        Code2,
        Code3,
        Code4,
        Code5,
        Code6,
        Code7,
        Code8,
        Code9,
        Code12 = 12,
        Code10 = 10,
        Code14 = 14,
        Code18 = 0x12,
        Code19 = 0x13,
        Code98 = 0x62
    }
    /// <summary>
    /// Line ids take the block at 448 (7 × 64). Any id's block follows from dividing by 64: 459 /
    /// 64 = 7, the line block, and 459 mod 64 = 11, Width's position inside it.
    /// </summary>
    internal enum EscherLineProperty
    {
        Color = 448,
        Opacity = 449,
        BackColor = 450,
        ColorModification = 451,
        Type = 452,
        FillBlip = 453,
        FillBlipName = 454,
        FillBlipFlags = 455,
        FillWidth = 456,
        FillHeight = 457,
        FillDzType = 458,
        Width = 459,
        MiterLimit = 460,
        Style = 461,
        Dashing = 462,
        DashStyle = 463,
        StartArrowhead = 464,
        EndArrowhead = 465,
        StartArrowWidth = 466,
        StartArrowLength = 467,
        EndArrowWidth = 468,
        EndArrowLength = 469,
        JoinStyle = 470,
        EndCapStyle = 471,
        ArrowheadsOk = 507,
        HasLine = 508,
        HitTestLine = 509,
        /// <summary>
        /// FillShape here is 510, not the 445 of EscherFillProperty.FillShape; the two share a name
        /// but not a value.
        /// </summary>
        FillShape = 510,
        /// <summary>
        /// NoDrawDash (511) is the block's top, 448 + 63, and has the same number as
        /// EscherPictureProperty.LineStyleFlags.
        /// </summary>
        NoDrawDash = 511,
    }
    /// <summary>
    /// The enum is not marked [Flags], yet the values after Methods are powers of two (1, 2, 4, 8,
    /// 0x10) that can be combined with |. Methods is 0, so a bit test can never detect it.
    /// </summary>
    internal enum MemberFlags
    {
        Methods = 0,
        Properties = 1,
        Fields = 2,
        Events = 4,
        NestedTypes = 8,
        Constructor = 0x10,
        /// <summary>
        /// Class is 0x40000003: it sets bit 30 (0x40000000) together with the bits of Properties
        /// (1) and Fields (2).
        /// </summary>
        Class = 0x40000003
    }

    /// <summary>
    /// Four ids repeat EscherBlipProperty (260–263), and LineStyleFlags reuses 511 from the line
    /// block, so a number alone does not show which of these enums it came from.
    /// </summary>
    internal enum EscherPictureProperty
    {
        Blip = 260,
        BlipName = 261,
        BlipFlags = 262,
        TransparentColor = 263,
        LineStyleFlags = 511
    }
    /// <summary>
    /// Shadow ids take the block at 512 (8 × 64), and Obscured is its top at 575.
    /// </summary>
    internal enum EscherShadowProperty
    {
        Type = 512,
        Color = 513,
        Highlight = 514,
        ColorModification = 515,
        Opacity = 516,
        OffsetX = 517,
        OffsetY = 518,
        SecondOffsetX = 519,
        SecondOffsetY = 520,
        /// <summary>
        /// ScaleXToX through OriginY (521–529) share their names with EscherPerspectiveProperty,
        /// where each is exactly 58 higher: 521 + 58 = 579.
        /// </summary>
        ScaleXToX = 521,
        ScaleYToX = 522,
        ScaleXToY = 523,
        ScaleYToY = 524,
        PerspectiveX = 525,
        PerspectiveY = 526,
        Weight = 527,
        OriginX = 528,
        OriginY = 529,
        HasShadow = 574,
        Obscured = 575,
    }
    /// <summary>
    /// Record type codes start at 61440, which is 0xF000. The first six, 0xF000 to 0xF005, are
    /// named as containers, and the rest from 61446 on are named for single records.
    /// </summary>
    internal enum EscherRecordType
    {
        DggContainer = 61440,
        BStoreContainer = 61441,
        DgContainer = 61442,
        SpgrContainer = 61443,
        SpContainer = 61444,
        SolverContainer = 61445,
        Dgg = 61446,
        Bse = 61447,
        Dg = 61448,
        Spgr = 61449,
        Sp = 61450,
        Opt = 61451,
        Textbox = 61452,
        ClientTextbox = 61453,
        Anchor = 61454,
        ChildAnchor = 61455,
        ClientAnchor = 61456,
        ClientData = 61457,
        ConnectorRule = 61458,
        AlignRule = 61459,
        ArcRule = 61460,
        ClientRule = 61461,
        ClassId = 61462,
        CalloutRule = 61463,
        /// <summary>
        /// Each picture record type is BlipFirst plus its EscherBlipType code: Emf 2 gives 61466,
        /// Wmf 3 gives 61467, Jpeg 5 gives 61469 and Dib 7 gives 61471. The offsets 61465 and 61468
        /// have no name here.
        /// </summary>
        BlipFirst = 61464,
        BlipEmf = 61466,
        BlipWmf = 61467,
        BlipJpeg = 61469,
        BlipPng = 61470,
        BlipDib = 61471,
        /// <summary>
        /// After BlipDib the codes jump to 61720, which is 0xF118.
        /// </summary>
        RegroupItems = 61720,
        Selection = 61721,
        ColorMru = 61722,
        DeletedPspl = 61725,
        SplitMenuColors = 61726,
        OleObject = 61727,
        ColorScheme = 61728,
        TertiaryOpt = 61730
    }

    /// <summary>
    /// Six stages numbered 0 to 5 by default numbering; a default-initialized value is Stage0.
    /// </summary>
    internal enum StageKind
    {
        Stage0,
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5
    }

    /// <summary>
    /// [Flags] on a short base type. The bits 8 and 0x800 (2048) combine to 0x808, and the value
    /// takes two bytes when stored or marshaled.
    /// </summary>
    [Flags]
    internal enum HeaderFlags : short
    {
        Flag8 = 8,
        Flag2048 = 0x800
    }

    /// <summary>
    /// Perspective ids take the block at 576 (9 × 64), and HasPerspective is its top, 639.
    /// </summary>
    internal enum EscherPerspectiveProperty
    {
        Type = 576,
        OffsetX = 577,
        OffsetY = 578,
        ScaleXToX = 579,
        ScaleYToX = 580,
        ScaleXToY = 581,
        ScaleYToY = 582,
        PerspectiveX = 583,
        PerspectiveY = 584,
        Weight = 585,
        OriginX = 586,
        OriginY = 587,
        HasPerspective = 639,
    }
    /// <summary>
    /// End is 254, one below the byte maximum.
    /// </summary>
    internal enum ByteMarker
    {
        Zero = 0,
        End = 254
    }
    internal enum ModeKind
    {
        Mode0,
        Mode1,
        Mode2
    }
    /// <summary>
    /// 3D object ids take the block at 640 (10 × 64), with LightFace at its top, 703.
    /// </summary>
    internal enum EscherThreeDObjectProperty
    {
        SpecularAmount = 640,
        DiffuseAmount = 641,
        Shininess = 642,
        EdgeThickness = 643,
        ExtrudeForward = 644,
        ExtrudeBackward = 645,
        ExtrudePlane = 646,
        ExtrusionColor = 647,
        ColorModification = 648,
        HasThreeD = 700,
        Metallic = 701,
        UseExtrusionColor = 702,
        LightFace = 703,
    }
    /// <summary>
    /// 3D style ids take the block at 704 (11 × 64), up to FillHarsh at 767; ConstrainRotation
    /// through FillHarsh (763–767) form the upper run.
    /// </summary>
    internal enum EscherThreeDStyleProperty
    {
        YRotationAngle = 704,
        XRotationAngle = 705,
        RotationAxisX = 706,
        RotationAxisY = 707,
        RotationAxisZ = 708,
        RotationAngle = 709,
        RotationCenterX = 710,
        RotationCenterY = 711,
        RotationCenterZ = 712,
        RenderMode = 713,
        Tolerance = 714,
        XViewpoint = 715,
        YViewpoint = 716,
        ZViewpoint = 717,
        OriginX = 718,
        OriginY = 719,
        SkewAngle = 720,
        SkewAmount = 721,
        AmbientIntensity = 722,
        KeyX = 723,
        KeyY = 724,
        KeyZ = 725,
        KeyIntensity = 726,
        FillX = 727,
        FillY = 728,
        FillZ = 729,
        FillIntensity = 730,
        ConstrainRotation = 763,
        RotationCenterAuto = 764,
        Parallel = 765,
        KeyHarsh = 766,
        FillHarsh = 767,
    }
    /// <summary>
    /// Eight kinds, 0–7, so every value fits in three bits.
    /// </summary>
    internal enum OctetKind
    {
        Kind0,
        Kind1,
        Kind2,
        Kind3,
        Kind4,
        Kind5,
        Kind6,
        Kind7
    }
    /// <summary>
    /// Callout ids take the block at 832 (13 × 64), with LengthSpecified at 895 as its top. The
    /// block at 768 (12 × 64) belongs to EscherShapeProperty.
    /// </summary>
    internal enum EscherCalloutProperty
    {
        Type = 832,
        Gap = 833,
        Angle = 834,
        DropType = 835,
        Drop = 836,
        Length = 837,
        IsCallout = 889,
        AccentBar = 890,
        TextBorder = 891,
        MinusX = 892,
        MinusY = 893,
        DropAuto = 894,
        LengthSpecified = 895,
    }
    /// <summary>
    /// Only Vector works as a combinable bit: a vector type is Vector ORed with its element code,
    /// so VectorLpStr = 0x1000 | 30 = 0x101e, and masking with ~Vector gives 30 back. The other
    /// members are plain codes rather than bits; Int4 (3) contains the bits of Int2 (2) and Null
    /// (1), so these codes are told apart by equality, not by bit tests.
    /// </summary>
    [Flags]
    internal enum PropertyVariantType
    {
        Bool = 11,
        Int = 22,
        Int4 = 3,
        Int2 = 2,
        UInt4 = 0x13,
        LpWStr = 0x1f,
        LpStr = 30,
        /// <summary>
        /// In decimal, FileTime 0x40 is 64, Blob 0x41 is 65 and ClipboardData 0x47 is 71.
        /// </summary>
        FileTime = 0x40,
        Blob = 0x41,
        Vector = 0x1000,
        Variant = 12,
        Real8 = 5,
        Empty = 0,
        Null = 1,
        ClipboardData = 0x47,
        VectorLpStr = 0x101e,
        VectorLpWStr = 0x101f,
        VectorVariant = 0x100c
    }
    /// <summary>
    /// Numbering starts at One and no member is 0, so default(Degree) holds 0 and has no name.
    /// </summary>
    internal enum Degree
    {
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5
    }
    /// <summary>
    /// Shape ids sit in the block at 768 (12 × 64), starting at 769; Background at 831 is its top
    /// (768 + 63).
    /// </summary>
    internal enum EscherShapeProperty
    {
        Master = 769,
        ConnectorStyle = 771,
        BlackWhiteMode = 772,
        PureBlackWhiteMode = 773,
        BlackWhiteModeForBlackWhite = 774,
        OleIcon = 826,
        PreferRelativeResize = 827,
        LockShapeType = 828,
        DeleteAttachedObject = 830,
        Background = 831,
    }

}
