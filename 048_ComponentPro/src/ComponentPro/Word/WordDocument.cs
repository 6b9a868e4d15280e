/*
 * WordDocument is the root node of a word-processing document. It holds the sections, the styles,
 * list styles and list overrides, document options, watermark and background, plus raw binary
 * parts such as macros, the object pool and drawing data. Open and Save overloads mask the format
 * value, resolve Automatic from a file extension or from a stream's first bytes, and pass the
 * document to the reader or writer for that format. Merging another document (AppendDocument, the
 * copy constructor, Clone) copies sections, styles, lists and binary parts, and uses shapeIndex
 * and the object-pool merge to keep shape ids and pool entries consistent. Find and replace keep
 * their resume position in searchStartItem and nextSearchItem between calls. Every constructor
 * first runs the parameterless one, which calls UltimateLicenseManager.c_DNF and
 * InitializeMembers, and Close clears everything and then reinitializes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ComponentPro.Licensing.Word;
using Word.Support;
namespace ComponentPro.Word
{
    public partial class WordDocument : WidgetContainer, IXmlSerializable
    {
        /// <summary>
        /// Set to true around the path-based OpenWord2010 read and around the XHTML insertion in
        /// c_N91. The stream-based OpenWord2010 does not set it.
        /// </summary>
        internal bool isLoading;
        internal List<Font> Fonts { get { return fonts; } set { fonts = value; } }
        internal bool HasTableOfContents { get { return tableOfContent != null; } }
        internal TableOfContent TableOfContents { get { return HasTableOfContents ? tableOfContent : null; } set { tableOfContent = value; } }
        internal string BaseUrl { get { return baseUrl; } set { baseUrl = value; } }
        /// <summary>
        /// Created lazily on first read, so callers never get null. The same pattern is used by
        /// c_L1X, FootnoteNodes, EndnoteNodes, c_B8X, c_W5Y and c_X71. After Clear sets a backing
        /// field to null, the next read creates a new empty list.
        /// </summary>
        internal List<Stream> c_M1X
        {
            get { return footnoteStreams ?? (footnoteStreams = new List<Stream>()); }
        }
        internal List<Stream> c_L1X
        {
            get { return endnoteStreams ?? (endnoteStreams = new List<Stream>()); }
        }
        public List<XmlNode> FootnoteNodes
        {
            get { return footnoteNodes ?? (footnoteNodes = new List<XmlNode>()); }
        }
        public List<XmlNode> EndnoteNodes
        {
            get { return endnoteNodes ?? (endnoteNodes = new List<XmlNode>()); }
        }
        public override NodeType NodeType
        {
            get { return NodeType.WordDocument; }
        }
        public BuiltinDocumentProperties BuiltinDocumentProperties { get { return c_JJX; } }
        public CustomDocumentProperties CustomDocumentProperties { get { return c_EJX; } }
        public SectionCollection Sections { get { return c_BFR; } }
        public StyleCollection Styles { get { return c_YGZ; } }
        /// <summary>
        /// Reading ListStyles when the collection is empty first adds two defaults, a numbered
        /// style named by c_F71 and then a bulleted one named by c_E71. c_HHX reads c_SRX directly,
        /// so it does not trigger this.
        /// </summary>
        public ListStyleCollection ListStyles
        {
            get
            {
                if (c_SRX.Count == 0)
                    CreateDefaultListStyles();
                return c_SRX;
            }
        }
        /// <summary>
        /// Bookmarks and Comments are created on first use and bound to this document. Clear drops
        /// the bookmark collection, so the next read builds a new one.
        /// </summary>
        public BookmarkCollection Bookmarks { get { return bookmarks ?? (bookmarks = new BookmarkCollection(this)); } }
        public CommentsCollection Comments { get { return comments ?? (comments = new CommentsCollection(this)); } }
        public TextBoxCollection TextBoxes { get { return textBoxes; } set { textBoxes = value; } }
        public Section LastSection
        {
            get
            {
                int count = Sections.Count;
                return count > 0 ? Sections[count - 1] : null;
            }
        }
        /// <summary>
        /// Looks only at the paragraph list of the last section's body. ResetCache is called before
        /// counting, and the result is null when there is no section or that body has no
        /// paragraphs.
        /// </summary>
        public Paragraph LastParagraph
        {
            get
            {
                Section section = LastSection;
                if (section != null)
                {
                    section.Body.Paragraphs.ResetCache();
                    int count = section.Body.Paragraphs.Count;
                    return count > 0 ? section.Body.Paragraphs[count - 1] : null;
                }
                return null;
            }
        }
        /// <summary>
        /// The six footnote and endnote settings are stored as bytes in documentOptions. Each get
        /// casts the byte back to the enum and each set casts the enum down to a byte.
        /// </summary>
        public FootEndNoteNumberingFormat EndnoteNumberFormat
        {
            get { return (FootEndNoteNumberingFormat)documentOptions.c_H71; }
            set { documentOptions.c_H71 = (byte)value; }
        }
        public FootEndNoteNumberingFormat FootnoteNumberFormat
        {
            get { return (FootEndNoteNumberingFormat)documentOptions.c_J71; }
            set { documentOptions.c_J71 = (byte)value; }
        }
        public EndnoteNumberingRule RestartIndexForEndnote
        {
            get { return (EndnoteNumberingRule)documentOptions.c_K71; }
            set { documentOptions.c_K71 = (byte)value; }
        }
        public EndnotePosition EndnotePosition
        {
            get { return (EndnotePosition)documentOptions.c_M71; }
            set { documentOptions.c_M71 = (byte)value; }
        }
        public FootnoteNumberingRule RestartIndexForFootnotes
        {
            get { return (FootnoteNumberingRule)documentOptions.c_L71; }
            set { documentOptions.c_L71 = (byte)value; }
        }
        public FootnotePosition FootnotePosition
        {
            get { return (FootnotePosition)documentOptions.c_N71; }
            set { documentOptions.c_N71 = (byte)value; }
        }
        public Watermark Watermark
        {
            get { return watermark; }
            // ResetHeaderLinks runs before the new watermark is stored and clears c_MUW on the
            // even, odd and first-page headers of every section. A null value is stored without
            // any attach step. Otherwise c_DNW(this) is called on the watermark, and also on c_O3X
            // when it is a picture watermark.
            set
            {
                ResetHeaderLinks();
                this.watermark = value;
                if (watermark != null)
                {
                    watermark.c_DNW(this);
                    if (watermark is PictureWatermark)
                        ((watermark as PictureWatermark).c_O3X).c_DNW(this);
                }
            }
        }
        public Background Background { get { return background; } }
        public MailMerge MailMerge { get { return mailMerge; } }
        public ProtectionType ProtectionType { get { return documentOptions.c_GJX; } set { documentOptions.c_GJX = value; } }
        public ViewSetup ViewSetup { get { return viewSetup; } }
        public bool ThrowExceptionsForUnsupportedElements { get { return throwForUnsupported; } set { throwForUnsupported = value; } }
        public int InitialFootnoteNumber { get { return documentOptions.c_P71; } set { documentOptions.c_P71 = value; } }
        public int InitialEndnoteNumber { get { return documentOptions.c_Q71; } set { documentOptions.c_Q71 = value; } }
        public NodeCollection ChildNodes { get { return c_BFR; } }
        public XHTMLValidationType XHTMLValidateOption { get { return xhtmlValidation; } set { xhtmlValidation = value; } }
        /// <summary>
        /// The getter returns background.c_XYA only when the background type is Picture, and null
        /// in all other cases. The setter always switches the type to Picture, even when given a
        /// null image.
        /// </summary>
        [Obsolete]
        public System.Drawing.Image BackgroundImage { get { return GetBackgroundImage(); } set { SetBackgroundImage(value); } }
        public DocVariables Variables { get { return variables ?? (variables = new DocVariables()); } }
        /// <summary>
        /// Built over the current documentOptions the first time it is read. The c_Q5W setter and
        /// the dop-internal reader set properties to null, so the next read wraps the new record.
        /// </summary>
        public DocumentProperties Properties { get { return properties ?? (properties = new DocumentProperties(this.documentOptions)); } }
        public bool HasChanges { get { return HasTrackedChanges(); } }
        public bool TrackChanges { get { return documentOptions.c_T71; } set { documentOptions.c_T71 = value; } }
        /// <summary>
        /// Checked by the Replace and ReplaceSingleLine loops. A search stops as soon as the
        /// running count becomes positive.
        /// </summary>
        public bool ReplaceFirst { get { return replaceFirst; } set { replaceFirst = value; } }
        public SaveOptions SaveOptions
        {
            get { return saveOptions; }
        }
        public bool UpdateFields
        {
            get { return updateFields; }
            set { updateFields = value; }
        }
        internal List<Stream> c_B8X
        {
            get { return partStreams ?? (partStreams = new List<Stream>()); }
        }
        internal List<XmlNode> c_W5Y
        {
            get { return partNodes ?? (partNodes = new List<XmlNode>()); }
        }
        /// <summary>
        /// True as soon as partNodes exists. Any read of c_W5Y creates the list, so it also makes
        /// this true, even when the list is still empty.
        /// </summary>
        internal bool c_E2Y { get { return partNodes != null; } }
        internal bool IsClosing { get { return closing; } }
        internal Dictionary<string, string> NameMap { get { return nameMap ?? (nameMap = new Dictionary<string, string>()); } }
        public WordDocumentFormat ActualFormatType { get { return actualFormat; } internal set { actualFormat = value; } }
        public WordDocumentFormat ActualWordDocumentFormat { get { return ActualFormatType; } }
        /// <summary>
        /// Attribute map. AppendDocument and the copy constructor copy entries from the other
        /// document into it, and on a key clash the incoming value overwrites the existing one.
        /// </summary>
        internal Dictionary<string, string> c_LTW { get { return attributeMap ?? (attributeMap = new Dictionary<string, string>()); } set { attributeMap = value; } }
        internal c_KWA ListOverrides { get { return listOverrides; } }
        internal c_KBB c_P5W { get { return proofingData; } set { proofingData = value; } }
        /// <summary>
        /// Replacing the options record also drops the cached DocumentProperties wrapper, so that
        /// wrapper never keeps pointing at the old record.
        /// </summary>
        internal DocumentPropertiesRecord c_Q5W { get { return documentOptions; } set { documentOptions = value; properties = null; } }
        internal c_D8A c_QWW { get { return drawingData; } set { drawingData = value; } }
        internal Section CurrentSection { get { return currentSection; } set { currentSection = value; } }
        internal byte[] ObjectPool { get { return objectPool; } set { objectPool = value; } }
        internal byte[] Macros { get { return macros; } set { macros = value; } }
        internal byte[] c_L5W { get { return macroCommands; } set { macroCommands = value; } }
        internal string c_U5W { get { return standardAsciiFont; } set { standardAsciiFont = value; } }
        internal string c_V5W { get { return standardFarEastFont; } set { standardFarEastFont = value; } }
        internal string c_W5W { get { return standardNonFarEastFont; } set { standardNonFarEastFont = value; } }
        internal string c_X5W { get { return standardOtherFont; } set { standardOtherFont = value; } }
        /// <summary>
        /// Write-only. It stores an opening password in c_HNL, the same field that Encrypt sets,
        /// RemoveEncryption clears and c_KHX returns.
        /// </summary>
        internal string c_PVB { set { c_HNL = value; } }
        internal MemoryStream DocumentStream { get { return documentStream; } set { documentStream = value; } }
        internal System.Xml.XmlNode c_ZBZ { get { return documentNode; } set { documentNode = value; } }
        internal DocxPackage c_CTX { get { return additionalSettings; } set { additionalSettings = value; } }
        internal bool c_Y41 = true;
        private const string NormalStyleName = "Normal";
        internal const string c_E71 = "Bulleted";
        internal const string c_F71 = "Numbered";
        internal bool c_W41;

        /// <summary>
        /// AppendDocument sets this on the source document while its content is copied, and clears
        /// it again at the end of that method.
        /// </summary>
        internal bool c_X41;

        internal bool c_Z41;
        WordDocumentFormat actualFormat;
        internal BuiltinDocumentProperties c_JJX = new BuiltinDocumentProperties();
        internal CustomDocumentProperties c_EJX = new CustomDocumentProperties();
        internal SectionCollection c_BFR;
        internal StyleCollection c_YGZ;
        internal ListStyleCollection c_SRX;
        c_KWA listOverrides;

        BookmarkCollection bookmarks;
        Section currentSection;
        TextBoxCollection textBoxes;
        CommentsCollection comments;
        MailMerge mailMerge;
        ViewSetup viewSetup;
        Watermark watermark;
        Background background;
        DocumentPropertiesRecord documentOptions;
        c_KBB proofingData;
        c_D8A drawingData;
        internal string c_HNL;
        byte[] objectPool;
        byte[] macros;
        byte[] escherData;
        byte[] escherContainers;
        byte[] macroCommands;
        /// <summary>
        /// Next shape index used when drawing items are imported. c_Q1W increments it after each
        /// item, the c_BC2 calls replace it, and Clear resets it to 1.
        /// </summary>
        int shapeIndex = 1;
        string standardAsciiFont;
        string standardFarEastFont;
        string standardNonFarEastFont;
        string standardOtherFont;
        bool throwForUnsupported;
        /// <summary>
        /// Default XHTML validation mode. Clear restores it, and c_N91 overwrites it with the mode
        /// passed for an HTML open.
        /// </summary>
        XHTMLValidationType xhtmlValidation = XHTMLValidationType.Transitional;
        System.Xml.XmlNode documentNode;
        MemoryStream documentStream;
        CharacterFormat defaultCharacterFormat;
        ParagraphFormat defaultParagraphFormat;
        DocxPackage additionalSettings;
        DocVariables variables;
        DocumentProperties properties;
        bool replaceFirst;
        ParagraphItem nextSearchItem;
        BodyItem searchStartItem;
        List<Stream> partStreams;
        List<System.Xml.XmlNode> partNodes;
        List<Stream> footnoteStreams;
        List<System.Xml.XmlNode> footnoteNodes;
        List<Stream> endnoteStreams;
        List<System.Xml.XmlNode> endnoteNodes;

        internal bool c_N0W;
        /// <summary>
        /// Backs c_W71. AppendDocument stores its importStyles argument here, and Clear sets it
        /// back to true.
        /// </summary>
        bool importStyles = true;
        byte[] dopData;
        bool encrypted;
        bool updateFields;
        bool optionFlag;
        List<string> objectPoolNames;
        private Dictionary<string, string> nameMap;
        private bool closing;
        private int paragraphCount;
        private int wordCount;
        private int charCount;
        private SaveOptions saveOptions = new SaveOptions();
        private bool secondaryFlag;
        private Dictionary<string, string> attributeMap;
        private string baseUrl = string.Empty;
        private TableOfContent tableOfContent;
        private List<Font> fonts = new List<Font>();
        /// <summary>
        /// A single static lock object, so c_NV1 runs at most one copy-constructor clone at a time
        /// across all WordDocument instances.
        /// </summary>
        static readonly object cloneLock = new object();
        #region Ctor
        /// <summary>
        /// The base is given null parents. c_U7Q is pointed at this instance before
        /// InitializeMembers, so the collections created there are bound to the document itself.
        /// </summary>
        public WordDocument()
            : base(null, null)
        {
            UltimateLicenseManager.c_DNF();
            c_U7Q = this;
            InitializeMembers();
        }
        /// <summary>
        /// The path and password constructors go through OpenWithDetection. A missing file or an
        /// unknown extension raises a plain Exception.
        /// </summary>
        public WordDocument(string fileName)
            : this()
        {
            OpenWithDetection(fileName, string.Empty);

        }
        public WordDocument(string fileName, string password)
            : this()
        {
            OpenWithDetection(fileName, password);
        }
        /// <summary>
        /// Passes an empty password. That Open overload resolves Automatic from the extension
        /// itself.
        /// </summary>
        public WordDocument(string fileName, WordDocumentFormat type) : this() { Open(fileName, type, string.Empty); }
        public WordDocument(string fileName, WordDocumentFormat type, XHTMLValidationType validationType)
            : this()
        {
            if (type == WordDocumentFormat.Automatic)
                type = GetFormatType(fileName);
            Open(fileName, type, validationType);
        }
        public WordDocument(string fileName, WordDocumentFormat type, string password)
            : this()
        {
            if (type == WordDocumentFormat.Automatic)
                type = GetFormatType(fileName);
            Open(fileName, type, password);
        }
        /// <summary>
        /// The path is checked and opened as given (lower-cased, a mixed-case path would name no
        /// file on a case-sensitive file system). A recognised extension selects the format, and
        /// GetFormatType throws on any other extension. With no extension, the file is tried as
        /// binary and then as Docx; if both fail, the two failures are reported as one generic
        /// exception.
        /// </summary>
        private void OpenWithDetection(string fileName, string password)
        {
            if (File.Exists(fileName))
            {
                string extension = Path.GetExtension(fileName);
                if (!string.IsNullOrEmpty(extension))
                {
                    WordDocumentFormat type = GetFormatType(fileName);
                    Open(fileName, type, password);
                    return;
                }
                try
                {
                    Open(fileName, WordDocumentFormat.Doc, password);
                }
                catch
                {
                    try
                    {
                        Open(fileName, WordDocumentFormat.Docx, password);
                    }
                    catch
                    {
                        throw new Exception("Cannot recognize file format");
                    }
                }
            }
            else
                throw new Exception("Cannot recognize current file path");
        }
        /// <summary>
        /// Stream constructors that take no format, or Automatic, go through OpenAutomatic. That
        /// method detects the format from a FileStream's name or from the first bytes of a
        /// MemoryStream.
        /// </summary>
        public WordDocument(Stream stream, WordDocumentFormat type, XHTMLValidationType validationType)
            : this()
        {
            Open(stream, type, validationType);
        }
        public WordDocument(Stream stream)
            : this()
        {
            OpenAutomatic(stream, string.Empty);
        }
        public WordDocument(Stream stream, WordDocumentFormat type)
            : this()
        {
            if (type == WordDocumentFormat.Automatic)
            {
                OpenAutomatic(stream, string.Empty);
                return;
            }
            Open(stream, type, (string)null);
        }
        public WordDocument(Stream stream, string password)
            : this()
        {
            OpenAutomatic(stream, password);
        }
        /// <summary>
        /// With Automatic, a FileStream takes its format from the file name's extension. Any other
        /// stream is read as binary Doc, and its content is not sniffed here.
        /// </summary>
        public WordDocument(Stream stream, WordDocumentFormat type, string password)
            : this()
        {
            if (type == WordDocumentFormat.Automatic)
            {
                if (stream is FileStream)
                {
                    string fileName = (stream as FileStream).Name;
                    type = GetFormatType(fileName);
                }
                else
                {
                    type = WordDocumentFormat.Doc;
                }
            }
            Open(stream, type, password);
        }

        #endregion Ctor
        #region Convert
        /// <summary>
        /// Renders every page through a new PlainTextPageRenderer. No layout state is kept between
        /// calls.
        /// </summary>
        public System.Drawing.Image[] ConvertToImage(ImageType type)
        {
            PlainTextPageRenderer layouter = new PlainTextPageRenderer();
            return layouter.RenderPages(this, type);
        }
        public Stream ConvertToImage(int pageIndex, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            PlainTextPageRenderer layouter = new PlainTextPageRenderer();
            return layouter.RenderPages(pageIndex, this, imageFormat);
        }
        /// <summary>
        /// The array from RenderPages is indexed with pageIndex, so it must hold at least pageIndex + 1
        /// entries. A null array or a null entry gives null.
        /// </summary>
        public System.Drawing.Image ConvertToImage(int pageIndex, ImageType type)
        {
            PlainTextPageRenderer layouter = new PlainTextPageRenderer();
            Image[] images = layouter.RenderPages(pageIndex, 1, this, type);
            return images != null && images[pageIndex] != null ? images[pageIndex] : null;
        }
        /// <summary>
        /// Null entries returned by the renderer are dropped, so the array can be shorter than
        /// pages. For example, three requested pages with one null entry give an array of two.
        /// </summary>
        public Image[] ConvertToImage(int pageIndex, int pages, ImageType type)
        {
            PlainTextPageRenderer layouter = new PlainTextPageRenderer();
            Image[] images = layouter.RenderPages(pageIndex, pages, this, type);
            List<Image> imageList = new List<Image>();
            for (int i = 0; i < images.Length; i++)
            {
                if (images[i] != null)
                    imageList.Add(images[i]);
            }
            Image[] resultImgs = new Image[imageList.Count];
            for (int i = 0; i < imageList.Count; i++)
                resultImgs[i] = imageList[i];
            return resultImgs;
        }
        #endregion
        #region Construction
        /// <summary>
        /// Protected copy constructor used by c_NV1. It first runs this() to get fresh members,
        /// then copies the font names, view setup, property sets, watermark, options and default
        /// formats. AppendDocument(doc) comes last and brings in the sections, styles, lists and
        /// binary parts.
        /// </summary>
        protected WordDocument(WordDocument doc)
            : this()
        {
            standardAsciiFont = doc.c_U5W;
            standardFarEastFont = doc.c_V5W;
            standardNonFarEastFont = doc.c_W5W;
            standardOtherFont = doc.standardOtherFont;
            // c_HBC(this) produces a view setup bound to the new document rather than to doc.
            viewSetup = doc.ViewSetup.c_HBC(this);
            if (doc.BuiltinDocumentProperties != null)
                c_JJX = doc.BuiltinDocumentProperties.Clone();
            if (doc.CustomDocumentProperties != null)
                c_EJX = doc.CustomDocumentProperties.Clone();
            // The copy goes through the Watermark setter, so it is attached to this document. No
            // sections exist yet at this point, so ResetHeaderLinks finds nothing to change.
            if (doc.Watermark != null && doc.Watermark.Type != WatermarkType.NoWatermark)
                this.Watermark = (Watermark)doc.Watermark.Clone();
            // The background is copied only when it has a type. Otherwise the empty background
            // made by InitializeMembers stays in place.
            if (doc.Background.Type != BackgroundType.NoBackground)
            {
                background = doc.Background.c_HBC();
                background.c_DNW(this);
            }
            if (doc.c_Q5W != null)
                documentOptions = doc.c_Q5W.c_HBC();
            if (doc.c_Z4W != null)
            {
                defaultCharacterFormat = new CharacterFormat(this);
                defaultCharacterFormat.c_MMW(doc.c_Z4W);
            }
            if (doc.c_Y4W != null)
            {
                defaultParagraphFormat = new ParagraphFormat(this);
                defaultParagraphFormat.c_MMW(doc.c_Y4W);
            }

            // Entries from doc are added, or overwrite existing ones. AppendDocument at the end
            // runs the same merge again with the same values.
            foreach (KeyValuePair<string, string> pair in doc.c_LTW)
            {
                if (!c_LTW.ContainsKey(pair.Key))
                {
                    c_LTW.Add(pair.Key, pair.Value);
                }
                else
                {
                    c_LTW[pair.Key] = pair.Value;
                }
            }
            AppendDocument(doc);
        }

        /// <summary>
        /// The extension is lower-cased before matching. ".doc" and ".dot" map to Doc, and .docx,
        /// .txt, .xml, .html and .rtf map to their own formats. Any other extension, including
        /// ".htm" or none, throws. For example, "Report.DOCX" gives Docx.
        /// </summary>
        static WordDocumentFormat GetFormatType(string fileName)
        {
            WordDocumentFormat formatType;

            string suffix = System.IO.Path.GetExtension(fileName).ToLower();
            if (suffix == ".doc" || suffix == ".dot")
            {
                formatType = WordDocumentFormat.Doc;
            }
            else if (suffix == ".docx")
            {
                formatType = WordDocumentFormat.Docx;
            }
            else if (suffix == ".txt")
            {
                formatType = WordDocumentFormat.Txt;
            }
            else if (suffix == ".xml")
            {
                formatType = WordDocumentFormat.Xml;
            }
            else if (suffix == ".html")
            {
                formatType = WordDocumentFormat.Html;
            }
            else if (suffix == ".rtf")
            {
                formatType = WordDocumentFormat.Rtf;
            }
            else
            {
                throw new Exception("Cannot recognize current file type");
            }
            return formatType;
        }


        #endregion Construction
        public Paragraph CreateParagraph()
        {
            return new Paragraph(this);
        }
        /// <summary>
        /// Does nothing when at least one section exists. Otherwise it adds one section whose body
        /// holds one empty paragraph.
        /// </summary>
        public void EnsureMinimum()
        {
            if (Sections.Count == 0)
                AddSection().Body.AddParagraph();
        }
        /// <summary>
        /// A new section copies its page layout from the current last section: a cloned Margins
        /// object, the page size from GetPageSize, and the orientation. For example, after a
        /// landscape section, the next AddSection is landscape too. The first section keeps the
        /// defaults of Section.
        /// </summary>
        public Section AddSection()
        {
            Section section = new Section(this.Document);
            if (c_BFR.Count > 0)
            {
                PageSetup sectionPageSetup = c_BFR[c_BFR.Count - 1].PageSetup;

                PageSetup pageSetup = section.PageSetup;
                pageSetup.Margins = sectionPageSetup.Margins.Clone();
                pageSetup.PageSize = sectionPageSetup.GetPageSize();
                pageSetup.Orientation = sectionPageSetup.Orientation;
            }
            c_BFR.Add(section);
            return section;
        }
        public ParagraphStyle AddParagraphStyle(string styleName)
        {
            return c_PHX(StyleType.ParagraphStyle, styleName) as ParagraphStyle;
        }

        /// <summary>
        /// The style is added before it is named. If the collection was empty, reading ListStyles
        /// first adds the two default list styles.
        /// </summary>
        public ListStyle AddListStyle(ListType listType, string styleName)
        {
            ListStyle lstStyle = new ListStyle(this, listType);
            this.ListStyles.Add(lstStyle);
            lstStyle.Name = styleName;
            return lstStyle;
        }


        public string GetText()
        {
            TextConverter converter = new TextConverter();
            return converter.GetText(this);
        }
        /// <summary>
        /// Goes through c_NV1, which builds the copy under cloneLock with the protected copy
        /// constructor.
        /// </summary>
        public WordDocument Clone()
        {
            return (WordDocument)c_NV1();
        }

        /// <summary>
        /// A clone of the given section is added, so the caller's section is left in its own
        /// document.
        /// </summary>
        public void AppendSection(Section section)
        {
            Section source = section.Clone();
            this.Sections.Add(source);
        }

        public void AppendDocument(WordDocument doc)
        {
            AppendDocument(doc, true);
        }
        /// <summary>
        /// Merges doc into this document, and doc's sections are passed to this document's
        /// collection through CopyNodesTo. On a conflict the existing entry wins for nameMap, for styles
        /// (matched by name and type), and for list styles and list overrides (matched by name).
        /// For c_LTW the entry from doc wins. Macros, macro commands and additionalSettings are
        /// replaced by copies from doc whenever doc has them. The importStyles value is stored in
        /// c_W71 and stays set after the call.
        /// </summary>
        public void AppendDocument(WordDocument doc, bool importStyles)
        {
            // Sections are passed to this document's collection through CopyNodesTo before any
            // style is merged.
            doc.c_X41 = true;
            c_W71 = importStyles;
            doc.Sections.CopyNodesTo(c_BFR);
            // NameMap entries from doc are added only for keys this document does not have yet.
            if (nameMap == null) nameMap = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in doc.NameMap)
            {
                if (!nameMap.ContainsKey(pair.Key))
                    nameMap.Add(pair.Key, pair.Value);
            }

            Style source;
            // A style is cloned in only when no style with the same name and type exists here.
            // Existing styles are kept as they are.
            for (int i = 0, count = doc.Styles.Count; i < count; i++)
            {
                source = doc.Styles[i] as Style;
                Style find = Styles.FindByName(source.Name, source.StyleType) as Style;
                if (find == null)
                    Styles.Add(source.Clone());
            }
            ListStyle listStyle;
            // Reading doc.ListStyles and ListStyles can first add the two default list styles to
            // either document when its collection is empty.
            for (int i = 0, count = doc.ListStyles.Count; i < count; i++)
            {
                listStyle = doc.ListStyles[i];
                if (ListStyles.FindByName(listStyle.Name) == null)
                    ListStyles.Add((ListStyle)listStyle.Clone());
            }

            foreach (KeyValuePair<string, string> pair in doc.c_LTW)
            {
                if (!c_LTW.ContainsKey(pair.Key))
                {
                    c_LTW.Add(pair.Key, pair.Value);
                }
                else
                {
                    c_LTW[pair.Key] = pair.Value;
                }
            }
            c_MZA lstOverride;
            // List overrides are matched by name through FindOverrideStyle. Only missing ones are
            // cloned in with c_JEC.
            for (int i = 0, count = doc.ListOverrides.Count; i < count; i++)
            {
                lstOverride = doc.ListOverrides[i];
                if (ListOverrides.FindOverrideStyle(lstOverride.Name) == null)
                    ListOverrides.c_JEC((c_MZA)lstOverride.Clone());
            }
            // CopyBytes leaves the field unchanged when doc has no data. Otherwise it replaces the
            // field with a fresh copy of doc's bytes.
            CopyBytes(doc.Macros, ref macros);
            CopyBytes(doc.c_L5W, ref macroCommands);
            // Merging happens only when both documents have an object pool. When only doc has one,
            // a copy is taken, and when doc has none nothing changes.
            if (doc.ObjectPool != null && ObjectPool != null)
                MergeObjectPool(doc);
            else
                CopyBytes(doc.ObjectPool, ref objectPool);
            // Default character and paragraph formats are created on demand and then take doc's
            // values through c_MMW.
            if (doc.c_Z4W != null)
            {
                if (defaultCharacterFormat == null)
                    defaultCharacterFormat = new CharacterFormat(c_U7Q);
                defaultCharacterFormat.c_MMW(doc.c_Z4W);
            }
            if (doc.c_Y4W != null)
            {
                if (defaultParagraphFormat == null)
                    defaultParagraphFormat = new ParagraphFormat(c_U7Q);
                defaultParagraphFormat.c_MMW(doc.c_Y4W);
            }
            // Replaced by a c_HBC copy only when doc has settings. Otherwise this document's own
            // settings stay.
            if (doc.c_CTX != null)
                additionalSettings = doc.c_CTX.c_HBC();
            doc.c_X41 = false;
        }
        /// <summary>
        /// Merges the object-pool entries of sourceDoc into this document's pool. Entry names have
        /// underscores removed before they are compared and parsed; for example "_12" becomes "12"
        /// and then 12. Each name is also recorded in c_X71. A new stream over ObjectPool is made for
        /// every entry, so each CopyPoolObject call sees the pool as the previous call left it. Any
        /// exception, including a name that int.Parse rejects, ends the merge silently, and entries
        /// merged before it remain.
        /// </summary>
        internal void MergeObjectPool(WordDocument sourceDoc)
        {
            MemoryStream objectPoolStream = new MemoryStream(sourceDoc.ObjectPool);
            try
            {
                objectPoolStream.Position = 0;
                int obj;
                CompoundStorageNode objs;
                string ifor;
                // The pool bytes are opened as a compound storage. Only when the first root entry,
                // with underscores removed, reads "ObjectPool" are its child entries walked.
                CompoundStorageNode core = new CompoundStorageNode(objectPoolStream);
                ifor = core.c_LVV[0].Replace("_", string.Empty);
                if (ifor == "ObjectPool")
                {
                    objs = core.OpenStorage(ifor);
                    for (int i = 0; i < objs.c_LVV.Length; i++)
                    {
                        ifor = objs.c_LVV[i].Replace("_", string.Empty);
                        c_U7Q.c_X71.Add(ifor);
                        // Names are parsed as integers. An entry named "-1" is recorded in c_X71
                        // but not copied.
                        obj = int.Parse(ifor);
                        if (obj != -1)
                        {
                            byte[] bytes = c_U7Q.ObjectPool;
                            WordBinaryFile.CopyPoolObject(new MemoryStream(sourceDoc.ObjectPool), obj, new MemoryStream(c_U7Q.ObjectPool), out bytes);
                            c_U7Q.ObjectPool = bytes;
                        }
                    }
                }
                core.Close();
                core.Dispose();
            }
            catch
            {

            }
            objectPoolStream.Close();
            objectPoolStream.Dispose();
        }

        /// <summary>
        /// EnsureNormalStyle runs first, so the Normal paragraph style exists for the base link
        /// below. If a style with the built-in name already exists, it is returned unchanged and no
        /// new style is created.
        /// </summary>
        public IStyle AddStyle(StyleIdentifier builtinStyle)
        {
            EnsureNormalStyle();
            string name = Style.GetBuiltInStyleName(builtinStyle);
            IStyle style = this.Document.Styles.FindByName(name);
            if (style == null)
            {
                style = Style.CreateBuiltinStyle(builtinStyle, this.Document);
                this.Document.Styles.Add(style);
                // Every newly created built-in style except MacroText and CommentSubject gets
                // Normal as its base style.
                switch (builtinStyle)
                {
                    case StyleIdentifier.MacroText:
                    case StyleIdentifier.CommentSubject:
                        break;
                    default:
                        IStyle currentBaseStyle = this.Document.Styles.FindByName(name);
                        (currentBaseStyle as Style).ApplyBaseStyle(WordDocument.NormalStyleName);
                        break;
                }
            }
            return style;
        }
        /// <summary>
        /// AcceptChanges and RejectChanges pass true or false to each section's
        /// ApplyTrackedChanges, in section order.
        /// </summary>
        public void AcceptChanges()
        {
            foreach (Section section in this.Sections)
            {
                section.ApplyTrackedChanges(true);
            }
        }

        public void RejectChanges()
        {
            foreach (Section section in this.Sections)
            {
                section.ApplyTrackedChanges(false);
            }
        }

        public void Protect(ProtectionType type)
        {
            Protect(type, null);
        }

        /// <summary>
        /// Protection is delegated to documentOptions.SetProtection. The one-argument overload
        /// passes a null password.
        /// </summary>
        public void Protect(ProtectionType type, string password)
        {
            documentOptions.SetProtection(type, password);
        }

        /// <summary>
        /// The password goes into c_HNL, the same field that an open with a password fills through
        /// c_PVB. The c_YTD property exposes the encrypted flag.
        /// </summary>
        public void Encrypt(string password)
        {
            c_HNL = password;
            encrypted = true;
        }

        public void RemoveEncryption()
        {
            c_HNL = null;
            encrypted = false;
        }

        /// <summary>
        /// OtherStyle throws NotSupportedException. Types other than paragraph and character styles
        /// return null and add nothing. A null or empty name leaves the new style's default name.
        /// </summary>
        internal IStyle c_PHX(StyleType styleType, string styleName)
        {
            if (styleType == StyleType.OtherStyle)
                throw new NotSupportedException();

            IStyle style = null;
            switch (styleType)
            {
                case StyleType.ParagraphStyle:
                    style = new ParagraphStyle(Document);
                    break;
                case StyleType.CharacterStyle:
                    style = new c_X0A(Document);
                    break;
            }
            if (style != null)
            {
                if (styleName != null && styleName.Length > 0)
                    style.Name = styleName;
                c_YGZ.Add(style);
            }
            return style;
        }
        /// <summary>
        /// Only paragraphs with no style name are changed. A missing Normal style is created here
        /// as a plain paragraph style through c_PHX, not through CreateBuiltinStyle as in
        /// EnsureNormalStyle.
        /// </summary>
        internal void c_SRW(Paragraph paragraph)
        {
            if (paragraph.StyleName == null)
            {
                if (Styles.FindByName(NormalStyleName) == null)
                    c_PHX(StyleType.ParagraphStyle, NormalStyleName);
                paragraph.ApplyStyle(NormalStyleName);
            }
        }

        /// <summary>
        /// The lookup matches both the name "Normal" and the paragraph style type. A character
        /// style named Normal does not count.
        /// </summary>
        void EnsureNormalStyle()
        {
            ParagraphStyle normalStyle = Document.Styles.FindByName(WordDocument.NormalStyleName, StyleType.ParagraphStyle) as ParagraphStyle;
            if (normalStyle == null)
            {
                normalStyle = (ParagraphStyle)Style.CreateBuiltinStyle(StyleIdentifier.Normal, Document);
                Document.Styles.Add(normalStyle);
            }
        }

        void OpenDocx(string fileName)
        {
            c_SXA reader = new c_SXA();
            reader.c_TYB(fileName, this);
        }
        private void OpenDocx(Stream stream)
        {
            c_SXA reader = new c_SXA();
            reader.c_TYB(stream, this);
        }
        /// <summary>
        /// Word2010 files are read with DocxDocumentReader, while Docx and Word2007 use c_SXA. Only
        /// this path-based variant raises isLoading during the read.
        /// </summary>
        void OpenWord2010(string fileName)
        {
            DocxDocumentReader reader = new DocxDocumentReader();
            isLoading = true;
            reader.c_TYB(fileName, this);
            isLoading = false;
        }
        void OpenWord2010(Stream stream)
        {
            DocxDocumentReader reader = new DocxDocumentReader();
            reader.c_TYB(stream, this);
        }
        /// <summary>
        /// The file is opened for reading into a FileStream that is disposed after parsing.
        /// </summary>
        internal void c_X81(string fileName)
        {
            using (Stream stream = new FileStream(fileName, FileMode.Open))
            {
                c_X81(stream);
            }
        }

        internal void c_X81(Stream stream)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;
            // The writer (XmlTextWriter, c_B91) writes a line break's character as &#xB;, which is read back.
            settings.CheckCharacters = false;
            System.Xml.XmlReader reader = XmlReader.Create(stream, settings);
            // The document's XML names no namespace: a file of another XML format (a Word 2003 XML file is one) is not
            // read as one, which gave a document of nameless styles and no section.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.NamespaceURI.Length != 0)
                throw new System.NotSupportedException("The file is not in the document XML format.");
            // The reader is handed over positioned on the root element by the MoveToContent call
            // above.
            DeserializeXml(reader);
        }
        /// <summary>
        /// Warnings are ignored. An error stops reading with WordSerializationException, whose message starts with a tab
        /// and "Validation error: ".
        /// </summary>
        private static void OnValidation(object sender, System.Xml.Schema.ValidationEventArgs args)
        {

            if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning) { return; }

            string message = "\tValidation error: " + args.Message;
            throw new WordSerializationException(message);
        }
        /// <summary>
        /// The XML is written as UTF-16 with indentation, and the writer and file are closed at the
        /// end.
        /// </summary>
        internal void c_B91(string fileName)
        {
            XmlTextWriter writer = new XmlTextWriter(fileName, Encoding.Unicode);
            writer.Formatting = Formatting.Indented;
            SerializeXml(writer);
            writer.Close();
        }

        /// <summary>
        /// The stream overload only flushes in finally, so the caller's stream stays open and
        /// positioned after the written XML.
        /// </summary>
        internal void c_B91(Stream stream)
        {
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
            try
            {
                writer.Formatting = Formatting.Indented;
                SerializeXml(writer);
            }
            finally
            {
                writer.Flush();
            }
        }

        /// <summary>
        /// The file is overwritten, with false for append, and written in the given encoding. The
        /// Save overload for Txt passes UTF-8.
        /// </summary>
        public void SaveTxt(string fileName, Encoding encoding)
        {
            System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, false, encoding);
            TextConverter convert = new TextConverter();
            convert.Write(writer, this);
            writer.Close();
        }

        /// <summary>
        /// A StreamWriter built from the stream alone writes UTF-8 without a byte order mark. The
        /// writer is flushed, not closed, so the caller's stream remains open.
        /// </summary>
        internal void c_D91(Stream stream)
        {
            System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
            try
            {
                TextConverter convert = new TextConverter();
                convert.Write(writer, this);
            }
            finally
            {
                writer.Flush();
            }
        }
        /// <summary>
        /// Docx and Word2007 are written by DocxPackageWriter. Word2010 is written by
        /// DocxDocumentWriter and EPub by EpubWriter, each created fresh per call.
        /// </summary>
        void SaveDocx(string fileName)
        {
            DocxPackageWriter writer = new DocxPackageWriter();
            writer.c_FOB(fileName, this);
        }

        void SaveDocx(Stream stream)
        {
            DocxPackageWriter writer = new DocxPackageWriter();
            writer.c_FOB(stream, this);
        }
        void SaveEPub(string fileName)
        {
            EpubWriter writer = new EpubWriter();
            writer.Save(fileName, this);
        }
        void SaveEPub(Stream stream)
        {
            EpubWriter writer = new EpubWriter();
            writer.Save(stream, this);
        }
        void SaveWord2010(string fileName)
        {
            DocxDocumentWriter writer = new DocxDocumentWriter();
            writer.Save(fileName, this);
        }
        void SaveWord2010(Stream stream)
        {
            DocxDocumentWriter writer = new DocxDocumentWriter();
            writer.Save(stream, this);
        }
        /// <summary>
        /// A StreamReader built from the stream alone reads UTF-8 unless a byte order mark says
        /// otherwise. Closing it in finally also closes the caller's stream.
        /// </summary>
        internal void c_L91(Stream stream)
        {
            System.IO.StreamReader txtReader = new System.IO.StreamReader(stream);
            try
            {
                TextConverter convert = new TextConverter();
                convert.Read(txtReader, this);
            }
            finally
            {
                txtReader.Close();
            }
        }
        #region Open/Save
        /// <summary>
        /// Decodes as Windows-1252 unless the stream starts with a byte order mark, which
        /// StreamReader honours. Closing the reader also closes the caller's stream. It ensures a
        /// section and a paragraph exist, then inserts the markup at position 0 of the last
        /// section's body. isLoading is raised only during the insertion, and the validation option
        /// given here stays on the document afterwards.
        /// </summary>
        internal void c_N91(Stream stream, XHTMLValidationType validationType)
        {
            System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(1252));
            string htmlContent = reader.ReadToEnd();
            reader.Close();
            if (Sections.Count == 0)
                EnsureMinimum();

            this.XHTMLValidateOption = validationType;
            this.isLoading = true;
            this.LastSection.Body.InsertXHTML(htmlContent, 0);
            this.isLoading = false;
        }
        #endregion Open/Save
        #region Word97-2007

        /// <summary>
        /// The extension test ignores case. Anything other than .doc or .dot goes through
        /// OpenWithDetection, which comes back here only with one of them, so the detour cannot
        /// loop. A path with no extension is read directly as binary.
        /// </summary>
        public void Open(string fileName)
        {

            string fileExtension = System.IO.Path.GetExtension(fileName).ToLower();
            if (fileExtension != ".doc" && fileExtension != ".dot" && !string.IsNullOrEmpty(fileExtension))
            {
                OpenWithDetection(fileName, "");
                return;
            }
            // The binary reader is disposed as soon as c_TYB has filled the document.
            c_VWA reader = new c_VWA();
            using (Word97Reader doc97 = new Word97Reader(fileName))
            {
                reader.c_TYB(doc97, this);
            }
            reader = null;
        }


        public void Open(string fileName, WordDocumentFormat formatType)
        {
            Open(fileName, formatType, (string)null);
        }
        /// <summary>
        /// BaseUrl is stored before the open. For an Html file, the next overload replaces it with
        /// the file's directory.
        /// </summary>
        public void Open(string fileName, WordDocumentFormat formatType, XHTMLValidationType validationType, string baseUrl)
        {  
            this.BaseUrl = baseUrl; 
            Open(fileName, formatType, validationType);
        }
        public void Open(string fileName, WordDocumentFormat formatType, XHTMLValidationType validationType)
        {
            // Only the low byte of the format is kept. A combined value such as Pdf | 0x100
            // behaves as its base format.
            formatType &= (WordDocumentFormat)0xFF;
            if (formatType == WordDocumentFormat.Automatic)
                formatType = GetFormatType(fileName);

            // EnsureExtension can change the name only when the file does not exist and the format
            // is not Html.
            fileName = EnsureExtension(fileName, formatType);
            ActualFormatType = formatType;
            if (WordDocumentFormat.Html == formatType)
            {
                using (Stream stream = new FileStream(fileName, FileMode.Open))
                {
                    string dir = Path.GetDirectoryName(fileName);
                    // Trailing backslashes are removed from the directory before it becomes
                    // BaseUrl for relative references in the markup.
                    this.BaseUrl = dir.TrimEnd("\\".ToCharArray());
                    c_N91(stream, validationType);
                }
            }
            else
            {
                Open(fileName, formatType);
            }
        }

        /// <summary>
        /// The path length is checked first, so an overlong name fails before any file access. A
        /// null password from the two-argument overload clears c_HNL.
        /// </summary>
        public void Open(string fileName, WordDocumentFormat formatType, string password)
        {
            formatType &= (WordDocumentFormat)0xFF;
            CheckPathLength(fileName);
            // Stored even when null, so the password from an earlier open does not carry over.
            c_PVB = password;
            if (formatType == WordDocumentFormat.Automatic)
                formatType = GetFormatType(fileName);

            fileName = EnsureExtension(fileName, formatType);
            ActualFormatType = formatType;
            switch (formatType)
            {
                case WordDocumentFormat.Xml:
                    c_X81(fileName);
                    break;
                case WordDocumentFormat.Doc:
                case WordDocumentFormat.Dot:
                    Open(fileName);
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                    OpenDocx(fileName);
                    break;
                case WordDocumentFormat.Word2010:
                    OpenWord2010(fileName);
                    break;
                case WordDocumentFormat.Txt:
                    using (Stream stream = new FileStream(fileName, FileMode.Open))
                    {
                        c_L91(stream);
                    }
                    break;
                // Html opened by path uses Strict validation through the stream overload, and
                // BaseUrl is the directory without trimming.
                case WordDocumentFormat.Html:
                    using (Stream stream = new FileStream(fileName, FileMode.Open))
                    {
                        this.BaseUrl = System.IO.Path.GetDirectoryName(fileName);
                        Open(stream, formatType, XHTMLValidationType.Strict);
                    }
                    break;
                case WordDocumentFormat.Rtf:
                    using (Stream stream = new FileStream(fileName, FileMode.Open))
                    {
                        c_Q91(stream);
                    }
                    break;
                // Pdf, EPub and any other value reaching here throw, so those formats can be saved
                // but not opened.
                default:
                    throw new System.NotSupportedException("DocIO do not support this file format");
            }
        }
        internal void c_Q91(Stream stream)
        {
            c_MYA reader = new c_MYA(this, stream);
            reader.c_YB1();
        }
        /// <summary>
        /// The file is created or truncated and written as binary Doc. The file writer is finished
        /// with c_ZNB inside the using blocks, and the DocWriter gets its own c_ZNB afterwards.
        /// </summary>
        public void Save(string fileName)
        {
            DocWriter writer = new DocWriter();
            using (FileStream file = new System.IO.FileStream(fileName, FileMode.Create))
            {
                using (DocFileWriter stream = new DocFileWriter(file))
                {
                    writer.c_FOB(stream, this);
                    stream.c_ZNB();
                }
            }
            writer.c_ZNB();
            writer = null;
        }

        /// <summary>
        /// There is no default case, so a value with no matching case, such as Automatic, writes
        /// nothing and raises no error.
        /// </summary>
        public void Save(string fileName, WordDocumentFormat formatType)
        {
            formatType &= (WordDocumentFormat)0xFF;
            switch (formatType)
            {
                case WordDocumentFormat.Xml:
                    c_B91(fileName);
                    break;
                case WordDocumentFormat.Dot:
                    SaveDot(fileName);
                    break;
                case WordDocumentFormat.Doc:
                    Save(fileName);
                    break;
                case WordDocumentFormat.Txt:
                    SaveTxt(fileName, Encoding.UTF8);
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                    SaveDocx(fileName);
                    break;
                case WordDocumentFormat.Word2010:
                    SaveWord2010(fileName);
                    break;
                case WordDocumentFormat.Html:
                    XhtmlDocumentWriter htmlWrite = new XhtmlDocumentWriter();
                    htmlWrite.Write(this, fileName);
                    break;
                case WordDocumentFormat.Rtf:
                    SaveRtf(fileName);
                    break;
                case WordDocumentFormat.EPub:
                    SaveEPub(fileName);
                    break;
                case WordDocumentFormat.Pdf: // PdfA too (Pdf | 0x100, masked above): written as plain PDF
                    using (FileStream file = new FileStream(fileName, FileMode.Create)) PdfDocumentConverter.Save(this, file);
                    break;
            }
        }

        /// <summary>
        /// The file is opened read-only, with FileShare.ReadWrite so other processes may keep it
        /// open for writing. c_N0W is set before reading and is not reset afterwards.
        /// </summary>
        public void OpenReadOnly(string fileName, WordDocumentFormat formatType)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                this.c_N0W = true;
                Open(stream, formatType);
            }
        }

        /// <summary>
        /// The low byte of the format is kept, as in Open. Doc and Dot share one DocFileWriter
        /// path, and Dot only sets c_U91 on it.
        /// </summary>
        public void Save(Stream stream, WordDocumentFormat formatType)
        {
            formatType &= (WordDocumentFormat)0xFF;
            DocWriter writer = new DocWriter();
            switch (formatType)
            {
                case WordDocumentFormat.Doc:
                case WordDocumentFormat.Dot:
                    using (DocFileWriter strm = new DocFileWriter(stream))
                    {
                        if (formatType == WordDocumentFormat.Dot)
                            strm.c_U91 = true;
                        writer.c_FOB(strm, this);
                    }
                    break;
                case WordDocumentFormat.EPub:
                    SaveEPub(stream);
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                    SaveDocx(stream);
                    break;
                case WordDocumentFormat.Word2010:
                    SaveWord2010(stream);
                    break;
                case WordDocumentFormat.Txt:
                    c_D91(stream);
                    break;
                case WordDocumentFormat.Rtf:
                    SaveRtf(stream);
                    break;
                case WordDocumentFormat.Xml:
                    c_B91(stream);
                    break;
                case WordDocumentFormat.Html:

                    XhtmlDocumentWriter htmlWrite = new XhtmlDocumentWriter();
                    htmlWrite.Write(this, stream);
                    break;
                case WordDocumentFormat.Pdf: // PdfA too (Pdf | 0x100, masked above): written as plain PDF
                    PdfDocumentConverter.Save(this, stream);
                    break;
            }
            writer = null;
        }

        void SaveDot(string fileName)
        {
            DocWriter writer = new DocWriter();
            using (FileStream file = new System.IO.FileStream(fileName, FileMode.Create))
            {
                using (DocFileWriter stream = new DocFileWriter(file))
                {

                    stream.c_U91 = true;
                    writer.c_FOB(stream, this);
                }
            }
            writer = null;
        }
        void SaveRtf(string fileName)
        {
            RtfDocumentWriter writer = new RtfDocumentWriter();
            writer.c_FOB(fileName, this);
        }
        /// <summary>
        /// RTF goes to the stream through an ASCII StreamWriter that this method does not close.
        /// </summary>
        void SaveRtf(Stream stream)
        {
            System.IO.StreamWriter txtWriter = new System.IO.StreamWriter(stream, Encoding.ASCII);
            RtfDocumentWriter writer = new RtfDocumentWriter();
            writer.c_FOB(txtWriter, this);
        }
        #endregion
        #region Open/Save
        public void Open(Stream stream, WordDocumentFormat formatType, XHTMLValidationType validationType, string baseUrl)
        {
            this.BaseUrl = baseUrl;
            Open(stream, formatType, validationType);
        }
        /// <summary>
        /// Unlike OpenAutomatic, Automatic here never sniffs content. A FileStream uses its name's
        /// extension and any other stream is read as Doc.
        /// </summary>
        public void Open(Stream stream, WordDocumentFormat formatType, XHTMLValidationType validationType)
        {
            formatType &= (WordDocumentFormat)0xFF;
            if (formatType == WordDocumentFormat.Automatic)
            {
                if (stream is FileStream)
                {
                    string fileName = (stream as FileStream).Name;
                    formatType = GetFormatType(fileName);
                }
                else
                {
                    formatType = WordDocumentFormat.Doc;
                }
            }
            ActualFormatType = formatType;
            if (WordDocumentFormat.Html == formatType)
            {
                c_N91(stream, validationType);
            }
            else
            {
                Open(stream, formatType);
            }
        }
        /// <summary>
        /// This overload does not mask the format, but the password overload it calls does.
        /// Automatic is sent to OpenAutomatic with an empty password.
        /// </summary>
        public void Open(Stream stream, WordDocumentFormat formatType)
        {
            if (formatType == WordDocumentFormat.Automatic)
            {
                OpenAutomatic(stream, "");
            }
            else
            {
                Open(stream, formatType, (string)null);
            }
        }
        public void Open(Stream stream, WordDocumentFormat formatType, string password)
        {
            formatType &= (WordDocumentFormat)0xFF;
            c_PVB = password;
            if (formatType == WordDocumentFormat.Automatic)
            {
                OpenAutomatic(stream, password);
                return;
            }
            // The binary reader is created for every format but used only by the Doc and Dot case.
            c_VWA reader = new c_VWA();
            ActualFormatType = formatType;
            switch (formatType)
            {
                case WordDocumentFormat.Doc:
                case WordDocumentFormat.Dot:
                    using (Word97Reader doc97 = new Word97Reader(stream))
                    {
                        reader.c_TYB(doc97, this);
                    }
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                    OpenDocx(stream);
                    break;
                case WordDocumentFormat.Word2010:
                    OpenWord2010(stream);
                    break;
                case WordDocumentFormat.Xml:
                    c_X81(stream);
                    break;
                case WordDocumentFormat.Txt:
                    c_L91(stream);
                    break;
                // Html re-enters the validation overload with Transitional, and that overload
                // sends the stream to c_N91.
                case WordDocumentFormat.Html:
                    Open(stream, formatType, XHTMLValidationType.Transitional);
                    break;
                case WordDocumentFormat.Rtf:
                    c_Q91(stream);
                    break;
                default:
                    throw new NotSupportedException("DocIO do not support this file format");
            }

            reader = null;
        }
        /// <summary>
        /// The stream must be seekable, since Position is set back to 0 before reading the first
        /// five bytes and again before each Open.
        /// </summary>
        private void OpenBySignature(Stream stream, string password)
        {
            stream.Position = 0;
            byte[] signature = new byte[5];
            // "PK" as the first two bytes marks a ZIP container and is opened as Docx with the
            // password.
            if (stream.Read(signature, 0, 5) == 5 && signature[0] == 'P' && signature[1] == 'K')
            {
                WordDocumentFormat type = WordDocumentFormat.Docx;

                stream.Position = 0;
                Open(stream, type, password);
            }
            else
            {

                stream.Position = 0;
                // The five bytes "{\rtf" open as RTF without a password. Anything else, including
                // a stream shorter than five bytes, is read as binary Doc.
                if (signature[0] == '{' && signature[1] == '\\' && signature[2] == 'r' && signature[3] == 't' && signature[4] == 'f')
                {
                    stream.Position = 0;
                    Open(stream, WordDocumentFormat.Rtf);
                }
                else
                {
                    stream.Position = 0;
                    Open(stream, WordDocumentFormat.Doc, password);
                }
            }
        }

        void OpenAutomatic(Stream stream, string password)
        {
            string fileName = null;
            FileStream tempStream = stream as FileStream;
            if (tempStream != null)
            {
                // A FileStream whose Name cannot be read falls back to byte-signature detection.
                try
                {
                    fileName = tempStream.Name;
                }
                catch (Exception)
                {
                    OpenBySignature(stream, password);

                    return;
                }

                // A name that exists on disk selects the format from its extension, and
                // GetFormatType throws on an unknown one. A name that does not exist raises
                // "Cannot recognize current file path".
                if (File.Exists(fileName))
                {
                    WordDocumentFormat type = GetFormatType(fileName);
                    Open(stream, type, password);
                    return;
                }
                throw new Exception("Cannot recognize current file path");

            }
            else if (stream is MemoryStream)
            {
                // Memory streams are detected from their first bytes.
                OpenBySignature(stream, password);

            }
            else
            {
                // Any other kind of stream is assumed to be binary Doc.
                Open(stream, WordDocumentFormat.Doc, password);
            }

        }
        #endregion
        /// <summary>
        /// Leaves the object as a fresh empty document. The closing flag, read through IsClosing, is
        /// true only while Clear runs. GC.WaitForPendingFinalizers waits for finalizers already
        /// queued and starts no collection. Clear sets the property sets to null, so
        /// InitializeMembers, which fills only null ones, creates new ones.
        /// </summary>
        public void Close()
        {
            this.closing = true;

            Clear();
            
        	GC.WaitForPendingFinalizers();
            
            // The document reference is restored as in the constructor before InitializeMembers
            // builds fresh collections.
            c_U7Q = this;
            InitializeMembers();
            this.closing = false;

        }
        /// <summary>
        /// Releases and nulls the document's parts. c_ZNB is called on drawing data and on the
        /// default formats, and the bookmark and text-box collections are emptied before being
        /// dropped.
        /// </summary>
        private void Clear()
        {
            // Both property sets are nulled here, so InitializeMembers, which only fills null
            // fields, recreates them.
            c_JJX = null;
            c_EJX = null;
            ClearSections();
            ClearStyles();
            if (drawingData != null)
            {
                drawingData.c_ZNB();
                drawingData = null;
            }
            if (bookmarks != null)
            {
                bookmarks.Clear();
                bookmarks = null;
            }
            if (textBoxes != null)
            {
                textBoxes.Clear();
                textBoxes = null;
            }
            mailMerge = null;
            properties = null;
            viewSetup = null;
            watermark = null;
            background = null;
            documentOptions = null;
            proofingData = null;
            c_HNL = null;
            objectPool = null;
            macros = null;
            escherData = null;
            escherContainers = null;
            macroCommands = null;
            shapeIndex = 1;
            standardAsciiFont = null;
            standardFarEastFont = null;
            standardNonFarEastFont = null;
            throwForUnsupported = false;
            currentSection = null;
            if (defaultCharacterFormat != null)
            {
                defaultCharacterFormat.c_ZNB();
                defaultCharacterFormat = null;
            }
            if (defaultParagraphFormat != null)
            {
                defaultParagraphFormat.c_ZNB();
                defaultParagraphFormat = null;
            }
            attributeMap = null;
            xhtmlValidation = XHTMLValidationType.Transitional;
            documentNode = null;
            additionalSettings = null;
            partNodes = null;
            footnoteNodes = null;
            endnoteNodes = null;
            // The import-styles flag goes back to its default of true.
            c_W71 = true;
            variables = null;
            currentSection = null;
            nextSearchItem = null;
            searchStartItem = null;
        }

        /// <summary>
        /// c_ZNB is called on every section before the list is emptied and the field set to null.
        /// InitializeMembers later assigns a new collection.
        /// </summary>
        private void ClearSections()
        {
            if (c_BFR != null && c_BFR.Count > 0)
            {
                int count = c_BFR.Count;
                Section section = null;
                for (int i = 0; i < count; i++)
                {
                    section = c_BFR[i];
                    section.c_ZNB();
                    section = null;
                }
            }
            c_BFR.Clear();
            c_BFR = null;
        }

        /// <summary>
        /// Styles, list styles and list overrides are each released item by item with c_ZNB. Then
        /// their underlying c_ULW lists are cleared and the fields are nulled.
        /// </summary>
        private void ClearStyles()
        {
            int count = c_YGZ.Count;
            Style style = null;
            for (int i = 0; i < count; i++)
            {
                style = c_YGZ[i] as Style;
                style.c_ZNB();
                style = null;
            }
            c_YGZ.c_ULW.Clear();
            c_YGZ = null;
            if (c_SRX != null)
            {
                count = c_SRX.Count;
                ListStyle lstStyle = null;
                for (int i = 0; i < count; i++)
                {
                    lstStyle = c_SRX[i];
                    lstStyle.c_ZNB();
                    lstStyle = null;
                }
                c_SRX.c_ULW.Clear();
                c_SRX = null;
            }
            if (listOverrides != null)
            {
                count = listOverrides.Count;
                c_MZA listOverride = null;
                for (int i = 0; i < count; i++)
                {
                    listOverride = listOverrides[i];
                    listOverride.c_ZNB();
                }
                listOverrides.c_ULW.Clear();
                listOverrides = null;
            }
        }
        #region Find/Replace
        /// <summary>
        /// Visits sections in order and, within each, every body in ChildNodes. It returns the
        /// first selection found, or null when nothing matches.
        /// </summary>
        public TextSelection Find(System.Text.RegularExpressions.Regex pattern)
        {
            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    TextSelection selection = body.c_UUD(pattern);
                    if (selection != null)
                        return selection;
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike Find, only each section's main Body is searched. The first section that yields a
        /// non-null result ends the loop.
        /// </summary>
        public TextSelection[] FindSingleLine(System.Text.RegularExpressions.Regex pattern)
        {
            TextSelection[] result = null;
            foreach (Section section in Sections)
            {
                result = TextFinder.Instance.c_CA2(section.Body, pattern);
                if (result != null)
                    break;
            }
            return result;
        }

        public TextSelection Find(string findWhat, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return Find(pattern);
        }
        public TextSelection[] FindSingleLine(string findWhat, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return FindSingleLine(pattern);
        }


        #endregion
        #region FindAll
        /// <summary>
        /// The first non-empty result list becomes the accumulator and later matches are appended
        /// to it. No match at all gives null, not an empty array.
        /// </summary>
        public TextSelection[] FindAll(System.Text.RegularExpressions.Regex pattern)
        {
            List<TextSelection> selections = null;
            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    List<TextSelection> result = body.FindMatches(pattern);
                    if (result != null && result.Count > 0)
                    {
                        if (selections == null)
                            selections = result;
                        else
                            selections.AddRange(result);
                    }
                }
            }
            return selections != null ? selections.ToArray() : null;
        }
        public TextSelection[] FindAll(string findWhat, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return FindAll(pattern);
        }
        #endregion
        #region Replace
        /// <summary>
        /// Counts are summed across bodies. With ReplaceFirst the loop stops after the first body
        /// that replaced anything, so the result can exceed 1 when that body replaced several
        /// matches.
        /// </summary>
        public int Replace(System.Text.RegularExpressions.Regex pattern, string replace)
        {
            int result = 0;
            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    result += body.c_MZG(pattern, replace);
                    if (ReplaceFirst && result > 0)
                        return result;
                }
            }
            return result;
        }

        public int Replace(string findWhat, string replace, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return Replace(pattern, replace);
        }
        public int Replace(string given, TextSelection textSelection, bool caseSensitive, bool wholeWord)
        {
            return Replace(given, textSelection, caseSensitive, wholeWord, false);
        }
        public int Replace(string given, TextSelection textSelection, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, textSelection, saveFormatting);
        }

        public int Replace(System.Text.RegularExpressions.Regex pattern, TextSelection textSelection)
        {
            return Replace(pattern, textSelection, false);
        }
        /// <summary>
        /// CopySelectedRanges runs once on the replacement before any body is visited.
        /// </summary>
        public int Replace(System.Text.RegularExpressions.Regex pattern, TextSelection textSelection, bool saveFormatting)
        {
            textSelection.CopySelectedRanges();
            int result = 0;
            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    result += body.c_MZG(pattern, textSelection, saveFormatting);
                    if (ReplaceFirst && result > 0)
                        return result;
                }
            }
            return result;
        }

        public int Replace(string given, TextBodyPart bodyPart, bool caseSensitive, bool wholeWord)
        {
            return Replace(given, bodyPart, caseSensitive, wholeWord, false);
        }
        public int Replace(string given, TextBodyPart bodyPart, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, bodyPart, saveFormatting);
        }
        // replace textSelection with body part of another document 
        public int Replace(System.Text.RegularExpressions.Regex pattern, TextBodyPart bodyPart)
        {
            return Replace(pattern, bodyPart, false);
        }
        /// <summary>
        /// Same traversal and ReplaceFirst rule as the string Replace, with the body part inserted
        /// by c_MZG for each match.
        /// </summary>
        public int Replace(System.Text.RegularExpressions.Regex pattern, TextBodyPart bodyPart, bool saveFormatting)
        {
            int result = 0;
            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    result += body.c_MZG(pattern, bodyPart, saveFormatting);
                    if (ReplaceFirst && result > 0)
                        return result;
                }
            }
            return result;
        }
        public int Replace(string given, WordDocument replaceDoc, bool caseSensitive, bool wholeWord)
        {
            return Replace(given, replaceDoc, caseSensitive, wholeWord, false);
        }
        public int Replace(string given, WordDocument replaceDoc, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, replaceDoc, saveFormatting);
        }
        /// <summary>
        /// The object-pool step runs after the loop, also when ReplaceFirst ends it early. When
        /// this document has a pool, replaceDoc's pool is merged into it; otherwise this document
        /// takes a copy of replaceDoc's pool, if it has one.
        /// </summary>
        public int Replace(System.Text.RegularExpressions.Regex pattern, WordDocument replaceDoc, bool saveFormatting)
        {
            int result = 0;

            foreach (Section section in Sections)
            {
                foreach (Body body in section.ChildNodes)
                {
                    result += body.c_MZG(pattern, replaceDoc, saveFormatting);
                    if (ReplaceFirst && result > 0)
                        break;
                }
                if (ReplaceFirst && result > 0)
                    break;
            }
            if (c_U7Q.ObjectPool != null && replaceDoc.ObjectPool != null)
            {
                MergeObjectPool(replaceDoc);
            }
            else
                CopyBytes(replaceDoc.ObjectPool, ref objectPool);

            return result;
        }
        #endregion
        #region Count
        /// <summary>
        /// The three counters are reset, then recomputed from every section's body, including text
        /// nested in table cells, and written to the built-in properties. Headers and footers are
        /// not visited.
        /// </summary>
        public void UpdateWordCount()
        {
            this.paragraphCount = 0;
            wordCount = charCount = 0;
            foreach (Section section in Sections)
            {
                CountItems(section.Body.c_FTD);
            }
            this.BuiltinDocumentProperties.ParagraphCount = this.paragraphCount;
            this.BuiltinDocumentProperties.WordCount = wordCount;
            this.BuiltinDocumentProperties.CharCount = charCount;
        }
        /// <summary>
        /// Any body item that is not a Paragraph is handled as a Table.
        /// </summary>
        void CountItems(BodyItemCollection items)
        {

            foreach (BodyItem child in items)
            {
                if (child is Paragraph)
                {
                    this.CountParagraph(child as Paragraph);
                }
                else
                {
                    this.CountTable(child as Table);
                }
            }
        }

        private void CountTable(Table table)
        {
            foreach (TableRow row in table.Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    this.CountItems(cell.c_FTD);
                }
            }
        }

        /// <summary>
        /// Only paragraphs with text count. Words are the non-empty pieces between single spaces,
        /// and characters are the text length without spaces. For example, "Hello  big world" adds
        /// 1 paragraph, 3 words, since the double space gives an empty piece, and 13 characters.
        /// </summary>
        private void CountParagraph(Paragraph paragraph)
        {
            string paraText = paragraph.Text;
            if (paragraph.Text != string.Empty)
            {
                this.paragraphCount++;
                string[] strArray = paraText.Split(" ".ToCharArray());
                foreach (string str2 in strArray)
                {
                    if (str2 != string.Empty)
                    {
                        wordCount++;
                    }
                }
                paraText = paraText.Replace(" ", string.Empty);
                charCount += paraText.Length;
            }
        }
        #endregion
        /// <summary>
        /// Does nothing when no table of contents was registered. Otherwise it rebuilds the
        /// existing one.
        /// </summary>
        public void UpdateTableOfContents()
        {
            if (HasTableOfContents)
            {
                TableOfContents.BuildTableOfContents();
            }
        }
        #region ReplaceSingleLine
        public int ReplaceSingleLine(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replace);
        }
        /// <summary>
        /// Starts at the first item of the first section's body, so the document needs at least one
        /// section with one body item. Headers and footers are then searched too, each from its own
        /// first item.
        /// </summary>
        public int ReplaceSingleLine(System.Text.RegularExpressions.Regex pattern, string replace)
        {
            BodyItem item = Sections[0].Body.c_FTD[0];
            int replaceCount = ReplaceSingleLineFrom(pattern, replace, item);
            // With ReplaceFirst, a replacement in the main body skips the header and footer pass.
            if (ReplaceFirst && replaceCount > 0)           
                return replaceCount;            
            replaceCount += ReplaceInHeadersFooters(pattern, replace);
            return replaceCount;
        }

        public int ReplaceSingleLine(string given, TextSelection replacement, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replacement);
        }
        /// <summary>
        /// The same start item is passed on every iteration, so FindNextSingleLine resumes after
        /// the previous match through nextSearchItem. Each found match counts as one replacement,
        /// even when it spans several selections.
        /// </summary>
        public int ReplaceSingleLine(System.Text.RegularExpressions.Regex pattern, TextSelection replacement)
        {
            int result = 0;
            BodyItem startItem = Sections[0].Body.c_FTD[0];

            TextSelection[] found = FindNextSingleLine(startItem, pattern);
            while (found != null)
            {
                RegexReplacer.c_XBG.ReplaceSelections(found, replacement);
                result++;                 
                if (ReplaceFirst)
                    break;
                found = FindNextSingleLine(startItem, pattern);
            }
            return result;
        }

        public int ReplaceSingleLine(string given, TextBodyPart replacement, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replacement);
        }
        public int ReplaceSingleLine(System.Text.RegularExpressions.Regex pattern, TextBodyPart replacement)
        {
            int result = 0;
            BodyItem startItem = Sections[0].Body.c_FTD[0];
            TextSelection[] found = FindNextSingleLine(startItem, pattern);
            while (found != null)
            {
                RegexReplacer.c_XBG.ReplaceSelections(found, replacement);
                result++;                
                if (ReplaceFirst)
                    break;
                found = FindNextSingleLine(startItem, pattern);
            }
            return result;
        }

        /// <summary>
        /// The search state is cleared before the pass and again after it. Each header or footer
        /// with content starts a fresh search from its first item, because a new start item resets
        /// nextSearchItem.
        /// </summary>
        int ReplaceInHeadersFooters(System.Text.RegularExpressions.Regex pattern, string replace)
        {
            ResetSingleLineSearch();
            int result = 0;
            foreach (Section section in Sections)
            {
                foreach (HeaderFooter headerFooter in section.HeadersFooters)
                {
                    if (headerFooter.c_FTD.Count > 0)
                        result += ReplaceSingleLineFrom(pattern, replace, headerFooter.c_FTD[0]);
                }
            }
            ResetSingleLineSearch();
            return result;
        }

        /// <summary>
        /// Clears both the FindNext resume state and the shared c_QA2 collection of
        /// TextFinder.Instance.
        /// </summary>
        void ResetSingleLineSearch()
        {
            ResetFindNext();
            TextFinder.Instance.c_QA2.Clear();
        }

        int ReplaceSingleLineFrom(System.Text.RegularExpressions.Regex pattern, string replace, BodyItem startItem)
        {
            int result = 0;

            TextSelection[] finds = FindNextSingleLine(startItem, pattern);
            while (finds != null)
            {
                RegexReplacer.c_XBG.ReplaceSelections(finds, replace);
                result++;                
                if (ReplaceFirst)
                    break;
                finds = FindNextSingleLine(startItem, pattern);
            }
            return result;
        }


        #endregion
        #region FindNext
        public TextSelection FindNext(BodyItem startTextBodyItem, string given, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return FindNext(startTextBodyItem, pattern);
        }
        /// <summary>
        /// Repeated calls with the same start item continue after the previous match. A different
        /// start item discards the resume point and searches from the new one.
        /// </summary>
        public TextSelection FindNext(BodyItem startBodyItem, System.Text.RegularExpressions.Regex pattern)
        {
            if (startBodyItem == null)
                throw new ArgumentException("Start body item can't be null", "startBodyItem");
            if (searchStartItem == null)
            {
                searchStartItem = startBodyItem;
            }
            else if (searchStartItem != startBodyItem)
            {
                nextSearchItem = null;
                searchStartItem = startBodyItem;
            }

            TextSelection selection = null;
            // When resuming, the rest of the current paragraph is tried first through
            // FindInCurrentParagraph.
            if (nextSearchItem != null && nextSearchItem.OwnerParagraph != null)
            {
                // try to find at current item's owner paragraph
                selection = FindInCurrentParagraph(pattern);
                if (selection != null)
                {
                    selection.GetAsOneRange();
                    SetNextSearchItem(selection);
                    return selection;
                }
                else
                {
                    // Can't find in the paragraph, continue from the next body item
                    startBodyItem = nextSearchItem.OwnerParagraph.NextItem;
                    // A match-free remainder at the end of the last paragraph ends the search with
                    // null and clears the resume point.
                    if (startBodyItem == null)
                    {
                        nextSearchItem = null;
                        return null;
                    }
                }
            }

            // search from specific body item
            BodyItem item = startBodyItem;
            // Each body item is searched in turn through NextItem until one returns a non-empty
            // selection. The match is merged into one range and becomes the next resume point.
            do
            {
                selection = item.Find(pattern);
                if (HasSelection(selection))
                {
                    selection.GetAsOneRange();
                    SetNextSearchItem(selection);
                    return selection;
                }
                else
                {
                    item = item.NextItem;
                }
            } while (item != null);

            return null;
        }
        /// <summary>
        /// Accepts the first match whose item span ends at or after the resume item: resume index
        /// &lt;= last item index. Example: with the resume item at index 4, matches over items 3
        /// to 5 or 6 to 7 are accepted and a match over items 1 to 2 is not.
        /// </summary>
        TextSelection FindInCurrentParagraph(System.Text.RegularExpressions.Regex pattern)
        {
            Paragraph owner = nextSearchItem.OwnerParagraph;
            List<TextSelection> results = owner.FindMatches(pattern);
            if (results.Count > 0)
            {
                int startIndex = nextSearchItem.c_WMW();
                foreach (TextSelection range in results)
                {
                    if (HasSelection(range))
                    {
                        int currItemEndIndex = range.EndRange.c_WMW();
                        if (startIndex <= currItemEndIndex)
                        {
                            return range;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The resume point becomes the item after the selection's last text range. When there is
        /// none, it becomes the first item of the next body item that has any. It stays null when
        /// nothing follows.
        /// </summary>
        void SetNextSearchItem(TextSelection selection)
        {
            nextSearchItem = null;
            TextRange[] ranges = selection.GetRanges();
            if (ranges != null)
            {
                TextRange range = ranges[ranges.Length - 1];
                if (range.NextSibling != null)
                {
                    nextSearchItem = range.NextSibling as ParagraphItem;
                    return;
                }
            }
            // c_VEZ is the body item where the selection lies. The walk forward from it stops at
            // the first item that has content.
            BodyItem bodyItem = selection.c_VEZ;
            while (bodyItem.NextItem != null)
            {
                bodyItem = bodyItem.NextItem;
                nextSearchItem = GetFirstItem(bodyItem);
                if (nextSearchItem != null)
                    break;
            }
        }
        /// <summary>
        /// A table yields the first item of the first cell that has one. An empty paragraph passes
        /// the question on to its next sibling, recursively.
        /// </summary>
        ParagraphItem GetFirstItem(BodyItem bodyItem)
        {
            ParagraphItem item;
            if (bodyItem == null)
            {
                return null;
            }
            switch (bodyItem is Table)
            {
                case true:
                    Table tbl = bodyItem as Table;
                    foreach (TableRow row in tbl.Rows)
                    {
                        foreach (TableCell cell in row.Cells)
                        {
                            item = GetFirstItem(cell);
                            if (item != null)
                                return item;
                        }
                    }
                    break;

                default:
                    if ((bodyItem as Paragraph).Items.Count > 0)
                        return (bodyItem as Paragraph).Items[0];

                    else if (bodyItem.NextSibling != null)
                        return GetFirstItem(bodyItem.NextSibling as BodyItem);
                    break;
            }
            return null;
        }
        /// <summary>
        /// Returns the first paragraph item found in the body's items in order, or null for a body
        /// with no items at all.
        /// </summary>
        ParagraphItem GetFirstItem(Body body)
        {
            ParagraphItem result = null;
            foreach (BodyItem item in body.c_FTD)
            {
                result = GetFirstItem(item);
                if (result != null)
                    return result;
            }

            return null;
        }
        /// <summary>
        /// A selection counts as found only when it is non-null and holds at least one range.
        /// </summary>
        static bool HasSelection(TextSelection selection)
        {
            if (selection != null && selection.Count > 0)
                return true;

            return false;
        }
        public TextSelection[] FindNextSingleLine(BodyItem startTextBodyItem, string given, bool caseSensitive, bool wholeWord)
        {
            System.Text.RegularExpressions.Regex pattern = SearchPatternTranslator.CreateSearchPattern(given, caseSensitive, wholeWord);
            return FindNextSingleLine(startTextBodyItem, pattern);
        }

        /// <summary>
        /// The first call for a start item seeds the resume point with that item's first paragraph
        /// item. A null result clears the resume point, which ends the replace loops that call this
        /// method.
        /// </summary>
        public TextSelection[] FindNextSingleLine(BodyItem startBodyItem, System.Text.RegularExpressions.Regex pattern)
        {
            if (startBodyItem == null)
                throw new ArgumentException("Start body item can't be null", "startBodyItem");
            if (searchStartItem == null)
            {
                searchStartItem = startBodyItem;
            }
            else if (searchStartItem != startBodyItem)
            {
                nextSearchItem = null;
                searchStartItem = startBodyItem;
            }

            TextSelection[] selection = null;

            if (nextSearchItem == null)
            {
                nextSearchItem = GetFirstItem(startBodyItem);
            }

            selection = FindSingleLineFromCurrent(pattern);
            if (selection != null)
            {
                TextSelection lastSelected = selection[selection.Length - 1];
                lastSelected.GetAsOneRange();
                SetNextSearchItem(lastSelected);
                return selection;
            }
            else
            {
                nextSearchItem = null;
                return null;
            }
        }
        /// <summary>
        /// Searches in this order: from the resume item to the end of its paragraph, then the
        /// remaining paragraphs of the same body, then onward from the body's last item through
        /// NextItem, recursing into the first later item that holds anything. TextFinder.Instance is
        /// shared, and its c_QA2 collection is cleared whenever the search enters a body item at
        /// index 0.
        /// </summary>
        TextSelection[] FindSingleLineFromCurrent(System.Text.RegularExpressions.Regex pattern)
        {
            if (nextSearchItem == null)
            {
                return null;
            }

            Paragraph paragraph = nextSearchItem.OwnerParagraph;
            int paragraphIndex = paragraph.c_WMW();
            if (paragraphIndex == 0)
            {
                TextFinder.Instance.c_QA2.Clear();
            }
            int curItemIndex = nextSearchItem.c_WMW();
            // c_DB2 searches the current paragraph from the resume item's index to its last item.
            // For example, resuming at item 2 of a five-item paragraph searches items 2 to 4.
            TextSelection[] result = TextFinder.Instance.c_DB2(paragraph, pattern, curItemIndex, paragraph.Items.Count - 1);
            if (result == null)
            {
                Body body = paragraph.OwnerBody;
                if (body != null)
                {
                    // Next come the paragraphs after this one, up to the end of the same body.
                    result = TextFinder.Instance.c_CA2(body, pattern, paragraphIndex + 1, body.c_FTD.Count - 1);
                }
                if (result == null)
                {
                    // The walk continues past the body's last item through NextItem, and stops at
                    // the first later item that has a paragraph item.
                    BodyItem lastItem = body.c_FTD[body.c_FTD.Count - 1];
                    BodyItem item = lastItem.NextItem;
                    for (; item != null; item = item.NextItem)
                    {
                        if (item.c_WMW() == 0)
                        {
                            TextFinder.Instance.c_QA2.Clear();
                        }
                        nextSearchItem = GetFirstItem(item);
                        if (nextSearchItem != null)
                            break;
                    }
                    // The search recurses with the new resume point. When no later item has
                    // content, the result stays null.
                    if (item != null)
                        result = FindSingleLineFromCurrent(pattern);
                }
            }
            return result;
        }

        /// <summary>
        /// Makes the next FindNext or FindNextSingleLine call start fresh from the start item it is
        /// given.
        /// </summary>
        public void ResetFindNext()
        {
            nextSearchItem = null;
            this.searchStartItem = null;
        }
        #endregion
        /// <summary>
        /// The item is created for this document but attached to nothing, and the caller adds it to
        /// a paragraph.
        /// </summary>
        public ParagraphItem CreateParagraphItem(ParagraphItemType itemType)
        {
            switch (itemType)
            {
                case ParagraphItemType.Break:
                    return new Break(this);
                case ParagraphItemType.TextRange:
                    return new TextRange(this);
                case ParagraphItemType.Picture:
                    return new Picture(this);
                case ParagraphItemType.BookmarkStart:
                    return new BookmarkStart(this);
                case ParagraphItemType.BookmarkEnd:
                    return new BookmarkEnd(this);
                case ParagraphItemType.Field:
                    return new WordField(this);
                case ParagraphItemType.TextBox:
                    return new TextBox(this);
                case ParagraphItemType.MergeField:
                    return new MergeField(this);
                case ParagraphItemType.EmbedField:
                    return new EmbeddedField(this);
                case ParagraphItemType.Symbol:
                    return new Symbol(this);
                case ParagraphItemType.FieldMark:
                    return new FieldMark(this);
                case ParagraphItemType.CheckBox:
                    return new CheckBoxFormField(this);
                case ParagraphItemType.TextFormField:
                    return new TextFormField(this);
                case ParagraphItemType.DropDownFormField:
                    return new DropDownFormField(this);
                case ParagraphItemType.Comment:
                    return new Comment(this);
                case ParagraphItemType.Footnote:
                    return new Footnote(this);
                case ParagraphItemType.ShapeObject:
                    return new ShapeObject(this);
                case ParagraphItemType.InlineShapeObject:
                    return new InlineShapeObject(this);
                case ParagraphItemType.TOC:
                    return new TableOfContent(this);
                case ParagraphItemType.OleObject:
                    return new OleObject(this);

            }
            // Any item type without a case, such as a newer enum value, raises ArgumentException.
            throw new ArgumentException("Ivalid type of paragraph item");
        }
        #region ICloneable Members
        /// <summary>
        /// All copying goes through the protected copy constructor while cloneLock is held.
        /// </summary>
        internal override object c_NV1()
        {
            lock (cloneLock)
            {
                return new WordDocument(this);
            }
        }
        #endregion
        #region Create Object
        internal CharacterFormat c_GB2()
        {
            return new CharacterFormat(this);
        }
        internal ListStyle c_HB2()
        {
            return new ListStyle(this);
        }
        internal ListLevel c_JB2(ListStyle listStyle)
        {
            return new ListLevel(listStyle);
        }

        internal ParagraphFormat c_KB2()
        {
            return new ParagraphFormat(this);
        }
        internal RowFormat c_MB2()
        {
            return new RowFormat();
        }
        internal CellFormat c_LB2()
        {
            return new CellFormat();
        }
        internal TextBoxFormat c_NB2()
        {
            return new TextBoxFormat();
        }

        internal TextBoxList c_OB2() { return new TextBoxList(this); }
        internal ListFormat c_PB2(Paragraph paragraph) { return new ListFormat(paragraph); }
        #endregion
        /// <summary>
        /// Does nothing when this document has no drawing data. Otherwise the target gets drawing
        /// data if it lacks any, and pictures, text boxes and shapes are re-registered there.
        /// </summary>
        internal void c_Q1W(WordDocument targetDoc, ParagraphItem item)
        {
            if (c_QWW != null)
            {
                if (targetDoc.drawingData == null)
                    targetDoc.drawingData = new c_D8A();
                if (item != null)
                {
                    if (item is Picture)
                        this.ImportPicture(targetDoc, item as Picture);
                    else if (item is TextBox)
                        this.ImportTextBox(targetDoc, item as TextBox);
                    else if (item is ShapeObject)
                        this.ImportShape(targetDoc, item as ShapeObject);
                    // The counter advances after every non-null item, including item types that
                    // none of the branches handled.
                    shapeIndex++;
                }
            }
        }

        /// <summary>
        /// A picture whose stored shape id fails CheckBlipType is left with its old id. c_AZW
        /// selects StoryType C instead of A for the copy.
        /// </summary>
        private void ImportPicture(WordDocument targetDoc, Picture picture)
        {
            int num = picture.c_SZW;
            if (!this.CheckBlipType(c_BAB.ZC, num))
            {
                return;
            }
            StoryType blip = picture.c_AZW ? StoryType.C : StoryType.A;
            this.shapeIndex = this.c_QWW.c_BC2(targetDoc, blip, num, this.shapeIndex);
            // c_BC2 returns the id assigned in the target. -1 leaves the item's id unchanged.
            if (this.shapeIndex != -1)
            {
                picture.c_SZW = this.shapeIndex;
            }
        }

        private void ImportTextBox(WordDocument targetDoc, TextBox textBox)
        {
            int num = textBox.TextBoxFormat.c_CC2;
            if (!this.CheckBlipType(c_BAB.UE, num))
            {
                return;
            }
            StoryType blip = textBox.TextBoxFormat.IsInHeaderFooter ? StoryType.C : StoryType.A;
            this.shapeIndex = this.c_QWW.c_BC2(targetDoc, blip, num, this.shapeIndex);
            if (this.shapeIndex != -1)
            {
                textBox.TextBoxFormat.c_CC2 = this.shapeIndex;
            }
        }

        /// <summary>
        /// Shapes skip the blip-type check. Only the header-or-footer flag and the returned id
        /// matter here.
        /// </summary>
        private void ImportShape(WordDocument targetDoc, ShapeObject shape)
        {
            int num = shape.ShapeAddress.ShapeId;
            StoryType blip = shape.IsInHeaderFooter ? StoryType.C : StoryType.A;
            this.shapeIndex = this.c_QWW.c_BC2(targetDoc, blip, num, this.shapeIndex);
            if (this.shapeIndex != -1)
            {
                shape.ShapeAddress.ShapeId = this.shapeIndex;
            }
        }
        /// <summary>
        /// Accepts a shape id known to the drawing data whose entry is either not a ShapeContainerRecord or
        /// carries the expected c_GXA type. An unknown id, or a type mismatch, sets shapeIndex to
        /// -1, so the caller's increment brings it to 0.
        /// </summary>
        bool CheckBlipType(c_BAB type, int shapeId)
        {
            if (c_QWW.ShapesById.ContainsKey(shapeId))
            {
                ShapeContainerRecord pic = c_QWW.ShapesById[shapeId] as ShapeContainerRecord;
                if (pic == null || pic.c_K0W.c_GXA == type)
                {
                    return true;
                }
            }
            this.shapeIndex = -1;
            return false;
        }
        internal string c_KHX()
        {
            return c_HNL;
        }

        #region Watermark background
        /// <summary>
        /// The header links are reset first. A watermark other than NoWatermark makes sure drawing
        /// data exists, and the type selects PictureWatermark, TextWatermark or a plain Watermark.
        /// </summary>
        internal void c_LUW(WatermarkType type)
        {
            this.ResetHeaderLinks();
            if (type != WatermarkType.NoWatermark && drawingData == null)
            {
                drawingData = new c_D8A();
            }
            if (type == WatermarkType.PictureWatermark)
            {
                this.watermark = new PictureWatermark(this);
            }
            else if (type == WatermarkType.TextWatermark)
            {
                this.watermark = new TextWatermark(this);
            }
            else
            {
                this.watermark = new Watermark(this, type);
            }
        }
        /// <summary>
        /// A new Background bound to this document is created only when drawing data exists.
        /// Otherwise the current background stays.
        /// </summary>
        internal void c_CHX()
        {
            if (drawingData != null)
            { this.background = new Background(this); }
        }
        System.Drawing.Image GetBackgroundImage()
        {
            if (this.background.Type == BackgroundType.Picture)
            { return this.background.c_XYA; }
            return null;
        }
        /// <summary>
        /// The image is converted to c_XYA implicitly. A null image stores a null Picture while the
        /// type still becomes Picture.
        /// </summary>
        void SetBackgroundImage(System.Drawing.Image image)
        {
            c_XYA picture = image;
            this.background.Picture = picture != null ? picture.c_KZ1 : null;
            this.background.Type = BackgroundType.Picture;
        }
        #endregion
        #region WriteToFile
        /// <summary>
        /// Serializes the document as XML into the given memory stream, with the same writer as
        /// c_B91.
        /// </summary>
        internal void c_XKZ(MemoryStream stream)
        {
            c_B91(stream);
        }
        #endregion
        /// <summary>
        /// Checks the list-style collection directly, so the default list styles are not added as a
        /// side effect.
        /// </summary>
        internal bool c_HHX()
        {
            if (c_SRX.Count > 0)
                return true;
            return false;
        }
        #region Member_Initializer
        /// <summary>
        /// Builds fresh collections, watermark and background each time it is called. The two
        /// property sets are created only when null, so a constructor keeps its initialized ones
        /// and Close replaces the ones Clear nulled.
        /// </summary>
        void InitializeMembers()
        {
            mailMerge = new MailMerge(this);
            viewSetup = new ViewSetup(this);
            documentOptions = new DocumentPropertiesRecord();
            this.c_BFR = new SectionCollection(this);
            c_YGZ = new StyleCollection(this);
            c_SRX = new ListStyleCollection(this);
            listOverrides = new c_KWA(this);
            textBoxes = new TextBoxCollection(this);
            watermark = new Watermark(this, WatermarkType.NoWatermark);
            background = new Background(BackgroundType.NoBackground);
            if (c_JJX == null)
                c_JJX = new BuiltinDocumentProperties();
            if (c_EJX == null)
                c_EJX = new CustomDocumentProperties();
        }

        /// <summary>
        /// Adds the numbered style first and the bulleted one second. Their names come from c_F71
        /// and c_E71.
        /// </summary>
        private void CreateDefaultListStyles()
        {
            ListStyle lstStyle1 = new ListStyle(this, ListType.Numbered);
            lstStyle1.Name = WordDocument.c_F71;
            lstStyle1.ListType = ListType.Numbered;

            c_SRX.Add(lstStyle1);
            ListStyle lstStyle2 = new ListStyle(this, ListType.Bulleted);
            lstStyle2.Name = WordDocument.c_E71;
            lstStyle2.ListType = ListType.Bulleted;
            c_SRX.Add(lstStyle2);
        }
        #endregion
        /// <summary>
        /// A null source leaves target untouched. Any other source replaces target with a new array
        /// holding a copy of the bytes.
        /// </summary>
        void CopyBytes(byte[] source, ref byte[] target)
        {
            if (source != null)
            {
                target = new byte[source.Length];
                source.CopyTo(target, 0);
            }
        }
        /// <summary>
        /// False when there are no sections; otherwise true as soon as one section reports changes
        /// through HasTrackedChanges.
        /// </summary>
        bool HasTrackedChanges()
        {
            if (c_BFR == null || c_BFR.Count == 0)
                return false;

            foreach (Section section in c_BFR)
            {
                if (section.HasTrackedChanges())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Demands unrestricted SecurityPermission and reports whether the demand passed. A
        /// SecurityException is turned into false, and any other exception propagates.
        /// </summary>
        internal bool c_ZFN()
        {
            SecurityPermission p = new SecurityPermission(PermissionState.Unrestricted);

            bool bHasRight = false;
            try
            {
                p.Demand();
                bHasRight = true;
            }
            catch (System.Security.SecurityException)
            {
                // do nothing
            }
            return bHasRight;

        }

        /// <summary>
        /// Runs only for a file that does not exist and a format other than Html. Example: a
        /// missing "out\report.doc" with Docx has extension ".doc", which differs from "Docx", so
        /// it becomes "out\report.Docx".
        /// </summary>
        private static string EnsureExtension(string fileName, WordDocumentFormat formatType)
        {
            System.IO.FileInfo info = new System.IO.FileInfo(fileName);
            if (!info.Exists && formatType != WordDocumentFormat.Html)
            {
                string extension = info.Extension;
                if (extension != (formatType).ToString())
                {
                    if (extension != string.Empty)
                    {
                        // The cut starts at the last occurrence of the extension text, which
                        // removes the extension from the end of the name.
                        int index = fileName.LastIndexOf(extension);
                        fileName = fileName.Remove(index);
                    }
                    fileName = fileName + "." + (formatType).ToString();
                }
            }
            return fileName;
        }
        /// <summary>
        /// Throws PathTooLongException when the full name has 260 or more characters or its
        /// directory part has 248 or more. For example, a 259-character name in a 100-character
        /// directory passes.
        /// </summary>
        private static void CheckPathLength(string fileName)
        {
            bool hasError = false;
            if (fileName.Length >= 260)
                hasError = true;
            else
            {
                string path = System.IO.Path.GetDirectoryName(fileName);
                if (path.Length >= 248)
                    hasError = true;
            }
            if (hasError)
                throw new System.IO.PathTooLongException("The file name is too long. The fully qualified file name must be less than 260 characters and the directory name must be less than 248 characters");
        }
        /// <summary>
        /// Clears c_MUW on the even, odd and first-page headers of every section. Footers are not
        /// touched.
        /// </summary>
        void ResetHeaderLinks()
        {
            foreach (Section section in Sections)
            {
                section.HeadersFooters.EvenHeader.c_MUW = false;
                section.HeadersFooters.OddHeader.c_MUW = false;
                section.HeadersFooters.FirstPageHeader.c_MUW = false;
            }
        }
        /// <summary>
        /// Changes nothing for any type other than AllowOnlyFormFields, and for that type marks
        /// every section as protected for forms.
        /// </summary>
        void ProtectFormFields(ProtectionType type)
        {
            if (type == ProtectionType.AllowOnlyFormFields)
            {
                foreach (Section section in Sections)
                {
                    section.ProtectedForForms = true;
                }
            }
        }
        /// <summary>
        /// Read by the import logic as the import-styles flag. AppendDocument sets it from its
        /// argument and Clear resets it to true.
        /// </summary>
        internal bool c_W71
        {
            get
            {
                return importStyles;
            }
            set
            {
                importStyles = value;
            }
        }
        internal CharacterFormat c_Z4W { get { return defaultCharacterFormat; } set { defaultCharacterFormat = value; } }
        internal ParagraphFormat c_Y4W { get { return defaultParagraphFormat; } set { defaultParagraphFormat = value; } }
        internal byte[] c_S5W { get { return dopData; } set { dopData = value; } }
        internal bool c_YTD { get { return encrypted; } set { encrypted = value; } }
        internal bool c_J5W
        {
            get
            {
                return secondaryFlag;
            }
            set
            {
                secondaryFlag = value;
            }
        }
        internal bool c_H5W { get { return optionFlag; } set { optionFlag = value; } }
        /// <summary>
        /// Collects object-pool entry names, with underscores removed, as MergeObjectPool copies
        /// them.
        /// </summary>
        internal List<string> c_X71 { get { return objectPoolNames ?? (objectPoolNames = new List<string>()); } }
        #region IXmlSerializable Members
        /// <summary>
        /// Both directions use a new serializer or deserializer for each call. The explicit
        /// IXmlSerializable members below forward to these methods.
        /// </summary>
        void SerializeXml(XmlWriter writer)
        {
            XmlDocumentSerializer xmlWriter = new XmlDocumentSerializer(writer);
            xmlWriter.c_HPC(this);
        }
        void DeserializeXml(System.Xml.XmlReader reader)
        {
            XmlDocumentDeserializer xmlReader = new XmlDocumentDeserializer(reader);
            xmlReader.c_FPC(this);
        }

        XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return GetXmlSchema();
        }

        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            DeserializeXml(reader);
        }

        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            SerializeXml(writer);
        }

        private XmlSchema GetXmlSchema()
        {
            return WordDocumentSchema.c_HC2();
        }
        #endregion
        #region OMPIURI
        /// <summary>
        /// Registers the document's child collections and settings under fixed store keys, for
        /// example "sections" and "watermark". These are the keys used when the node is written and
        /// read.
        /// </summary>
        internal override void c_LU1()
        {
            this.c_K1A.SetStoreValue("styles", Styles);
            this.c_K1A.SetStoreValue("liststyles", c_SRX);
            this.c_K1A.SetStoreValue("sections", Sections);
            this.c_K1A.SetStoreValue("view-setup", this.ViewSetup);
            this.c_K1A.SetStoreValue("builtin-properties", this.BuiltinDocumentProperties);
            this.c_K1A.SetStoreValue("custom-properties", this.CustomDocumentProperties);
            this.c_K1A.SetStoreValue("list-overrides",ListOverrides);
            this.c_K1A.SetStoreValue("background", this.Background);
            this.c_K1A.SetStoreValue("watermark", this.Watermark);
        }
        /// <summary>
        /// After the base output, each binary part is written as base64 only when present, under a
        /// fixed element name.
        /// </summary>
        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            if (Macros != null)
                writer.WriteBase64("macros", Macros);
            if (c_L5W != null)
                writer.WriteBase64("macros-commands", c_L5W);
            if (ObjectPool != null)
                writer.WriteBase64("object-pool", ObjectPool);
            // Drawing data is written as two base64 elements, escher-data and escher-containers.
            // The escher fields hold them only during this write and are nulled afterwards.
            if (drawingData != null)
            {
                MemoryStream data = new MemoryStream();
                drawingData.c_SC2(data);
                escherData = data.ToArray();

                writer.WriteBase64("escher-data", escherData);
                data.Close();

                MemoryStream container = new MemoryStream();
                drawingData.c_VC2(container);
                escherContainers = container.ToArray();

                writer.WriteBase64("escher-containers", escherContainers);
                container.Close();

                data = null;
                container = null;
                escherData = null;
                escherContainers = null;
            }
            // The options record is serialized into a memory stream and written as dop-internal.
            if (documentOptions != null)
            {
                MemoryStream opt = new MemoryStream();
                documentOptions.c_FOB(opt);
                byte[] dopType = opt.ToArray();

                writer.WriteBase64("dop-internal", dopType);
            }
            // Proofing data is written only when both the grammar and the spelling arrays exist.
            if (proofingData != null && c_P5W.c_W8Y != null && c_P5W.c_X8Y != null)
            {
                writer.WriteBase64("grammar-data", c_P5W.c_W8Y);
                writer.WriteBase64("spelling-data", c_P5W.c_X8Y);
            }
        }
        #endregion
        #region MOD
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (standardAsciiFont != null)
                writer.WriteAttribute("StandardAscii", standardAsciiFont);
            if (standardFarEastFont != null)
                writer.WriteAttribute("StandardFarEast", standardFarEastFont);
            if (standardNonFarEastFont != null)
                writer.WriteAttribute("StandardNonFarEast", standardNonFarEastFont);
            if (watermark != null && watermark.Type != WatermarkType.NoWatermark)
                writer.WriteAttribute("WatermarkType", (Enum)watermark.Type);
        }
        /// <summary>
        /// Called once per element. Each branch checks the element's local name, so at most one
        /// value is read per call before the base reader runs.
        /// </summary>
        internal override bool c_JU1(INodeXmlReader reader)
        {
            if (reader.LocalName == "macros")
                Macros = reader.ReadBase64();
            if (reader.LocalName == "macros-commands")
                c_L5W = reader.ReadBase64();
            if (reader.LocalName == "object-pool")
                ObjectPool = reader.ReadBase64();

            if (reader.LocalName == "escher-containers")
                escherContainers = reader.ReadBase64();
            if (reader.LocalName == "escher-data")
                escherData = reader.ReadBase64();

            // The escher-data and escher-containers elements can arrive in either order. Each is
            // buffered in its field until both are present, then drawingData is rebuilt from them
            // and the buffers are cleared.
            if (escherData != null && escherContainers != null)
            {
                MemoryStream data = new MemoryStream(escherData, 0, escherData.Length);
                MemoryStream container = new MemoryStream(escherContainers, 0, escherContainers.Length);

                drawingData = new c_D8A(container, data, 0, (int)container.Length);
                data.Close();
                container.Close();

                data = null;
                container = null;
                escherData = null;
                escherContainers = null;
            }
            // A new options record replaces the old one, and the cached DocumentProperties wrapper
            // is dropped so it is rebuilt over the new record.
            if (reader.LocalName == "dop-internal")
            {
                byte[] objBuffer = reader.ReadBase64();
                MemoryStream dopStream = new MemoryStream(objBuffer);
                documentOptions = new DocumentPropertiesRecord(dopStream, 0, (int)dopStream.Length, false);
                properties = null;
                dopStream.Close();
                dopStream = null;
                objBuffer = null;
            }

            // proofingData is created on the first call even when the file has no proofing
            // elements.
            if (proofingData == null)
                proofingData = new c_KBB();
            if (reader.LocalName == "grammar-data")
                proofingData.c_W8Y = reader.ReadBase64();
            if (reader.LocalName == "spelling-data")
                proofingData.c_X8Y = reader.ReadBase64();

            return base.c_JU1(reader);
        }
        /// <summary>
        /// Restores the standard font names written by c_EU1. A WatermarkType attribute recreates
        /// the watermark of that type through c_LUW.
        /// </summary>
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("StandardAscii"))
                standardAsciiFont = reader.c_YHE("StandardAscii");
            if (reader.HasAttribute("StandardFarEast"))
                standardFarEastFont = reader.c_YHE("StandardFarEast");
            if (reader.HasAttribute("StandardNonFarEast"))
                standardNonFarEastFont = reader.c_YHE("StandardNonFarEast");
            if (reader.HasAttribute("WatermarkType"))
            {
                WatermarkType type = (WatermarkType)reader.ReadEnum("WatermarkType", typeof(WatermarkType));
                c_LUW(type);
            }

        }
        #endregion

        /// <summary>
        /// The layout info uses BoxLayoutInfo with c_Q3A.B.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            c_T41 = new BoxLayoutInfo(c_Q3A.B);
        }
        /// <summary>
        /// For layout, the document's child widgets are its sections.
        /// </summary>
        protected override INodeCollection WidgetCollection
        {
            get { return Sections; }
        }
    }
}
