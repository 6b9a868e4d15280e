// The enums of the document model that 048, 049, 113 and the Word samples use and no part declares, written from
// their callers. Where the .doc reader or writer casts a stored number to the enum, the values are those of the
// binary format (field types, border types, number formats, shading patterns, sprm operand sizes, built-in style
// identifiers); the others count from zero.
namespace ComponentPro.Word
{
    /// <summary>
    /// The kind of a node of the document tree.
    /// </summary>
    public enum NodeType
    {
        Undefined,
        WordDocument,
        Section,
        HeaderFooter,
        TextBody,
        Paragraph,
        Table,
        TableRow,
        TableCell,
        TextRange,
        Break,
        Symbol,
        Picture,
        Shape,
        GroupShape,
        Chart,
        TextBox,
        OleObject,
        Ole,
        Field,
        FieldMark,
        MergeField,
        SeqField,
        EmbededField,
        ControlField,
        TextFormField,
        DropDownFormField,
        CheckBox,
        DropDown,
        Bookmark,
        BookmarkStart,
        BookmarkEnd,
        Comment,
        CommentMark,
        Footnote,
        TOC,
        XmlParaItem,
        BlockContentControl,
        InlineContentControl,
        Document
    }

    /// <summary>
    /// The header or footer of a section, in the order of the .doc header table.
    /// </summary>
    public enum HeaderFooterType
    {
        EvenHeader,
        OddHeader,
        EvenFooter,
        OddFooter,
        FirstPageHeader,
        FirstPageFooter
    }

    /// <summary>
    /// The kind of a break.
    /// </summary>
    public enum BreakType
    {
        PageBreak,
        ColumnBreak,
        LineBreak,
        TextWrapping
    }

    /// <summary>
    /// The kind of a list.
    /// </summary>
    public enum ListType
    {
        NoList,
        Numbered,
        Bulleted,
        Picture
    }

    /// <summary>
    /// How the spacing of a paragraph's lines is measured.
    /// </summary>
    public enum LineSpacingRule
    {
        AtLeast,
        Exactly,
        Multiple
    }

    /// <summary>
    /// What an object's horizontal position is measured from.
    /// </summary>
    public enum HorizontalOrigin
    {
        Margin,
        Page,
        Column,
        Character
    }

    /// <summary>
    /// A list level's number format (the .doc number format codes).
    /// </summary>
    public enum ListNumberType
    {
        Arabic = 0,
        UppercaseRoman = 1,
        LowercaseRoman = 2,
        UppercaseLetter = 3,
        LowercaseLetter = 4,
        Ordinal = 5,
        OrdinalText = 7,
        LeadingZero = 22,
        Bullet = 23,
        None = 255
    }

    /// <summary>
    /// The number format of footnotes and endnotes (the .doc number format codes).
    /// </summary>
    public enum FootEndNoteNumberingFormat
    {
        Arabic = 0,
        UpperCaseRoman = 1,
        LowerCaseRoman = 2,
        UpperCaseLetter = 3,
        LowerCaseLetter = 4
    }

    /// <summary>
    /// The size of a sprm's operand (the spra bits of its code).
    /// </summary>
    public enum SprmOperandSize
    {
        ToggleByte = 0,
        OneByte = 1,
        TwoBytes = 2,
        FourBytes = 3,
        TwoBytesAlt = 4,
        TwoBytesAlt2 = 5,
        Variable = 6,
        ThreeBytes = 7
    }

    /// <summary>
    /// A border's line style (the .doc border type codes; Cleared is a border removed).
    /// </summary>
    public enum BorderStyle
    {
        None = 0,
        Single = 1,
        Thick = 2,
        Double = 3,
        Hairline = 5,
        Dot = 6,
        DashLargeGap = 7,
        DotDash = 8,
        DotDotDash = 9,
        Triple = 10,
        ThinThickSmallGap = 11,
        ThickThinSmallGap = 12,
        ThinThickThinSmallGap = 13,
        ThinThickMediumGap = 14,
        ThickThinMediumGap = 15,
        ThinThickThinMediumGap = 16,
        ThinThickLargeGap = 17,
        ThickThinLargeGap = 18,
        ThinThickThinLargeGap = 19,
        Wave = 20,
        DoubleWave = 21,
        DashSmallGap = 22,
        DashDotStroker = 23,
        Emboss3D = 24,
        Engrave3D = 25,
        Outset = 26,
        Inset = 27,
        // Named by the callers without a code of their own in the .doc tables: numbered after the others.
        ThickThickThinMediumGap = 28,
        ThinThinSmallGap = 29,
        TwistedLines1 = 30,
        Cleared = 255
    }

    /// <summary>
    /// A shading pattern (the .doc shading pattern codes).
    /// </summary>
    public enum TextureStyle
    {
        TextureNone = 0,
        None = TextureNone,
        TextureSolid = 1,
        Texture5Percent = 2,
        Texture10Percent = 3,
        Texture20Percent = 4,
        Texture25Percent = 5,
        Texture30Percent = 6,
        Texture40Percent = 7,
        Texture50Percent = 8,
        Texture60Percent = 9,
        Texture70Percent = 10,
        Texture75Percent = 11,
        Texture80Percent = 12,
        Texture90Percent = 13,
        TextureDarkHorizontal = 14,
        TextureDarkVertical = 15,
        TextureDarkDiagonalDown = 16,
        TextureDarkDiagonalUp = 17,
        TextureDarkCross = 18,
        TextureDarkDiagonalCross = 19,
        TextureHorizontal = 20,
        TextureVertical = 21,
        TextureDiagonalDown = 22,
        TextureDiagonalUp = 23,
        TextureCross = 24,
        TextureDiagonalCross = 25,
        Texture2Pt5Percent = 35,
        Texture7Pt5Percent = 36,
        Texture12Pt5Percent = 37,
        Texture15Percent = 38,
        Texture17Pt5Percent = 39,
        Texture22Pt5Percent = 40,
        Texture27Pt5Percent = 41,
        Texture32Pt5Percent = 42,
        Texture35Percent = 43,
        Texture37Pt5Percent = 44,
        Texture42Pt5Percent = 45,
        Texture45Percent = 46,
        Texture47Pt5Percent = 47,
        Texture52Pt5Percent = 48,
        Texture55Percent = 49,
        Texture57Pt5Percent = 50,
        Texture62Pt5Percent = 51,
        Texture65Percent = 52,
        Texture67Pt5Percent = 53,
        Texture72Pt5Percent = 54,
        Texture77Pt5Percent = 55,
        Texture82Pt5Percent = 56,
        Texture85Percent = 57,
        Texture87Pt5Percent = 58,
        Texture92Pt5Percent = 59,
        Texture95Percent = 60,
        Texture97Pt5Percent = 61,
        TextureNil = 0xFFFF
    }

    /// <summary>
    /// A built-in style (the .doc style identifiers; User is a style of the document's own).
    /// </summary>
    public enum StyleIdentifier
    {
        Normal = 0,
        Heading1 = 1,
        Heading2 = 2,
        MacroText = 45,
        Title = 62,
        Hyperlink = 85,
        CommentSubject = 106,
        User = 0x0FFE
    }

    /// <summary>
    /// The type of a field (the .doc field type codes; FieldFieldEmpty, FieldNone and FieldUnknown have none).
    /// </summary>
    public enum FieldType
    {
        FieldFieldEmpty = -1,
        FieldNone = 0,
        FieldRef = 3,
        FieldIndexEntry = 4,
        FieldSet = 6,
        FieldIf = 7,
        FieldIndex = 8,
        FieldTOCEntry = 9,
        FieldStyleRef = 10,
        FieldSequence = 12,
        FieldTOC = 13,
        FieldInfo = 14,
        FieldTitle = 15,
        FieldSubject = 16,
        FieldAuthor = 17,
        FieldKeyWord = 18,
        FieldComments = 19,
        FieldLastSavedBy = 20,
        FieldCreateDate = 21,
        FieldSaveDate = 22,
        FieldPrintDate = 23,
        FieldRevisionNum = 24,
        FieldEditTime = 25,
        FieldNumPages = 26,
        FieldNumWords = 27,
        FieldNumChars = 28,
        FieldFileName = 29,
        FieldTemplate = 30,
        FieldDate = 31,
        FieldTime = 32,
        FieldPage = 33,
        FieldExpression = 34,
        FieldQuote = 35,
        FieldPageRef = 37,
        FieldAsk = 38,
        FieldFillIn = 39,
        FieldData = 40,
        FieldNext = 41,
        FieldNextIf = 42,
        FieldSkipIf = 43,
        FieldMergeRec = 44,
        FieldPrint = 48,
        FieldEquation = 49,
        FieldFormula = FieldEquation,
        FieldGoToButton = 50,
        FieldMacroButton = 51,
        FieldAutoNumOutline = 52,
        FieldAutoNumLegal = 53,
        FieldAutoNum = 54,
        FieldLink = 56,
        FieldSymbol = 57,
        FieldEmbed = 58,
        FieldMergeField = 59,
        FieldUserName = 60,
        FieldUserInitials = 61,
        FieldUserAddress = 62,
        FieldBarCode = 63,
        FieldDocVariable = 64,
        FieldSection = 65,
        FieldSectionPages = 66,
        FieldIncludePicture = 67,
        FieldIncludeText = 68,
        FieldFileSize = 69,
        FieldFormTextInput = 70,
        FieldFormCheckBox = 71,
        FieldNoteRef = 72,
        FieldTOA = 73,
        FieldMergeSeq = 75,
        FieldPrivate = 77,
        FieldDatabase = 78,
        FieldAutoText = 79,
        FieldCompare = 80,
        FieldAddin = 81,
        FieldFormDropDown = 83,
        FieldAdvance = 84,
        FieldDocProperty = 85,
        FieldOCX = 87,
        FieldHyperlink = 88,
        // Program 125 names the hyperlink field so.
        Hyperlink = FieldHyperlink,
        FieldAutoTextList = 89,
        FieldListNum = 90,
        FieldBidiOutline = 92,
        FieldAddressBlock = 93,
        FieldShape = 95,
        FieldUnknown = 1000
    }

    /// <summary>
    /// The group of a sprm (its sgc bits): which properties it changes.
    /// </summary>
    internal enum SprmGroup
    {
        Paragraph = 1,
        Character = 2,
        Picture = 3,
        Section = 4,
        Table = 5
    }

    /// <summary>
    /// A sprm's whole 16-bit opcode (Sprm.Code); SprmCodes names the values.
    /// </summary>
    internal enum SprmCode : ushort
    {
    }
}
