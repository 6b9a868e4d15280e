using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Explicit values 0 to 3; Both is 0 and so the default for an unset value.
    /// </summary>
    public enum TextWrappingType
    {
        Both = 0,
        Left = 1,
        Right = 2,
        Largest = 3,
    }

    /// <summary>
    /// Top, Middle and Bottom take 0 to 2 in order, so an unset value reads as Top.
    /// </summary>
    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom,
        None = -1
    }

    /// <summary>
    /// Margin 0, Page 1 and Paragraph 2 match the same-named members of RelativeVerticalPosition,
    /// so an integer cast between the two keeps those names; Line, 3, has no counterpart there.
    /// </summary>
    public enum VerticalOrigin
    {
        Margin,
        Page,
        Paragraph,
        Line
    }

    /// <summary>
    /// Diagonal is 0 and so the default layout.
    /// </summary>
    public enum WatermarkLayout
    {
        Diagonal,
        Horizontal
    }

    /// <summary>
    /// NoWatermark is 0, so an unset value means no watermark.
    /// </summary>
    public enum WatermarkType
    {
        NoWatermark,
        PictureWatermark,
        TextWatermark,
        None = NoWatermark
    }

    /// <summary>
    /// Specifies the document format of a word document.
    /// This enumeration is For input use only.
    /// </summary>
    public enum WordDocumentFormat
    {
        /// <summary>
        /// Specifies a Doc document format.
        /// </summary>
        Doc,
        /// <summary>
        /// Specifies a Dot document format.
        /// </summary>
        Dot,
        /// <summary>
        /// Specifies a Docx document format.
        /// </summary>
        Docx,
        /// <summary>
        /// Specifies a Doc document format savably.
        /// </summary>
        Word2007,
        /// <summary>
        /// Specifies a Docx document format savable.
        /// </summary>
        Word2010,
        /// <summary>
        /// The format is taken from the file name's extension (048's WordDocument open and save).
        /// </summary>
        Automatic,
        /// <summary>
        /// Specifies a plain text format.
        /// </summary>
        Txt,
        /// <summary>
        /// Specifies the document's own XML format.
        /// </summary>
        Xml,
        /// <summary>
        /// Specifies an HTML format.
        /// </summary>
        Html,
        /// <summary>
        /// Specifies an RTF format.
        /// </summary>
        Rtf,
        /// <summary>
        /// Specifies an EPUB format.
        /// </summary>
        EPub,
        /// <summary>Specifies an OpenDocument text; no reader or writer of the unit takes it.</summary>
        Odt = 12,
        /// <summary>Specifies a PDF; no writer of the unit makes one.</summary>
        Pdf = 13,
        // The names the samples (077, 116, 117, 118, 122, 123, 125, 127, 128) give these formats. Each is a value of its
        // own, as a sample's switch names several of one format, and its low byte is the format it means: the format to
        // open or save is (format & (WordDocumentFormat)0xFF).
        WordDoc = Doc | 0x100, Word97 = Doc | 0x200, DOC = Doc | 0x300,
        WordDocx = Docx | 0x100, DOCX = Docx | 0x200, OpenXml = Docx | 0x300, DocxTemplate = Docx | 0x400,
        DocxMacroEnable = Docx | 0x500, WordMLTemplate = Docx | 0x600, WordDocxMacroEnabled = Docx | 0x700,
        Docm = Docx | 0x800, Dotx = Docx | 0x900, Dotm = Docx | 0xA00, MacroEnabledDocx = Docx | 0xB00,
        MacroEnabledDotx = Docx | 0xC00, MacroDocx = Docx | 0xD00, MacroDotx = Docx | 0xE00,
        WordML2007 = Word2007 | 0x100, Word2007Template = Word2007 | 0x200, Word2007Macro = Word2007 | 0x300,
        Word2007TemplateMacro = Word2007 | 0x400, Word2007FlatTemplate = Word2007 | 0x500, Word2007Thumbnail = Word2007 | 0x600,
        Word2013 = Word2010 | 0x100,
        Text = Txt | 0x100, MSTxt = Txt | 0x200, TXT = Txt | 0x300,
        Dls = Xml | 0x100, RawDoc = Xml | 0x200, DML = Xml | 0x300, XmlFile = Xml | 0x400, XmlFileFormat = Xml | 0x500,
        HTML = Html | 0x100,
        RTF = Rtf | 0x100,
        Epub = EPub | 0x100, EBook = EPub | 0x200, EPUB = EPub | 0x300,
        // Word ML, one XML file: the unit's Xml format (118 names Xml at its "Word ML" item).
        WordML = Xml | 0x600, WordMl = Xml | 0x700, DocML = Xml | 0x800, WordDocWordML = Xml | 0x900, Xml2007 = Xml | 0xA00,
        ODT = Odt | 0x100, OpenDocument = Odt | 0x200,
        PdfA = Pdf | 0x100
    }

    /// <summary>
    /// Specifies the horizontal alignment modes defined by DML that determine how an object shall be aligned in horizontal direction.
    /// </summary>
    public enum WordHorizontalAlignment
    {
        /// <summary>
        /// Shape is positioned with its left edge aligned to the left edge of the object in the horizontal coordinate system.
        /// </summary>
        Left = 1,
        /// <summary>
        /// Center of the shape is positioned to the center of the object in the horizontal coordinate system.
        /// </summary>
        Center = 2,
        /// <summary>
        /// Shape is positioned with its right edge aligned to the right edge of the object in the horizontal coordinate system.
        /// </summary>
        Right = 3,
        /// <summary>
        /// Shape is positioned based on the rules applicable for positioning of objects on the inner edge of a two-sided print-out.
        /// </summary>
        Inside = 4,
        /// <summary>
        /// Shape is positioned based on the rules applicable for positioning of objects on the outer edge of a two-sided print-out.
        /// </summary>
        Outside = 5,
        /// <summary>
        /// None
        /// </summary>
        None = 0
    }

    /// <summary>
    /// Specifies the vertical alignment modes defined by DML that determine how an object shall be aligned in vertical direction.
    /// </summary>
    public enum WordVerticalAlignment
    {
        ///<summary>
        ///Shape is positioned unaligned (i.e., its vertical position shall be determined by its vertical offset alone).
        ///</summary>
        None = 0,
        /// <summary>
        /// Shape is positioned with its top edge aligned to the top edge of the object in the vertical coordinate system.
        /// </summary>
        Top = 1,
        /// <summary>
        /// Center of the shape is positioned to the center of the object in the vertical coordinate system.
        /// </summary>
        Center = 2,
        /// <summary>
        /// Shape is positioned with its bottom edge aligned to the bottom edge of the object in the vertical coordinate system.
        /// </summary>
        Bottom = 3,
        /// <summary>
        /// Shape is positioned based on the rules applicable for positioning of objects on the inner edge (top) of a two-sided print-out.
        /// </summary>
        Inside = 4,
        /// <summary>
        /// Shape is positioned based on the rules applicable for positioning of objects on the outer edge (bottom) of a two-sided print-out.
        /// </summary>
        Outside = 5,
        /// <summary>
        /// Inline
        /// </summary>
        Inline = -1
    }

    /// <summary>
    /// None is 2, not 0, so the default value of this type is Square.
    /// </summary>
    public enum WrapType
    {
        Square=0,
        ByPoints=1,
        None=2,
        TopBottom=3,
        Through=4
    }
}
