using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ComponentPro.Licensing.Word;
using Word.Support;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents an MS Word 97-2003/2007/2010 in DOC, DOCX, DOT and DOTX format.
    /// </summary>
	public partial class WordDocument : WidgetContainer, ICompositeNode
    {
        #region "Protected varaiables and constants"

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool isLoading = false;
#endif

        private WordDocumentFormat _actualFormatType = new WordDocumentFormat();

        /// <summary>
        /// Actual format type of document
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocumentFormat ActualFormatType
        {
            get { return _actualFormatType; }
            internal set { _actualFormatType = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal SectionCollection c_BFR;
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal StyleCollection c_YGZ;
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal ListStyleCollection c_SRX;
#endif

        private c_KWA _listOverrides;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal c_KWA ListOverrides
        {
            get { return _listOverrides; }
        }
#endif

        private BookmarkCollection _bookmarks;

        private TextBoxCollection _textBoxes = null;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_W41 = false;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_X41 = false;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_Z41 = false;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_Y41 = true;
#endif
        private int _shapeId = 1;
        
        private CommentsCollection _comments;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal c_KBB c_P5W
        {
            get { return _proofingData; }
            set { _proofingData = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal DocumentPropertiesRecord c_Q5W
        {
            get { return _documentOptions; }
            set { _documentOptions = value; _properties = null; }
        }
#endif

        private MailMerge _mailMerge;
        private ViewSetup _viewSetup;
        private Watermark _watermark;
        private Background _background;
        private DocumentPropertiesRecord _documentOptions;
        private c_KBB _proofingData;
        private c_D8A _drawingData;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal c_D8A c_QWW
        {
            get { return _drawingData; }
            set { _drawingData = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_HNL; //password
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal BuiltinDocumentProperties c_JJX = new BuiltinDocumentProperties();
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal CustomDocumentProperties c_EJX = new CustomDocumentProperties();
#endif
        private byte[] _objectPool;
        private byte[] _macros;
        private byte[] _escherData;
        private byte[] _escherContainers;
        private byte[] _macroCommands;
        private string _standardAsciiFont;
        private string _standardFarEastFont;
        private string _standardNonFarEastFont;
        private string _standardOtherFont;
        private bool _throwExceptionsForUnsupportedElements;
        private Section _currentSection;
        
        private SaveOptions _saveOptions = new SaveOptions();
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Section CurrentSection {
            get { return _currentSection; }
            set { _currentSection = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal byte[] ObjectPool
        {
            get { return _objectPool; }
            set { _objectPool = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal byte[] Macros
        {
            get { return _macros; }
            set { _macros = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal byte[] c_L5W
        {
            get { return _macroCommands; }
            set { _macroCommands = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_U5W
        {
            get { return _standardAsciiFont; }
            set { _standardAsciiFont = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_V5W
        {
            get { return _standardFarEastFont; }
            set { _standardFarEastFont = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_W5W
        {
            get { return _standardNonFarEastFont; }
            set { _standardNonFarEastFont = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_X5W
        {
            get { return _standardOtherFont; }
            set { _standardOtherFont = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string c_PVB
        {
            set { c_HNL = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal MemoryStream DocumentStream
        {
            get { return _memoryStream; }
            set { _memoryStream = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Stream c_ZBZ
        {
            get { return _sourceStream; }
            set { _sourceStream = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal DocxPackage c_CTX
        {
            get { return _contextData; }
            set { _contextData = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_W71
        {
            get { return _importStyles; }
            set { _importStyles = value; }
        }
#endif

        private Stream _sourceStream;
        private MemoryStream _memoryStream;
        private CharacterFormat _defaultCharacterFormat;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal CharacterFormat c_Z4W
        {
            get { return _defaultCharacterFormat; }
            set { _defaultCharacterFormat = value; }
        }
#endif

        private ParagraphFormat _defaultParagraphFormat;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal ParagraphFormat c_Y4W
        {
            get { return _defaultParagraphFormat; }
            set { _defaultParagraphFormat = value; }
        }
#endif

        private DocxPackage _contextData;
        private bool _importStyles = true;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal byte[] c_S5W
        {
            get { return _extraBytes; }
            set { _extraBytes = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_YTD
        {
            get { return _encrypted; }
            set { _encrypted = value; }
        }
#endif
        
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_J5W
        {
            get { return _optionFlag; }
            set { _optionFlag = value; }
        }
#endif

        #endregion

        #region "XML node variables"
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_H5W
        {
            get { return _xmlFlag; }
            set { _xmlFlag = value; }
        }
#endif

        private DocVariables _variables;

        #endregion

        #region "properties"
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<System.Drawing.Font> Fonts
        {
            get { return _fonts; }
            set { _fonts = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool HasTableOfContents
        {
            get { return _tableOfContent != null; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal TableOfContent TableOfContents
        {
            get { return HasTableOfContents ? _tableOfContent : null; }
            set { _tableOfContent = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string BaseUrl
        {
            get { return _cachedText; }
            set { _cachedText = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<Stream> c_M1X
        {
            get { return _headerStreams ?? (_headerStreams = new List<Stream>()); }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<Stream> c_L1X
        {
            get { return _annotationStreams ?? (_annotationStreams = new List<Stream>()); }
        }
#endif

        /// <summary>
        /// Gets the all contents stream of footnotes.
        /// </summary>
        /// <value>The footnote nodes.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public List<Stream> FootnoteNodes
        {
            get { return _footnoteStreams ?? (_footnoteStreams = new List<Stream>()); }
        }
#endif

        /// <summary>
        /// Gets the all contents stream of endnotes.
        /// </summary>
        /// <value>The endnote nodes.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public List<Stream> EndnoteNodes
        {
            get { return _endnoteStreams ?? (_endnoteStreams = new List<Stream>()); }
        }
#endif
        
        /// <summary>
        /// Gets the type of a node.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.WordDocument; }
        }
#endif

		/// <summary>
        /// Provides access to the built-in document properties for this document.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BuiltinDocumentProperties BuiltinDocumentProperties
        {
            get { return c_JJX; }
        }
#endif

        /// <summary>
        /// Provides access to the custom document properties for this document.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public CustomDocumentProperties CustomDocumentProperties
        {
            get { return c_EJX; }
        }
#endif
        
		/// <summary>
		/// Gets the sections collection.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public SectionCollection Sections
		{
			get { return c_BFR; }
		}
#endif
		
		/// <summary>
		/// Gets the styles collection.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public StyleCollection Styles
		{
			get { return c_YGZ; }
		}
#endif
		
		/// <summary>
		/// Gets the list style collection.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public ListStyleCollection ListStyles
		{
			get
			{
				if (c_SRX.Count == 0)
				    _EnsureDefaultsListStyles();
                return c_SRX;
			}
		}
#endif
		
		/// <summary>
		/// Gets the bookmarks.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public BookmarkCollection Bookmarks
		{
			get
			{
				if (_bookmarks == null)
				    _bookmarks = new BookmarkCollection( this );
				return _bookmarks;
			}
		}
#endif

        /// <summary>
        /// Gets the comments.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public CommentsCollection Comments
        {
            get
            {
                if (_comments==null)
                    _comments = new CommentsCollection(this);
                return _comments;
            }
        }
#endif

        /// <summary>
        /// Provides access to TextBoxes of this document.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextBoxCollection TextBoxes
        {
            get { return _textBoxes; }
            set { _textBoxes = value; }
        }
#endif
        
		/// <summary>
		/// Gets the last section of the document.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Section LastSection
		{
			get
			{
				int count = this.Sections.Count;
				if ( count > 0 )
					return this.Sections[ count - 1 ];
				else
					return null;
			}
		}
#endif
		
		/// <summary>
		/// Gets the last paragraph of the last section.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public Paragraph LastParagraph
		{
			get
			{
				Section mySection = LastSection;
				if ( mySection != null )
				{
					mySection.Body.Paragraphs.ResetCache();
					int count = mySection.Body.Paragraphs.Count;
					if ( count > 0 )
						return mySection.Body.Paragraphs[ count - 1 ];
				}
				return null;
			}
		}
#endif

        /// <summary>
        /// Gets or sets the number format of the endnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FootEndNoteNumberingFormat EndnoteNumberFormat
        {
            get { return (FootEndNoteNumberingFormat)_documentOptions.c_H71; }
            set { _documentOptions.c_H71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the number format of the footnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FootEndNoteNumberingFormat FootnoteNumberFormat
        {
            get { return (FootEndNoteNumberingFormat)_documentOptions.c_J71; }
            set { _documentOptions.c_J71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the rule for restarting the index of endnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public EndnoteNumberingRule RestartIndexForEndnote
        {
            get { return (EndnoteNumberingRule)_documentOptions.c_K71; }
            set { _documentOptions.c_K71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the position of the endnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public EndnotePosition EndnotePosition
        {
            get { return (EndnotePosition)_documentOptions.c_M71; }
            set { _documentOptions.c_M71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the rule for restarting the index of footnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FootnoteNumberingRule RestartIndexForFootnotes
        {
            get { return (FootnoteNumberingRule)_documentOptions.c_L71; }
            set { _documentOptions.c_L71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the position of the footnotes
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FootnotePosition FootnotePosition
        {
            get { return (FootnotePosition)_documentOptions.c_N71; }
            set { _documentOptions.c_N71 = (byte)value; }
        }
#endif

        /// <summary>
        /// Gets or sets the watermark of this document
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Watermark Watermark
        {
            get
            {
                return _watermark;
            }
            set
            {
                _ResetHeaderWatermarkFlags();
                _watermark = value;
                if (_watermark != null)
                {
                    _watermark.c_DNW(this);
                    if (_watermark is PictureWatermark)
                        (_watermark as PictureWatermark).c_O3X.c_DNW(this);
                }
            }
        }
#endif

        /// <summary>
        /// Gets the background of this document
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Background Background
        {
            get
            {
                return _background;
            }
        }
#endif

        /// <summary>
        /// Gets the mail marge propeties collection.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public MailMerge MailMerge
        {
            get
            {
                return _mailMerge;
            }
        }
#endif
		
		/// <summary>
		/// Gets or sets the protection mode.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public ProtectionType ProtectionType
		{
			get
			{
				return _documentOptions.c_GJX;
			}
			set
			{
				_documentOptions.c_GJX = value;
			}
		}
#endif
		
		/// <summary>
		/// Gets the view setup.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public ViewSetup ViewSetup
		{
			get
			{
				return _viewSetup;
			}
		}
#endif
		
		/// <summary>
		/// Gets or sets a value indicating whether exceptions occurs when encounters unsupported element.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [throw exceptions for unsupported elements]; otherwise, <c>false</c>.
		/// </value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public bool ThrowExceptionsForUnsupportedElements
		{
		    
			get
			{
				return _throwExceptionsForUnsupportedElements;
			}
			set
			{
				_throwExceptionsForUnsupportedElements = value;
			}
		}
#endif
		
		/// <summary>
		/// Gets or sets the initial footnote number.
		/// </summary>
		/// <value>The initial footnote number.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public int InitialFootnoteNumber
		{
			
			get
			{
				return _documentOptions.c_P71;
			}
			set
			{
				_documentOptions.c_P71 = value;
			}
		}
#endif
		
		/// <summary>
		/// Gets or sets the initial endnote number.
		/// </summary>
		/// <value>The initial endnote number.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public int InitialEndnoteNumber
		{
			get
			{
				return _documentOptions.c_Q71;
			}
			set
			{
				_documentOptions.c_Q71 = value;
			}
		}
#endif

        /// <summary>
        /// Gets the child nodes of this node.
        /// </summary>
        /// <value>The child nodes.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public NodeCollection ChildNodes
        {
            get { return c_BFR; }
        }
#endif
		
		/// <summary>
		/// Background image data.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		[Obsolete]
		public byte[] BackgroundImage
		{
			get
			{
				return _GetBackgroundPictureData();
			}
			set
			{
				_SetBackgroundPictureData( value );
			}
		}
#endif

        /// <summary>
        /// Variables of this document
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public DocVariables Variables
        {
            get { return _variables ?? (_variables = new DocVariables()); }
        }
#endif

        /// <summary>
        /// Document properties of this document like Author,Comments, Encrypted,etc.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public DocumentProperties Properties
        {
            get { return _properties ?? (_properties = new DocumentProperties(_documentOptions)); }
        }
#endif

        /// <summary>
        /// Gets a value indicating whether this document has changes(deletions, insertions and deleted header footer/footnote)
        /// To deleted body items, please call WordDocument's AcceptChanges/RejectChanges
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool HasChanges
        {
            get { return _HasRevisions(); }
        }
#endif

        /// <summary>
        /// Gets or sets a value indicating whether to track changes(deletions, insertions) to this document.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool TrackChanges
        {
            get
            {
                return _documentOptions.c_T71;
            }
            set
            {
                _documentOptions.c_T71 = value;
            }
        }
#endif

        /// <summary>
        /// Replace the first occurance in the document .
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool ReplaceFirst
        {
            get
            {
                return _replaceFirst;
            }
            set
            {
                _replaceFirst = value;
            }
        }
#endif

        /// <summary>
        /// Gets the save options.
        /// </summary>
        /// <value>The save options.</value>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public SaveOptions SaveOptions
        {
            get { return _saveOptions; }
        }
#endif

        /// <summary>
        /// Gets or sets a value indicating whether fields are updated.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool UpdateFields
        {
            get { return _updateFields; }
            set { _updateFields = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<Stream> c_B8X
        {
            get
            {
                return _binaryStreams??(_binaryStreams=new List<Stream>());
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<Stream> c_W5Y
        {
            get
            {
                return _dataStreams??(_dataStreams=new List<Stream>());
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_E2Y
        {
            get
            {
               if( _dataStreams!=null)
                return true;
               return false;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool IsClosing{get{return _isClosing;}}
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Dictionary<string, string> NameMap
        {
            get
            {
                return _sharedEntries ?? (_sharedEntries = new Dictionary<string, string>());
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal Dictionary<string, string> c_LTW
        {
            get { return _styleNameMap ?? (_styleNameMap = new Dictionary<string, string>()); }
            set { _styleNameMap = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected override INodeCollection WidgetCollection
        {
            get { return Sections; }
        }
#endif

        private static readonly object SyncRoot = new object();
        
        private int _paragraphCount;
        private int _wordCount;
        private int _characterCount;
        private List<string> _docxParts;
        private Dictionary<string, string> _sharedEntries;
        private Dictionary<string, string> _styleNameMap;
        private DocumentProperties _properties;
        private TableOfContent _tableOfContent;
        private string _cachedText = string.Empty;
        private List<System.Drawing.Font> _fonts = new List<System.Drawing.Font>();
	    #endregion

        #region "DOCX specific varaiables"
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal List<string> c_X71
        {
            get { return _docxParts ?? (_docxParts = new List<string>()); }
        }
#endif
        #endregion

        #region "Constructed functions"

        /// <summary>
        /// Initializes a new instance of the <see cref="WordDocument"/> class.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument():base(null,null)
        {
            UltimateLicenseManager.c_DNF();

            c_U7Q = this;
            _InitializeWordDocument();
        }
#endif

        /// <summary>
        /// Initializes new instance for the <see cref="WordDocument"/> class. 
        /// </summary>
        /// <param name="stream">The Word document stream</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument(Stream stream)
            : this()
        {
            _OpenWordDocument(stream, "");
        }
#endif

        /// <summary>
        /// Initializes new instance for the <see cref="WordDocument"/> class. 
        /// </summary>
        /// <param name="stream">The Word document stream</param>
        /// <param name="type">Open Word format type</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument(Stream stream, WordDocumentFormat type)
            : this()
        {
            Open(stream, type);
        }
#endif

        /// <summary>
        /// Initializes new instance for the <see cref="WordDocument"/> class. 
        /// The method opens and decrypts if the stream is encrypted.
        /// </summary>
        /// <param name="stream">The decrypted Word document stream</param>
        /// <param name="password">The Word open password</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument(Stream stream, string password)
            : this()
        {
            _OpenWordDocument(stream, password);
        }
#endif

        /// <summary>
        /// Initializes new instance for the <see cref="WordDocument"/> class. 
        /// The method opens and decrypts if the stream is encrypted.
        /// </summary>
        /// <param name="stream">The decrypted Word document stream</param>
        /// <param name="type">Open Word format type</param>
        /// <param name="password">The Word open password</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument(Stream stream, WordDocumentFormat type, string password)
            : this()
        {
            Open(stream, type, password);
        }
#endif

        /// <summary>
        /// Initializes new instance for the <see cref="WordDocument"/> class. 
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected WordDocument(WordDocument doc)
            : this()
        {
            _standardAsciiFont = doc.c_U5W;
            _standardFarEastFont = doc.c_V5W;
            _standardNonFarEastFont = doc.c_W5W;
            _standardOtherFont = doc._standardOtherFont;

            _viewSetup = doc.ViewSetup.c_HBC(this);

            if (doc.BuiltinDocumentProperties != null)
            {
                c_JJX = doc.BuiltinDocumentProperties.Clone();
            }

            if (doc.CustomDocumentProperties != null)
            {
                c_EJX = doc.CustomDocumentProperties.Clone();
            }

            if (doc.Watermark != null && doc.Watermark.Type != WatermarkType.NoWatermark)
            {
                Watermark = (Watermark)doc.Watermark.Clone();
            }


            if (doc.Background.Type != BackgroundType.NoBackground)
            {
                _background = doc.Background.c_HBC();
                _background.c_DNW(this);
            }

            if (doc.c_Q5W != null)
                _documentOptions = doc.c_Q5W.c_HBC();

            if (doc.c_Z4W != null)
            {
                _defaultCharacterFormat = new CharacterFormat(this);
                _defaultCharacterFormat.c_MMW(doc.c_Z4W);

            }

            if (doc.c_Y4W != null)
            {
                _defaultParagraphFormat = new ParagraphFormat(this);
                _defaultParagraphFormat.c_MMW(doc.c_Y4W);
            }

            foreach (KeyValuePair<string, string> item in doc.c_LTW)
            {
                if (!c_LTW.ContainsKey(item.Key))
                {
                    c_LTW.Add(item.Key, item.Value);
                }
                else
                    c_LTW[item.Key] = item.Value;
            }

            //clone sections
            AppendDocument(doc);
        }
#endif
        #endregion

        #region "private internal functions"
        /// <summary>
        /// Sniffs the stream's first five bytes to pick a reader. Bytes 80 and 75 ("PK") start a
        /// zip package, so the stream is opened as DOCX. "{\rtf" returns with nothing loaded.
        /// Anything else is read as the binary DOC format. The stream must be seekable, because
        /// Position is reset before every branch.
        /// </summary>
        private void _OpenWordStream(Stream stream, string password)
        {
            stream.Position = 0;
            byte[] buf = new byte[5];
            // A stream shorter than five bytes fails the length check and falls through to the DOC
            // reader. It does not throw here.
            if (stream.Read(buf, 0, 5) == 5 && buf[0] == 80 && buf[1] == 75)
            {
                WordDocumentFormat type = WordDocumentFormat.Docx;
                stream.Position = 0;
                Open(stream, type, password);
                return;
            }

            stream.Position = 0;
            // For a short read, buf still holds zeros in its unread slots, so this test cannot
            // match and the DOC path is taken.
            if (buf[0] == '{' && buf[1] == '\\' && buf[2] == 'r' && buf[3] == 't' &&
                buf[4] == 'f')
            {
                // RTF input is detected but never parsed. The document stays as
                // _InitializeWordDocument left it, with no sections, and the caller gets no error.
                stream.Position = 0;
                return;
            }

            stream.Position = 0;
            Open(stream, WordDocumentFormat.Doc, password);
        }

        /// <summary>
        /// Picks the format from where the bytes come from. A FileStream goes by its file
        /// extension, a MemoryStream is sniffed by content, and any other stream is assumed to be
        /// DOC without inspection.
        /// </summary>
        private void _OpenWordDocument(Stream stream, string password)
        {
            string filePath = null;
            FileStream fileStream = stream as FileStream;
            if (fileStream != null)
            {
                try
                {
                    // FileStream.Name can throw for handles with no usable path. In that case the
                    // content sniffing path is used instead of the extension.
                    filePath = fileStream.Name;
                }
                catch (Exception)
                {
                    _OpenWordStream(stream, password);
                    return;
                }
                // A FileStream whose name no longer resolves to an existing file is rejected. No
                // attempt is made to read the bytes by content.
                if (!File.Exists(filePath))
                {
                    throw new Exception("Cannot recognize current file path");
                }
                else
                {
                    WordDocumentFormat type = _getDocumentTypeBasedOnFileName(filePath);
                    Open(stream, type, password);
                }
            }
            else if (stream is MemoryStream)
            {
                _OpenWordStream(stream, password);
            }
            else
            {
                Open(stream, WordDocumentFormat.Doc, password);
            }
        }

        /// <summary>
        /// Only ".doc", ".dot" and ".docx" are accepted, compared after ToLower. ".dot" maps to
        /// Doc, so templates open with the DOC reader. ".dotx" and any other extension throw.
        /// </summary>
        private static WordDocumentFormat _getDocumentTypeBasedOnFileName(string filePath)
        {
            WordDocumentFormat type;
            string fileExtension = Path.GetExtension(filePath).ToLower();
            if (fileExtension == ".doc" || fileExtension == ".dot")
                type = WordDocumentFormat.Doc;
            else if (fileExtension == ".docx")
                type = WordDocumentFormat.Docx;
            else
            {
                throw new Exception("Cannot recognize current file type");
            }
            return type;
        }
		#endregion

        #region "Public Functions"

        /// <summary>
        /// Creates a new paragraph that can be inserted into this word document.
        /// </summary>
        /// <returns></returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Paragraph CreateParagraph()
        {
            return new Paragraph(this);
        }
#endif

        /// <summary>
        /// Ensures that the document has minimum one section and one paragraph.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void EnsureMinimum()
        {
            if (Sections.Count == 0)
            {
                Section ownerDocSection = AddSection();
                ownerDocSection.Body.AddParagraph();
            }
        }
#endif

        /// <summary>
        /// Adds the section to the end of Sections collection.
        /// </summary>
        /// <returns></returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Section AddSection()
        {
            Section newSection = new Section(Document);
            c_BFR.Add(newSection);
            return newSection;
        }
#endif

        /// <summary>
        /// Adds a paragraph style with given name in the style collection
        /// </summary>
        /// <param name="styleName">Style name of the paragraph style</param>
        /// <returns>Style obect</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public ParagraphStyle AddParagraphStyle(string styleName)
        {
            return _AddStyle(StyleType.ParagraphStyle, styleName) as ParagraphStyle;
        }
#endif

        /// <summary>
        /// Adds a list style with given name in the list style collection
        /// </summary>
        /// <param name="listType">Style type</param>
        /// <param name="styleName">Style name of the list</param>
        /// <returns>A list style object</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public ListStyle AddListStyle(ListType listType, string styleName)
        {
            ListStyle listStyle = new ListStyle(this, listType);
            this.ListStyles.Add(listStyle);
            listStyle.Name = styleName;

            return listStyle;
        }
#endif

        /// <summary>
        /// Clones deep this instance.
        /// </summary>
        /// <returns>A deep clone of this instance</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public WordDocument Clone()
        {
            return (WordDocument)c_NV1();
        }
#endif

        /// <summary>
        /// Appends the section to the end of the document.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void AppendSection(Section section)
        {
            Section clonedSection = section.Clone();
            this.Sections.Add(clonedSection);
        }
#endif

        /// <summary>
        /// Appends the document to the end of this instance with formatting.
        /// </summary>
        /// <param name="doc">The doc.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void AppendDocument(WordDocument doc)
        {
            this.AppendDocument(doc, true);
        }
#endif

        /// <summary>
        /// Appends the document to the end of this instance with formatting.
        /// </summary>
        /// <param name="doc">Source document to append</param>
        /// <param name="importStyles">True to import styles from document</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void AppendDocument(WordDocument doc, bool importStyles)
        {
            // Marks the source document while its sections are copied into c_BFR, and clears the
            // mark at the end of the method. If any step in between throws, the flag stays set on
            // the source.
            doc.c_X41 = true;
            // This setting is stored on this document and outlives the call. Later operations that
            // read c_W71 see the last value passed here.
            _importStyles = importStyles;
            doc.Sections.CopyNodesTo(c_BFR);

            // Shared entries from the source are added only when their key is absent. On a
            // duplicate key this document's existing value wins.
            if (_sharedEntries == null)
                _sharedEntries = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> item in doc.NameMap)
            {
                if (!_sharedEntries.ContainsKey(item.Key))
                {
                    _sharedEntries.Add(item.Key, item.Value);
                }
            }

            // A source style is cloned in only when no style with the same name and type exists
            // here. Name clashes keep the target's style, so source formatting under a clashing
            // name is lost.
            Style docStyle;
            for (int i = 0, iSize = doc.Styles.Count; i < iSize; i++)
            {
                docStyle = doc.Styles[i] as Style;
                Style style = Styles.FindByName(docStyle.Name, docStyle.StyleType) as Style;
                if (style == null)
                    Styles.Add(docStyle.Clone());
            }
            for (int i = 0, iSize = doc.ListStyles.Count; i < iSize; i++)
            {
                ListStyle ls = doc.ListStyles[i];
                if (ListStyles.FindByName(ls.Name) == null)
                    this.ListStyles.Add((ListStyle)ls.Clone());
            }

            // Unlike shared entries, the style name map lets the source overwrite on a duplicate
            // key. The last appended document wins.
            foreach (KeyValuePair<string, string> item in doc.c_LTW)
            {
                if (!c_LTW.ContainsKey(item.Key))
                {
                    c_LTW.Add(item.Key, item.Value);
                }
                else
                    c_LTW[item.Key] = item.Value;
            }

            c_MZA list;
            for (int i = 0, iSize = doc.ListOverrides.Count; i < iSize; i++)
            {
                list = doc.ListOverrides[i];
                if (ListOverrides.FindOverrideStyle(list.Name) == null)
                    ListOverrides.c_JEC((c_MZA)list.Clone());
            }

            // Macros and macro commands are replaced by the source's copies whenever the source
            // has them. A null source leaves the target's data unchanged, because _CloneByteData
            // skips null.
            _CloneByteData(doc.Macros, ref _macros);
            _CloneByteData(doc.c_L5W, ref _macroCommands);
            // The object pool is copied only when one side lacks it. If both documents have a
            // pool, the target keeps its own. If only the target has one, the null source leaves
            // it unchanged.
            if (doc.ObjectPool == null || ObjectPool == null)
                _CloneByteData(doc.ObjectPool, ref _objectPool);

            // Default formats are merged into the target's defaults through c_MMW. They are
            // created first when missing, so that appending into a blank document still receives
            // them.
            if (doc.c_Z4W != null)
            {
                if (_defaultCharacterFormat == null)
                    _defaultCharacterFormat = new CharacterFormat(c_U7Q);

                _defaultCharacterFormat.c_MMW(doc.c_Z4W);
            }

            if (doc.c_Y4W != null)
            {
                if (_defaultParagraphFormat == null)
                    _defaultParagraphFormat = new ParagraphFormat(c_U7Q);
                _defaultParagraphFormat.c_MMW(doc.c_Y4W);
            }


            doc.c_X41 = false;
        }
#endif

        /// <summary>
        /// Adds a built-in style to this document based on the style identifier.
        /// </summary> 
        /// <param name="builtinStyle">The built-in style.</param>
        /// <returns>Returns a built-in style instance of Built-inStyle type class.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public IStyle AddStyle(StyleIdentifier builtinStyle)
        {
            // Built-in styles other than MacroText and CommentSubject are based on "Normal", so
            // Normal must exist before ApplyBaseStyle is called on the new style.
            _EnsureNormalStyle();
            // An existing style with the built-in name is returned as is. Its base style is not
            // reapplied and it is not replaced.
            string sname = Style.GetBuiltInStyleName(builtinStyle);
            IStyle st = Document.Styles.FindByName(sname);
            if (st == null)
            {
                st = Style.CreateBuiltinStyle(builtinStyle, Document);
                Document.Styles.Add(st);
                // These two identifiers are returned without a base style applied.
                if (builtinStyle == StyleIdentifier.MacroText || builtinStyle == StyleIdentifier.CommentSubject)
                    return st;
                IStyle istyle = Document.Styles.FindByName(sname);
                (istyle as Style).ApplyBaseStyle(NormalStyleName);
            }
            return st;
        }
#endif

        /// <summary>
        /// Accepts all changes in the document's sections.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void AcceptChanges()
        {
            foreach (Section section in Sections)
            {
                section.ApplyTrackedChanges(true);
            }
        }
#endif

        /// <summary>
        /// Rejects all changes in the document's sections.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void RejectChanges()
        {
            foreach (Section section in Sections)
            {
                section.ApplyTrackedChanges(false);
            }
        }
#endif

        /// <summary>
        /// This method is supposed to be used in a form style document.
        /// The user can only edit form fields and no changes will be accepted in other parts of the document.
        /// The protection will lose after you create a new document.
        /// </summary>
        /// <param name="type">One of the ProtectionType values.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Protect(ProtectionType type)
        {
            this.Protect(type, null);
        }
#endif

        /// <summary>
        /// This method is supposed to be used in a form style document.
        /// The user can only edit form fields and no changes will be accepted in other parts of the document.
        /// The protection will lose after you create a new document.
        /// </summary>
        /// <param name="type">One of the ProtectionType values.</param>
        /// <param name="password">The password to remove protection of the docuemnt.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Protect(ProtectionType type, string password)
        {
            _documentOptions.SetProtection(type, password);
        }
#endif

        /// <summary>
        /// Encrypt this document with the specified password, so someone cannot open this document without the password.
        /// </summary>
        /// <param name="password">The password for opening this document.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Encrypt(string password)
        {
            // Encryption is only recorded here. The password and flag take effect when the
            // document is saved.
            this.c_HNL = password;
            this._encrypted = true;
        }
#endif

        /// <summary>
        /// Remove the encryption.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void RemoveEncryption()
        {
            this.c_HNL = null;
            this._encrypted = false;
        }
#endif
        /// <summary>
        /// Internal function.
        /// </summary>
        /// <param name="styleType"></param>
        /// <param name="styleName"></param>
        /// <returns></returns>
        internal IStyle _AddStyle( StyleType styleType, string styleName )
		{
			// OtherStyle is rejected explicitly. Any other type that is neither paragraph nor
			// character makes style null, so the method returns null and adds nothing.
			if ( styleType == StyleType.OtherStyle )
				throw new NotSupportedException();
			IStyle style = null;
			switch ( styleType )
			{
				case StyleType.ParagraphStyle:
					style = new ParagraphStyle( this.Document );
					break;
				case StyleType.CharacterStyle:
					style = new c_X0A( Document );
					break;
			}
			if ( style != null )
			{
				// A null or empty name leaves the style with whatever default name its constructor
				// gives.
				if ( styleName != null && styleName.Length > 0 )
					style.Name = styleName;
				c_YGZ.Add( style );
			}
			return style;
		}
		
		private void _EnsureNormalStyle()
		{
			ParagraphStyle normalStyle = Document.Styles.FindByName( NormalStyleName, StyleType.ParagraphStyle ) as ParagraphStyle;
			if ( normalStyle == null )
			{
				normalStyle = (ParagraphStyle)Style.CreateBuiltinStyle( StyleIdentifier.Normal, Document );
				Document.Styles.Add( normalStyle );
			}
		}
		
		private void _LoadDocxByFilePath(string filePath)
		{
			DocxDocumentReader reader = new DocxDocumentReader();
			// isLoading is true only while a path-based DOCX load runs. An exception in c_TYB leaves
			// it set.
			isLoading = true;
			reader.c_TYB( filePath, this );
			isLoading = false;
		}
		
		private void _LoadDocxByStream(Stream stream)
		{
			DocxDocumentReader reader = new DocxDocumentReader();
			reader.c_TYB( stream, this );
		}
		
		private void _WriteDocxByFilePath(string filePath)
		{
			DocxDocumentWriter writer = new DocxDocumentWriter();
			writer.Save( filePath, this );
		}
		
		private void _WriteDocxByStream(Stream stream)
		{
			DocxDocumentWriter writer = new DocxDocumentWriter();
			writer.Save( stream, this );
		}
		
        /// <summary>
        /// Opens the word document with stream object and snapshot format.
        /// Snapshot format is not applicable for doc/rtf format.
        /// </summary>
        /// <param name="stream">The word document's storage stream.</param>
        /// <param name="formatType">The format type.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Open(Stream stream, WordDocumentFormat formatType)
        {
            Open(stream, formatType, null);
        }
#endif
		
		/// <summary>
        /// Opens the word document with stream object and snapshot format.
        /// Snapshot format is not applicable for doc/rtf format.
        /// </summary>
        /// <param name="stream">The word document's storage stream.</param>
        /// <param name="formatType">The format type.</param>
        /// <param name="password">The open password</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Open(Stream stream, WordDocumentFormat formatType, string password)
        {
            // The password is stored on the document before reading. Opening without one sets it
            // to null and clears any password from an earlier open.
            c_PVB = password;
            c_VWA documentReader = new c_VWA();
            // ActualFormatType is set before reading. An unsupported format still overwrites it
            // and then throws.
            ActualFormatType = formatType;

            WordDocumentFormat doctype = formatType;
            switch (doctype)
            {
                case WordDocumentFormat.Doc:
                case WordDocumentFormat.Dot:
                    // The DOC reader wrapper is disposed when reading ends. The caller's stream
                    // may be disposed with it, depending on Word97Reader.
                    using (Word97Reader reader = new Word97Reader(stream))
                    {
                        documentReader.c_TYB(reader, this);
                    }
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                case WordDocumentFormat.Word2010:
                    _LoadDocxByStream(stream);
                    break;
                default:
                    throw new NotSupportedException("DocIO do not support this file format");
            }
            documentReader = null;
        }
#endif

        /// <summary>
        /// Saves the word document with stored stream object and snapshot format.
        /// Snapshot format is not applicable for doc/rtf format.
        /// </summary>
        /// <param name="stream">The Word document's storage stream.</param>
        /// <param name="formatType">The format type.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Save(Stream stream, WordDocumentFormat formatType)
        {
            DocWriter documentWriter = new DocWriter();

            WordDocumentFormat doctype = formatType;
            // Any format outside these cases makes Save return without writing anything and
            // without throwing. This differs from Open, which throws for an unsupported format.
            switch (doctype)
            {
                case WordDocumentFormat.Doc:
                case WordDocumentFormat.Dot:
                    using (DocFileWriter writer = new DocFileWriter(stream))
                    {
                        // Dot and Doc share the binary writer. The only difference is the flag set
                        // on the writer for templates.
                        if (formatType == WordDocumentFormat.Dot)
                        {
                            writer.c_U91 = true;
                        }
                        documentWriter.c_FOB(writer, this);
                    }
                    break;
                case WordDocumentFormat.Docx:
                case WordDocumentFormat.Word2007:
                case WordDocumentFormat.Word2010:
                    _WriteDocxByStream(stream);
                    break;
            }
            documentWriter = null;
        }
#endif

        /// <summary>
        /// Closes this instance and releases all resources associated with it.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Close()
        {
            // Close tears down every collection and then re-initializes. The same instance stays
            // usable as an empty document afterwards. _isClosing lets other code tell that
            // teardown is in progress.
            _isClosing = true;
            _DisposeInstance();
            // Waits for pending finalizers after releasing references, before the object graph is
            // rebuilt.
            System.GC.WaitForPendingFinalizers();
            c_U7Q = this;
            _InitializeWordDocument();
            _isClosing = false;
        }
#endif

        private void _DisposeInstance()
        {
            // The property objects are nulled here so that _InitializeWordDocument creates fresh
            // ones. It only creates them when they are null.
            c_JJX = null;
            c_EJX = null;
            // Sections are released before styles.
            _ClearSections();
            _ClearStyle();

            if (_drawingData != null)
            {
                _drawingData.c_ZNB();
                _drawingData = null;
            }

            if (_bookmarks != null)
            {
                _bookmarks.Clear();
                _bookmarks = null;
            }

            if (_textBoxes != null)
            {
                _textBoxes.Clear();
                _textBoxes = null;
            }

            _mailMerge = null;
            _properties = null;

            _viewSetup = null;
            _watermark = null;
            _background = null;
            _documentOptions = null;
            _proofingData = null;
            c_HNL = null;
            _objectPool = null;
            _macros = null;
            _escherData = null;
            _escherContainers = null;
            _macroCommands = null;
            _shapeId = 1;
            _standardAsciiFont = null;
            _standardFarEastFont = null;
            _standardNonFarEastFont = null;
            _throwExceptionsForUnsupportedElements = false;
            _currentSection = null;

            if (_defaultCharacterFormat != null)
            {
                _defaultCharacterFormat.c_ZNB();
                _defaultCharacterFormat = null;
            }

            if (_defaultParagraphFormat != null)
            {
                _defaultParagraphFormat.c_ZNB();
                _defaultParagraphFormat = null;
            }
            _styleNameMap = null;

            _sourceStream = null;
            _contextData = null;

            _dataStreams = null;

            _footnoteStreams = null;
            _endnoteStreams = null;
            _importStyles = true;
            _variables = null;

            _currentSection = null;
            _findNextItem = null;
            _findNextStartItem = null;
        }

        /// <summary>
        /// Calls c_ZNB on every section before clearing the collection. c_BFR is left null, and any
        /// use of Sections before re-initialization will fail.
        /// </summary>
        private void _ClearSections()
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

        private void _ClearStyle()
        {
            // Every style is cast to Style and released. Other code in this class also treats
            // Styles entries as Style.
            int count = c_YGZ.Count;
            Style st = null;
            for (int i = 0; i < count; i++)
            {
                st = c_YGZ[i] as Style;
                st.c_ZNB();
                st = null;
            }
            c_YGZ.c_ULW.Clear();
            c_YGZ = null;

            if (c_SRX != null)
            {
                count = c_SRX.Count;
                ListStyle ls = null;
                for (int i = 0; i < count; i++)
                {
                    ls = c_SRX[i];
                    ls.c_ZNB();
                    ls = null;
                }
                c_SRX.c_ULW.Clear();
                c_SRX = null;
            }

            if (_listOverrides != null)
            {
                count = _listOverrides.Count;
                c_MZA compatibleList = null;
                for (int i = 0; i < count; i++)
                {
                    compatibleList = _listOverrides[i];
                    compatibleList.c_ZNB();
                }
                _listOverrides.c_ULW.Clear();
                _listOverrides = null;
            }

        }

        /// <summary>
        /// Find given regexpression in the document.
        /// </summary>
        /// <param name="pattern"> The regex pattern to find.</param>        
        /// <returns>A TextSelection class object that stores a not-formatted range for given pattern</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection Find(Regex pattern)
        {
            // Returns the first match only, searching section by section and each body in section
            // order. Null means no match anywhere.
            foreach (Section section in Sections)
            {
                // Every child of a section is cast to Body. A child of any other type makes the
                // foreach throw InvalidCastException.
                foreach (Body part in section.ChildNodes)
                {
                    TextSelection result = part.c_UUD(pattern);
                    if (result != null)
                        return result;
                }
            }
            return null;

        }
#endif

        /// <summary>
        /// Find given regular expression in the document.
        /// The pattern string matches only a single line result.
        /// </summary>
        /// <param name="pattern"> The regex pattern to find.</param>
        /// <returns>
        /// General return has sevaral ranges for one basic regex pattern. To reduce 
        /// the complexity, it chooses single line result to return. 
        /// The result return first matched pattern and if it covers several lines, 
        /// it'll return null.
        /// </returns>        
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindSingleLine(Regex pattern)
        {
            // Stops at the first section whose body gives a result. Only each section's Body is
            // searched, not its other child bodies.
            TextSelection[] result = null;
            foreach (Section section in Sections)
            {
                result = RegexFinder.c_XBG.c_CA2(section.Body, pattern);
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
#endif

        /// <summary>
        /// Find given word in the body, please convert the find word if you use wildcard,
        /// the match regulation will be the same as the word options.
        /// </summary>
        /// <param name="findWhat">The given text to find, it can be plain text or regular expression text.</param>
        /// <param name="caseSensitive">If set case sensitive.</param>
        /// <param name="wholeWord">If set whole word.</param>
        /// <returns>A TextSelection class object that stores a not-formatted range for given pattern</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection Find(string findWhat, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return Find(pattern);
        }
#endif

        /// <summary>
        /// Finds the given text pattern.
        /// The pattern string matches only a single line result.
        /// </summary>
        /// <param name="findWhat">The given text to find, it can be plain text or regular expression text.</param>
        /// <param name="caseSensitive">If set case sensitive.</param>
        /// <param name="wholeWord">If set whole word.</param>
        /// <returns>
        /// General return has sevaral ranges for one basic regex pattern. To reduce 
        /// the complexity, it chooses single line result to return. 
        /// The result return first matched pattern and if it covers several lines, 
        /// it'll return null.
        /// </returns>        
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindSingleLine(string findWhat, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return FindSingleLine(pattern);
        }
#endif

        /// <summary>
        /// Find all regular expression in the document.
        /// </summary>
        /// <param name="pattern"> The regex pattern to find.</param>
        /// <returns>A TextSelection class object that stores a not-formatted range for given pattern</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindAll(Regex pattern)
        {
            // The first non-empty result list is reused as the accumulator, and later results are
            // appended to it. The caller gets null, never an empty array, when nothing matched.
            c_GDB list=null;
            foreach (Section section in Sections)
            {
                foreach (Body part in section.ChildNodes)
                {
                    c_GDB parts = part.FindMatches(pattern);
                    if(parts!=null &&parts.Count>0)
                    {
                     if (list == null)
                         list = parts;
                     else
                         list.AddRange(parts);
                    }
                }
            }
            if (list == null)
                return null;
            else
                return list.ToArray();

        }
#endif

        /// <summary>
        /// Find all given word in the document, please convert the find word if you use wildcard,
        /// the match regulation will be the same as the word options.
        /// </summary>
        /// <param name="findWhat">Find string, it can be plain text or regular expression text.</param>
        /// <param name="caseSensitive">If set case sensitive.</param>
        /// <param name="wholeWord">If set whole word.</param>
        /// <returns>An array of TextSelection that stores not-formatted range if found by given regular expression.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindAll(string findWhat, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return FindAll(pattern);
        }
#endif

        /// <summary>
        /// Replaces the result of the specified regular expression with the text.
        /// </summary>
        /// <param name="pattern">Regular expression pattern</param>
        /// <param name="replace">Text to replace</param>
        /// <returns>Count of replacement</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, string replace)
        {
            // With ReplaceFirst set, the method returns after the first body that made any
            // replacement. That body may itself have replaced more than one match, so the count
            // can exceed 1.
            int positionCount = 0;
            foreach (Section section in Sections)
            {
                foreach (Body childNode in section.ChildNodes)
                {
                    positionCount += childNode.c_MZG(pattern, replace);
                    if (ReplaceFirst && positionCount > 0)
                    {
                        return positionCount;
                    }
                }
            }
            return positionCount;
        }
#endif
		
		/// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="findWhat">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
		/// <param name="replace">The replacement text string</param> 
		/// <param name="caseSensitive">Case sensitivity</param>
		/// <param name="wholeWord">Whole word matching</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string findWhat, string replace, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(findWhat, caseSensitive, wholeWord);
            return Replace(pattern, replace);
        }
#endif
		
		/// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
		/// <param name="textSelection">The replacement TextSelection object</param> 
		/// <param name="caseSensitive">Case sensitivity</param>
		/// <param name="wholeWord">Whole word matching</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, TextSelection textSelection, bool caseSensitive, bool wholeWord)
        {
            return Replace( given, textSelection, caseSensitive, wholeWord, false );
        }
#endif

        /// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
        /// <param name="textSelection">The replacement TextSelection object</param>
        /// <param name="caseSensitive">Case sensitivity</param>
        /// <param name="wholeWord">Whole word matching</param>
        /// <param name="saveFormatting">If set keep format of replace source</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, TextSelection textSelection, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, textSelection, saveFormatting);
        }
#endif

		/// <summary>
		/// Replaces the result of the specified regular expression with TextSelection object.
        /// See also remarks.
		/// </summary>
		/// <param name="pattern">Regular expression pattern</param>
		/// <param name="textSelection">The formatted TextSelection object if found by regular expression.</param>
		/// <returns>Count of replacement</returns>
		/// <remarks>
		/// If the replacement is a field, this instance will be a field after replced the this match.
		/// </remarks>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, TextSelection textSelection)
        {
            return Replace(pattern, textSelection, false);
        }
#endif

        /// <summary>
        /// Replaces the result of the specified regular expression with TextSelection object.
        /// See also remarks.
        /// </summary>
        /// <param name="pattern">Regular expression pattern</param>
        /// <param name="textSelection">The formatted TextSelection object if found by regular expression.</param>
        /// <param name="saveFormatting">If set, save the format of replace source.</param>
        /// <returns>Count of replacement</returns>
        /// <remarks>
        /// If the replacement is a field, this instance will be a field after replced the this match.
        /// </remarks>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, TextSelection textSelection, bool saveFormatting)
        {
            // The replacement selection is prepared once before any body is processed. Every match
            // reuses the same prepared selection.
            textSelection.CopySelectedRanges();
            int positionCount = 0;
            foreach (Section section in Sections)
            {
                foreach (Body childNode in section.ChildNodes)
                {
                    positionCount += childNode.c_MZG(pattern, textSelection, saveFormatting);
                    if (ReplaceFirst && positionCount > 0)
                    {
                        return positionCount;
                    }
                }
            }
            return positionCount;
        }
#endif
		
		/// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
		/// <param name="bodyPart">The replacement textbody object</param> 
		/// <param name="caseSensitive">Case sensitivity</param>
		/// <param name="wholeWord">Whole word matching</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, TextBodyPart bodyPart, bool caseSensitive, bool wholeWord)
        {
            return Replace( given, bodyPart, caseSensitive, wholeWord, false );
        }
#endif

        /// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
        /// <param name="bodyPart">The replacement textbody object</param>
        /// <param name="caseSensitive">Case sensitivity</param>
        /// <param name="wholeWord">Whole word matching</param>
        /// <param name="saveFormatting">If set keep format of replace source</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, TextBodyPart bodyPart, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, bodyPart, saveFormatting);
        }
#endif

        /// <summary>
        /// Replaces the result of the specified regular expression with TextBodyPart object.
        /// </summary>
        /// <param name="pattern">Regular expression pattern</param>
        /// <param name="bodyPart">The TextBodyPart object if found by regular expression.</param>
        /// <returns>Count of replacement</returns>
        /// <remarks>
        /// If the replacement is a field, this instance will be a field after replced the this match.
        /// </remarks>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, TextBodyPart bodyPart)
        {
            return Replace(pattern, bodyPart, false);
        }
#endif

        /// <summary>
        /// Replaces the result of the specified regular expression with TextBodyPart object.
        /// </summary>
        /// <param name="pattern">Regular expression pattern</param>
        /// <param name="bodyPart">The TextBodyPart object if found by regular expression.</param>
        /// <param name="saveFormatting">If set keep format of replace source.</param>
        /// <returns>Count of replacement</returns>
        /// <remarks>
        /// If the replacement is a field, this instance will be a field after replced the this match.
        /// </remarks>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, TextBodyPart bodyPart, bool saveFormatting)
        {
            int positionCount = 0;
            foreach (Section section in Sections)
            {
                foreach (Body childNode in section.ChildNodes)
                {
                    positionCount += childNode.c_MZG(pattern, bodyPart, saveFormatting);
                    if (ReplaceFirst && positionCount > 0)
                    {
                        return positionCount;
                    }
                }
            }
            return positionCount;
        }
#endif

        /// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
        /// <param name="replaceDoc">The replacement WordDocument object</param>
        /// <param name="caseSensitive">Case sensitivity</param>
        /// <param name="wholeWord">Whole word matching</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, WordDocument replaceDoc, bool caseSensitive, bool wholeWord)
        {
            return Replace(given, replaceDoc, caseSensitive, wholeWord, false);
        }
#endif

        /// <summary>
        /// Replaces the match with a string given, it can be plain text or regular expression text.
        /// </summary>
        /// <param name="given">Find string, it can be plain text or regular expression text. It converts plain text to a regular expression string</param>
        /// <param name="replaceDoc">The replacement WordDocument object</param>
        /// <param name="caseSensitive">Case sensitivity</param>
        /// <param name="wholeWord">Whole word matching</param>
        /// <param name="saveFormatting">If set keep format of replace source</param>
        /// <returns>The number of replacements made.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(string given, WordDocument replaceDoc, bool caseSensitive, bool wholeWord, bool saveFormatting)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return Replace(pattern, replaceDoc, saveFormatting);
        }
#endif

        /// <summary>
        /// Replaces the result of the specified regular expression with WordDocument object.
        /// </summary>
        /// <param name="pattern">Regular expression pattern</param>
        /// <param name="replaceDoc">The WordDocument object.</param>
        /// <param name="saveFormatting">If set keep format of replace source.</param>
        /// <returns>Count of replacement</returns>
        /// <remarks>
        /// If the replacement is a field, this instance will be a field after replced the this match.
        /// </remarks>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Replace(Regex pattern, WordDocument replaceDoc, bool saveFormatting)
        {
            int max = 0;
            foreach (Section section in Sections)
            {
                foreach (Body childNode in section.ChildNodes)
                {
                    max += childNode.c_MZG(pattern, replaceDoc, saveFormatting);
                    if (ReplaceFirst && max > 0)
                    {
                        if(c_U7Q.ObjectPool==null )
                            _CloneByteData(replaceDoc.ObjectPool, ref _objectPool);
                        return max;
                    }
                }
            }
            // When this document has no object pool, the replacement document's pool is copied in,
            // so embedded objects it brought along stay resolvable. This runs after a full pass,
            // and the early ReplaceFirst return does the same.
            if(c_U7Q.ObjectPool==null )
                _CloneByteData(replaceDoc.ObjectPool, ref _objectPool);
            return max;
        }
#endif
        /// <summary>
        /// Every non-paragraph item is treated as a Table. Any other body item type gives a null
        /// reference in _CountTableWordCharacters.
        /// </summary>
        private void _CountWords(BodyItemCollection bodyItems)
        {
            foreach (BodyItem bodyItem in bodyItems)
            {
                if (bodyItem is Paragraph)
                {
                    _CountParaWordCharacters(bodyItem as Paragraph);
                }
                else
                {
                    _CountTableWordCharacters(bodyItem as Table);
                }
            }
        }

        private void _CountTableWordCharacters(Table table)
        {
            foreach (TableRow row in table.Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    _CountWords(cell.c_FTD);
                }
            }
        }

        /// <summary>
        /// Empty paragraphs are not counted. Words are runs separated by single spaces; consecutive
        /// spaces give empty strings, which are skipped. Characters are the text length without
        /// spaces. For example, "a  bc" counts 1 paragraph, 2 words and 3 characters.
        /// </summary>
        private void _CountParaWordCharacters(Paragraph par)
        {
            string parStr = par.Text;
            if (par.Text != string.Empty)
            {
                _paragraphCount++;
                string[] splitCount = parStr.Split(" ".ToCharArray());
                foreach (string str in splitCount)
                {
                    if (str != string.Empty)
                        _wordCount++;
                }
                parStr = parStr.Replace(" ", string.Empty);
                _characterCount += parStr.Length;
            }
        }

        /// <summary>
        /// Replace all matches with specific string within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="given">The find string.</param>
        /// <param name="replace">The replace string.</param>
        /// <param name="caseSensitive">The case sensitive option.</param>
        /// <param name="wholeWord">The whole word option.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replace);
        }
#endif

        /// <summary>
        /// Replace all matches with specific string within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="pattern">The regular expression match pattern.</param>
        /// <param name="replace">The replace string.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(Regex pattern, string replace)
        {
            // Starts from the first item of the first section's body. This needs at least one
            // section with a non-empty body, or the indexers throw.
            int replaceCount = 0;
            BodyItem bodyItem = Sections[0].Body.c_FTD[0];
            replaceCount = _ReplaceFirstSingleLineBodyItem(pattern, replace, bodyItem);
            // Headers and footers are searched only when ReplaceFirst is off or nothing was
            // replaced in the body.
            if (ReplaceFirst && replaceCount > 0)
            {
                return replaceCount;
            }
            else
            {
                replaceCount += _ReplaceSingleLineInHeadersFooters(pattern, replace);
            }
            return replaceCount;
        }
#endif

        /// <summary>
        /// Replace all matches with specific string within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="given">The find string.</param>
        /// <param name="replacement">The replacement TextSelection object.</param>
        /// <param name="caseSensitive">The case sensitive option.</param>
        /// <param name="wholeWord">The whole word option.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(string given, TextSelection replacement, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replacement);
        }
#endif

        /// <summary>
        /// Replace all matches with specific string within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="pattern">The regular expression match pattern.</param>
        /// <param name="replacement">The replacement TextSelection object.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(Regex pattern, TextSelection replacement)
        {
            int replaceCount = 0;

            // This overload searches only the main body, starting from its first item. Unlike the
            // string overload, headers and footers are not visited.
            BodyItem bodyItem = Sections[0].Body.c_FTD[0];
            TextSelection[]matches = FindNextSingleLine(bodyItem, pattern);
            
            // Each call to FindNextSingleLine advances the shared find-next cursor. The loop ends
            // when the cursor runs past the last match.
            while (matches != null)
            {
                RegexReplacer.c_XBG.ReplaceSelections(matches, replacement);
                replaceCount++;
                if (ReplaceFirst)
                {
                    break;
                }
                matches = FindNextSingleLine(bodyItem, pattern);
            }
            return replaceCount;
        }
#endif

        /// <summary>
        /// Replace all matches with specific TextBodyPart within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="given">The find string.</param>
        /// <param name="replacement">The replacement TextBodyPart object.</param>
        /// <param name="caseSensitive">The case sensitive option.</param>
        /// <param name="wholeWord">The whole word option.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(string given, TextBodyPart replacement, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return ReplaceSingleLine(pattern, replacement);
        }
#endif
        /// <summary>
        /// Replace all matches with specific TextBodyPart within only one line and replace the first occurence found according to <see cref="ReplaceFirst"/>.
        /// </summary>
        /// <param name="pattern">The regular expression match pattern.</param>
        /// <param name="replacement">The replacement TextBodyPart object.</param>
        /// <returns>Replace match count.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int ReplaceSingleLine(Regex pattern, TextBodyPart replacement)
        {
            int replaceCount = 0;

            BodyItem bodyItem = Sections[0].Body.c_FTD[0];
            TextSelection[] matches = FindNextSingleLine(bodyItem, pattern);

            while (matches != null)
            {
                RegexReplacer.c_XBG.ReplaceSelections(matches, replacement);
                replaceCount++;
                if (ReplaceFirst)
                {
                    break;
                }
                matches = FindNextSingleLine(bodyItem, pattern);
            }
            return replaceCount;
        }
#endif


        /// <summary>
        /// Clears the find-next cursor and the RegexFinder buffer before the pass, so body search state
        /// does not leak into header searches. It clears them again after, so the headers do not
        /// leak into later body searches.
        /// </summary>
        private int _ReplaceSingleLineInHeadersFooters(Regex byregex, string replaceWith)
        {
            _clearBufferForCtxBroder();

            int replaceCount = 0;
            foreach (Section section in Sections)
            {
                foreach (HeaderFooter headerfooter in section.HeadersFooters)
                {
                    // Empty header and footer parts are skipped, because c_FTD[0] needs at least
                    // one item.
                    if (headerfooter.c_FTD.Count > 0)
                    {
                        replaceCount += _ReplaceFirstSingleLineBodyItem(byregex, replaceWith, headerfooter.c_FTD[0]);
                    }
                }
            }
            _clearBufferForCtxBroder();
            return replaceCount;
        }

        private void _clearBufferForCtxBroder()
        {
            ResetFindNext();
            RegexFinder.c_XBG.c_QA2.Clear();
        }

        private int _ReplaceFirstSingleLineBodyItem(Regex byregex, string replaceWith, BodyItem bodyItem)
        {
            int replaceCount = 0;
            for (TextSelection[] matches = FindNextSingleLine(bodyItem, byregex); matches != null;
                    matches = FindNextSingleLine(bodyItem, byregex))
            {
                RegexReplacer.c_XBG.ReplaceSelections(matches, replaceWith);
                replaceCount++;
                if (ReplaceFirst)
                {
                    break;
                }
            }
            return replaceCount;
        }

        /// <summary>
        /// The cursor shared by FindNext and FindNextSingleLine. It holds the item the search
        /// started from and the paragraph item where the next search resumes. Both are reset when a
        /// different start item is passed, or by ResetFindNext.
        /// </summary>
        private BodyItem _findNextStartItem;
        private ParagraphItem _findNextItem;

        /// <summary>
        /// Finds next matched text body item by given text.
        /// </summary>
        /// <param name="startTextBodyItem">The start body item.</param>
        /// <param name="given">The given serach text.</param>
        /// <param name="caseSensitive">if set to <c>true</c> [case sensitive].</param>
        /// <param name="wholeWord">if set to <c>true</c> [whole word].</param>
        /// <returns>A formatted TextSelection object.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection FindNext(BodyItem startTextBodyItem, string given, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return FindNext(startTextBodyItem, pattern);
        }
#endif
        /// <summary>
        /// Finds next matched text body item by given pattern.
        /// </summary>
        /// <param name="startBodyItem">The start body item.</param>
        /// <param name="pattern">The given regex search pattern.</param>
        /// <returns>A formatted TextSelection object.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection FindNext(BodyItem startBodyItem, Regex pattern)
        {
            if (startBodyItem == null)
                throw new ArgumentException("Start body item can't be null", "startBodyItem");

            // Passing the same start item again resumes after the previous match. Passing a
            // different instance restarts the search from that item.
            if (_findNextStartItem == null)
                _findNextStartItem = startBodyItem;
            else if (!ReferenceEquals(_findNextStartItem, startBodyItem))
            {
                _findNextItem = null;
                _findNextStartItem = startBodyItem;
            }

            TextSelection textSelection = null;

            // Looks first for a match in the paragraph that holds the cursor. If there is none,
            // the search moves on to the next body item.
            if (_findNextItem != null && _findNextItem.OwnerParagraph != null)
            {
                textSelection = _FindFromLineStart(pattern);
                if (textSelection != null)
                {
                    textSelection.GetAsOneRange();
                    _UpdateFindNextInfo(textSelection);
                    return textSelection;
                }
                else
                {
                    // When the cursor's paragraph has no following item, the search is over. The
                    // cursor is cleared so the next call starts again from the start item.
                    startBodyItem = _findNextItem.OwnerParagraph.NextItem;
                    if (startBodyItem == null)
                    {
                        _findNextItem = null;
                        return null;
                    }
                }
            }

            BodyItem matchBodyItem = startBodyItem;

            do
            {
                textSelection = matchBodyItem.Find(pattern);

                if (_IsMatched(textSelection))
                {
                    textSelection.GetAsOneRange();
                    _UpdateFindNextInfo(textSelection);
                    return textSelection;
                }
                matchBodyItem = matchBodyItem.NextItem;
            } while (matchBodyItem != null);

            return null;
        }
#endif

        /// <summary>
        /// Returns the first match in the cursor's paragraph whose item span contains or follows
        /// the cursor item's index. Matches that lie wholly before the cursor are ignored.
        /// </summary>
        private TextSelection _FindFromLineStart(Regex pattern)
        {
            Paragraph paragraph = _findNextItem.OwnerParagraph;
            c_GDB textSelections = paragraph.FindMatches(pattern);
            if (textSelections.Count > 0)
            {
                int itemIndex = _findNextItem.c_WMW();
                foreach (TextSelection selection in textSelections)
                {
                    if (_IsMatched(selection))
                    {
                        int endIndex = selection.EndRange.c_WMW();
                        if (itemIndex <= endIndex)
                        {
                            return selection;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the cursor to the item that follows the match's last range. If the match ends its
        /// paragraph, the cursor goes to the first paragraph item of the next body item that has
        /// one. If none is found, the cursor stays null and the next search restarts.
        /// </summary>
        private void _UpdateFindNextInfo(TextSelection textSelection)
        {
            _findNextItem = null;
            TextRange[] tr = textSelection.GetRanges();
            if (tr != null)
            {
                TextRange lastRange = tr[tr.Length - 1];
                if (lastRange.NextSibling != null)
                {
                    _findNextItem = lastRange.NextSibling as ParagraphItem;
                    return;
                }
            }

            BodyItem matchBodyItem = textSelection.c_VEZ;
            while (matchBodyItem.NextItem != null)
            {
                matchBodyItem = matchBodyItem.NextItem;
                _findNextItem = _GetFirstParagraphItem(matchBodyItem);
                if (_findNextItem != null)
                {
                    return;
                }
            }
        }

        private ParagraphItem _GetFirstParagraphItem(BodyItem bodyItem)
        {
            if (bodyItem == null)
                return null;

            // A table yields the first paragraph item found cell by cell in row order. Empty cells
            // are skipped.
            if (bodyItem is Table)
            {
                foreach (TableRow row in (bodyItem as Table).Rows)
                {
                    foreach (TableCell cell in row.Cells)
                    {
                        ParagraphItem item = _GetFirstParagraphItem((Body)cell);
                        if (item != null)
                            return item;
                    }
                }
            }
            else
            {
                // Any non-table body item is cast to Paragraph here. An empty paragraph passes the
                // search on to its next sibling.
                if ((bodyItem as Paragraph).Items.Count > 0)
                {
                    return (bodyItem as Paragraph).Items[0];
                }
                else
                {
                    if (bodyItem.NextSibling != null)
                        return _GetFirstParagraphItem(bodyItem.NextSibling as BodyItem);
                }
            }
            return null;
        }

        private ParagraphItem _GetFirstParagraphItem(Body bodyPart)
        {
            ParagraphItem item = null;
            foreach (BodyItem bodyItem in bodyPart.c_FTD)
            {
                item = _GetFirstParagraphItem(bodyItem);
                if (item != null)
                    return item;
            }
            return null;
        }

        private static bool _IsMatched(TextSelection textSelection)
        {
            return textSelection != null && textSelection.Count > 0;
        }

        /// <summary>
        /// Finds next matched text body item in single line by given text.
        /// </summary>
        /// <param name="startTextBodyItem">The start body item.</param>
        /// <param name="given">The given serach text.</param>
        /// <param name="caseSensitive">if set to <c>true</c> [case sensitive].</param>
        /// <param name="wholeWord">if set to <c>true</c> [whole word].</param>
        /// <returns>A formatted TextSelection object.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindNextSingleLine(BodyItem startTextBodyItem, string given, bool caseSensitive, bool wholeWord)
        {
            Regex pattern = TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord);
            return FindNextSingleLine(startTextBodyItem, pattern);
        }
#endif

        /// <summary>
        /// Finds next matched text body item in single line by given pattern.
        /// </summary>
        /// <param name="startBodyItem">The start body item.</param>
        /// <param name="pattern">The given regex search pattern.</param>
        /// <returns>A formatted TextSelection object.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextSelection[] FindNextSingleLine(BodyItem startBodyItem, Regex pattern)
        {
            if (startBodyItem == null)
                throw new ArgumentException("Start body item can't be null", "startBodyItem");

            if (_findNextStartItem == null)
                _findNextStartItem = startBodyItem;
            else if (!ReferenceEquals(_findNextStartItem, startBodyItem))
            {
                _findNextItem = null;
                _findNextStartItem = startBodyItem;
            }

            if (_findNextItem == null)
            {
                // A fresh search starts at the first paragraph item at or after the start item.
                _findNextItem = _GetFirstParagraphItem(startBodyItem);
            }

            TextSelection[] textSelection = _FindNextInSameLine(pattern);
            if (textSelection != null)
            {
                // The last selection in the returned array is the one made into one range and used
                // to advance the cursor.
                TextSelection firstMatch = textSelection[textSelection.Length - 1];
                firstMatch.GetAsOneRange();
                _UpdateFindNextInfo(firstMatch);
                return textSelection;
            }

            // On no match the position is cleared but the start item is kept. The next call with
            // the same start item therefore begins again from the top.
            _findNextItem = null;
            return null;
        }
#endif

        /// <summary>
        /// Searches from the cursor item to the end of its paragraph, then through the rest of the
        /// body. After that it moves across body boundaries through NextItem and recurses. The RegexFinder
        /// buffer is cleared whenever the search enters the first item of a body.
        /// </summary>
        private TextSelection[] _FindNextInSameLine(Regex pattern)
        {
            if (_findNextItem == null) return null;

            Paragraph paragraph = _findNextItem.OwnerParagraph;
            int itemBodyPosStart = paragraph.c_WMW();
            if (itemBodyPosStart == 0)
            {
                RegexFinder.c_XBG.c_QA2.Clear();
            }
            int itemParaPosStart = _findNextItem.c_WMW();
            TextSelection[] textSelection = RegexFinder.c_XBG.c_DB2(paragraph, pattern, itemParaPosStart, paragraph.Items.Count - 1);
            if (textSelection == null)
            {
                Body body = paragraph.OwnerBody;
                if (body != null)
                {
                    textSelection = RegexFinder.c_XBG.c_CA2(body, pattern, itemBodyPosStart + 1, body.c_FTD.Count - 1);
                }
                // body is used without a null check here, although it was checked above. A
                // paragraph without an owner body throws at this point.
                if (textSelection == null)//after last match, there is no match in current paragraph
                {
                    BodyItem matchBodyItem = body.c_FTD[body.c_FTD.Count - 1];
                    BodyItem nextBodyItem = matchBodyItem.NextItem;
                    while (nextBodyItem != null)
                    {
                        if (nextBodyItem.c_WMW() == 0)
                        {
                            RegexFinder.c_XBG.c_QA2.Clear();
                        }
                        _findNextItem = _GetFirstParagraphItem(nextBodyItem);
                        if (_findNextItem != null)
                            break;
                        nextBodyItem = nextBodyItem.NextItem;
                    }
                    if (nextBodyItem != null)
                    {
                        textSelection = _FindNextInSameLine(pattern);
                    }
                }
            }

            return textSelection;
        }

        /// <summary>
        /// Resets the find next context.
        /// For example, when you call FindNext for a headerfooter and next call FindNext for bodyitem.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void ResetFindNext()
        {
            _findNextItem = null;
            _findNextStartItem = null;
        }
#endif

        /// <summary>
        /// Creates a paragraph item based on given type
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		public ParagraphItem CreateParagraphItem(ParagraphItemType itemType)
		{
			switch ( itemType )
			{
				case ParagraphItemType.Break:
					return new Break( this );
				case ParagraphItemType.TextRange:
					return new TextRange( this );
				case ParagraphItemType.Picture:
					return new Picture( this );
				case ParagraphItemType.BookmarkStart:
					return new BookmarkStart( this );
				case ParagraphItemType.BookmarkEnd:
					return new BookmarkEnd( this );
				case ParagraphItemType.Field:
					return new WordField( this );
				case ParagraphItemType.TextBox:
					return new TextBox( this );
				case ParagraphItemType.MergeField:
					return new MergeField( this );
				case ParagraphItemType.EmbedField:
					return new EmbeddedField( this );
				case ParagraphItemType.Symbol:
					return new Symbol( this );
				case ParagraphItemType.FieldMark:
					return new FieldMark( this );
				case ParagraphItemType.CheckBox:
					return new CheckBoxFormField( this );
				case ParagraphItemType.TextFormField:
					return new TextFormField( this );
				case ParagraphItemType.DropDownFormField:
					return new DropDownFormField( this );
				case ParagraphItemType.Comment:
					return new Comment( this );
				case ParagraphItemType.Footnote:
					return new Footnote( this );
				case ParagraphItemType.ShapeObject:
					return new ShapeObject( this );
                case ParagraphItemType.InlineShapeObject:
                    return new InlineShapeObject(this);
                case ParagraphItemType.TOC:
                    return new TableOfContent(this);
				default:
					throw new ArgumentException( "Ivalid type of paragraph item" );
			}
		}
#endif
		
		/// <summary>
		/// Cloning runs under a static lock, so at most one document in the process is being cloned
		/// at a time. The Enter overload with lockTaken makes sure Exit runs only if the lock was
		/// acquired.
		/// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal override object c_NV1()
		{
		    bool lockTaken = false;
		    try
		    {
                System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
                return new WordDocument(this);
		    }
            finally
            {
                if(lockTaken)
                    System.Threading.Monitor.Exit(SyncRoot);
            }
			
		}
#endif

        internal CharacterFormat CreateCharacterFormat()
        {
            return new CharacterFormat(this);
        }

        internal ListStyle CreateListStyle()
        {
            return new ListStyle(this);
        }

        internal ListLevel CreateListLevel(ListStyle ownerListStyle)
        {
            return new ListLevel(ownerListStyle);
        }

        internal ParagraphFormat CreateParagraphFormat()
        {
            return new ParagraphFormat(this);
        }

        internal RowFormat CreateRowFormat()
        {
            return new RowFormat();
        }

        internal CellFormat CreateCellFormat()
        {
            return new CellFormat();
        }

        internal TextBoxFormat CreateTextBoxFormat()
        {
            return new TextBoxFormat();
        }
        /// <summary>
        /// Creates a MailMerger instance
        /// </summary>
        /// <returns>Returns TextBoxList type object</returns>

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal TextBoxList c_OB2()
        {
            return new TextBoxList(this);
        }
#endif
		
		internal ListFormat CreateListFormat( Paragraph ownerParagraph )
		{
			return new ListFormat( ownerParagraph );
		}

        /// <summary>
        /// Only paragraphs with no style name get "Normal". The style is created on demand if it is
        /// missing.
        /// </summary>
        internal void _SetDefaultStyle(Paragraph par)
        {
            if (par.StyleName == null)
            {
                if (Styles.FindByName(NormalStyleName) == null)
                {
                    _AddStyle(StyleType.ParagraphStyle, NormalStyleName);
                }
                par.ApplyStyle(NormalStyleName);
            }
        }

        /// <summary>
        /// Does nothing unless this document has drawing data. Otherwise it ensures the target has
        /// drawing data and renumbers the item's shape id through the shared _shapeId counter. The
        /// counter is incremented after each item, even when the update was skipped.
        /// </summary>
        internal void _EnsureShapeID(WordDocument newDoc, ParagraphItem paraItem)
        {
            if (c_QWW != null)
            {
                if (newDoc._drawingData == null) newDoc._drawingData = new c_D8A();
                if (paraItem != null)
                {
                    if (paraItem is Picture)
                    {
                        _UpdatePictureShapeId(newDoc, paraItem as Picture);
                    }
                    else if (paraItem is TextBox)
                    {
                        _UpdateTextBoxShapeId(newDoc, paraItem as TextBox);
                    }
                    else if (paraItem is ShapeObject)
                    {
                        _UpdateShapeObjectShapeId(newDoc, paraItem as ShapeObject);
                    }
                    _shapeId++;
                }
            }
        }

		internal string _GetPasswrod()
		{
			return c_HNL;
		}
        
        internal void _SetWatermarkType(WatermarkType type)
        {
            _ResetHeaderWatermarkFlags();
            // Any real watermark needs drawing data, so it is created on demand.
            if (type != WatermarkType.NoWatermark && _drawingData == null)
                _drawingData = new c_D8A();
            if (type == WatermarkType.PictureWatermark)
            {
                _watermark = new PictureWatermark(this);
            }
            else if (type == WatermarkType.TextWatermark)
            {
                _watermark = new TextWatermark(this);
            }
            else
            {
                _watermark = new Watermark(this, type);
            }
        }

        internal void _SetBackgroundType()
        {
            if (_drawingData != null)
               _background = new Background(this);
        }

		internal bool _ExistList()
		{
			if ( c_SRX.Count > 0 )
				return true;
			else
				return false;
		}

        private void _InitializeWordDocument()
        {
            _mailMerge = new MailMerge(this);
            _viewSetup = new ViewSetup(this);
            _documentOptions = new DocumentPropertiesRecord();
            c_BFR = new SectionCollection(this);
            c_YGZ = new StyleCollection(this);
            c_SRX = new ListStyleCollection(this);
            _listOverrides = new c_KWA(this);
            _textBoxes = new TextBoxCollection(this);
            _watermark = new Watermark(this, WatermarkType.NoWatermark);
            _background = new Background(BackgroundType.NoBackground);
            if (c_JJX == null)
                c_JJX = new BuiltinDocumentProperties();
            if (c_EJX == null)
                c_EJX = new CustomDocumentProperties();

        }

        private void _EnsureDefaultsListStyles()
        {
            ListStyle listStyleN = new ListStyle(this, ListType.Numbered);
            listStyleN.Name = c_F71;
            listStyleN.ListType = ListType.Numbered;
            c_SRX.Add(listStyleN);

            ListStyle listStyleM = new ListStyle(this, ListType.Bulleted);
            listStyleM.Name = c_E71;
            listStyleM.ListType = ListType.Bulleted;
            c_SRX.Add(listStyleM);
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private const string NormalStyleName = "Normal";
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal const string c_E71 = "Bulleted";
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal const string c_F71 = "Numbered";
#endif

        /// <summary>
        /// Copies the bytes into a new array so the two documents never share a buffer. A null
        /// source leaves the destination unchanged instead of clearing it.
        /// </summary>
        private void _CloneByteData(byte[] srcData, ref byte[] desData)
        {
            if (srcData != null)
            {
                desData = new byte[srcData.Length];
                srcData.CopyTo(desData, 0);
            }
        }

        private void _UpdatePictureShapeId(WordDocument newDoc, Picture picture)
        {
            int oldId = picture.c_SZW;
            if (!_IsShapeOfType(c_BAB.ZC, oldId))
                return;
            StoryType containerType = picture.c_AZW ? StoryType.C : StoryType.A;
            _shapeId = c_QWW.c_BC2(newDoc, containerType, oldId, _shapeId);
            // -1 from c_BC2 means no new id was assigned, so the stored id is kept. _shapeId stays
            // -1 until the next update overwrites it.
            if (_shapeId != -1)
                picture.c_SZW = _shapeId;
        }

        private void _UpdateTextBoxShapeId(WordDocument newDoc, TextBox textBox)
        {
            int oldId = textBox.TextBoxFormat.c_CC2;
            if (!_IsShapeOfType(c_BAB.UE, oldId))
                return;
            StoryType containerType = textBox.TextBoxFormat.IsInHeaderFooter ? StoryType.C : StoryType.A;
            _shapeId = c_QWW.c_BC2(newDoc, containerType, oldId, _shapeId);
            if (_shapeId != -1)
                textBox.TextBoxFormat.c_CC2 = _shapeId;
        }

        private void _UpdateShapeObjectShapeId(WordDocument newDoc, ShapeObject shape)
        {
            int oldId = shape.ShapeAddress.ShapeId;
            StoryType containerType = shape.IsInHeaderFooter ? StoryType.C : StoryType.A;
            _shapeId = c_QWW.c_BC2(newDoc, containerType, oldId, _shapeId);
            if (_shapeId != -1)
                shape.ShapeAddress.ShapeId = _shapeId;
        }

        /// <summary>
        /// An id that is not in the drawing table sets _shapeId to -1 as a side effect and returns
        /// false. An id whose entry is not a ShapeContainerRecord counts as a match.
        /// </summary>
        private bool _IsShapeOfType(c_BAB shapeType, int shapeId)
        {
            if (c_QWW.ShapesById.ContainsKey(shapeId))
            {
                ShapeContainerRecord shape = c_QWW.ShapesById[shapeId] as ShapeContainerRecord;
                if (shape == null || shape.c_K0W.c_GXA == shapeType)
                    return true;
            }
            _shapeId = -1;
            return false;
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_LU1()
        {
            c_K1A.SetStoreValue("styles", Styles);
            c_K1A.SetStoreValue("liststyles", c_SRX);
            c_K1A.SetStoreValue("sections", Sections);
            c_K1A.SetStoreValue("view-setup", ViewSetup);
            c_K1A.SetStoreValue("builtin-properties", BuiltinDocumentProperties);
            c_K1A.SetStoreValue("custom-properties", CustomDocumentProperties);
            c_K1A.SetStoreValue("list-overrides", ListOverrides);
            c_K1A.SetStoreValue("background", Background);
            c_K1A.SetStoreValue("watermark", Watermark);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            if (Macros != null)
                writer.WriteBase64("macros", Macros);
            if  (c_L5W!= null)
                writer.WriteBase64("macros-commands", c_L5W);
            if (ObjectPool != null)
                writer.WriteBase64("object-pool", ObjectPool);
            // The drawing data is serialized into two byte blocks for the writer. The temporary
            // arrays are cleared afterwards so they do not outlive the call.
            if (_drawingData != null)
            {
                MemoryStream drawingDataStream = new MemoryStream();
                _drawingData.c_SC2(drawingDataStream);
                _escherData = drawingDataStream.ToArray();
                writer.WriteBase64("escher-data", _escherData);
                drawingDataStream.Close();

                MemoryStream drawingcontainersStream = new MemoryStream();
                _drawingData.c_VC2(drawingcontainersStream);
                _escherContainers = drawingcontainersStream.ToArray();
                writer.WriteBase64("escher-containers", _escherContainers);
                drawingcontainersStream.Close();

                drawingDataStream = null;
                drawingcontainersStream = null;
                _escherData = null;
                _escherContainers = null;
            }

            if (_documentOptions != null)
            {
                MemoryStream dopStream = new MemoryStream();
                _documentOptions.c_FOB(dopStream);

                byte[] dopData = dopStream.ToArray();
                writer.WriteBase64("dop-internal", dopData);
            }
            // Proofing data is written only when both the grammar and spelling parts are present.
            if(_proofingData!=null&& c_P5W.c_W8Y!=null &&c_P5W.c_X8Y!=null )
            {
                writer.WriteBase64("grammar-data", c_P5W.c_W8Y);
                writer.WriteBase64("spelling-data", c_P5W.c_X8Y);
            }
        }
#endif

        /// <summary>
        /// Called once per entry. Escher data and containers arrive as separate entries, and
        /// drawing data is rebuilt only once both have been seen. The buffers are then cleared for
        /// the next pair.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override bool c_JU1(INodeXmlReader reader)
        {
            if (reader.LocalName == "macros")
                Macros = reader.ReadBase64();
            if (reader.LocalName == "macros-commands")
                c_L5W = reader.ReadBase64();
            if (reader.LocalName == "object-pool")
                ObjectPool = reader.ReadBase64();
            if (reader.LocalName == "escher-containers")
                _escherContainers = reader.ReadBase64();
            if (reader.LocalName == "escher-data")
                _escherData = reader.ReadBase64();
            if (_escherData != null && _escherContainers!=null)
            {
                MemoryStream drawingDataStream = new MemoryStream(_escherData, 0, _escherData.Length);
                MemoryStream drawingcontainersStream = new MemoryStream(_escherContainers, 0, _escherContainers.Length);
                _drawingData = new c_D8A(drawingcontainersStream, drawingDataStream, 0, (int)drawingcontainersStream.Length);
                drawingDataStream.Close();
                drawingcontainersStream.Close();
                drawingDataStream = null;
                drawingcontainersStream = null;
                _escherData = null;
                _escherContainers = null;
            }
            if (reader.LocalName == "dop-internal")
            {
                byte[] dopData = reader.ReadBase64();
                MemoryStream dopStream = new MemoryStream(dopData);
                _documentOptions = new DocumentPropertiesRecord(dopStream, 0, (int)dopStream.Length, false);
                _properties = null;
                dopStream.Close();
                dopStream = null;
                dopData = null;
            }
            // A proofing object is created on the first entry of any kind, so after reading it is
            // never null.
            if (_proofingData == null) _proofingData = new c_KBB();
            if (reader.LocalName == "grammar-data")
                _proofingData.c_W8Y = reader.ReadBase64();
            if (reader.LocalName == "spelling-data")
                _proofingData.c_X8Y = reader.ReadBase64();
            

            return base.c_JU1(reader);

        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (_standardAsciiFont != null)
                writer.WriteAttribute("StandardAscii", _standardAsciiFont);
            if (_standardFarEastFont != null)
                writer.WriteAttribute("StandardFarEast", _standardFarEastFont);
            if (_standardNonFarEastFont != null)
                writer.WriteAttribute("StandardNonFarEast", _standardNonFarEastFont);
            // Only the watermark type is stored. On read, _SetWatermarkType rebuilds an empty
            // watermark of that type, and other watermark settings are not part of this record.
            if (_watermark != null && _watermark.Type != WatermarkType.NoWatermark)
                writer.WriteAttribute("WatermarkType", _watermark.Type);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("StandardAscii"))
                _standardAsciiFont = reader.c_YHE("StandardAscii");
            if (reader.HasAttribute("StandardFarEast"))
                _standardFarEastFont = reader.c_YHE("StandardFarEast");
            if (reader.HasAttribute("StandardNonFarEast"))
                _standardNonFarEastFont = reader.c_YHE("StandardNonFarEast"); 
            if (reader.HasAttribute("WatermarkType"))
            {
                WatermarkType type = (WatermarkType)reader.ReadEnum("WatermarkType", typeof(WatermarkType));
                _SetWatermarkType(type);
            }

        }
#endif

        #endregion

        #region XML representation functions

        /// <summary>
        /// Clears the watermark flag on the three headers of every section before a watermark is
        /// replaced, so no header still carries the old one.
        /// </summary>
        private void _ResetHeaderWatermarkFlags()
        {
            foreach (Section section in Sections)
            {
                section.HeadersFooters.EvenHeader.c_MUW = false;
                section.HeadersFooters.OddHeader.c_MUW = false;
                section.HeadersFooters.FirstPageHeader.c_MUW = false;
            }
        }
        
		private void _SetProtectedForForms( ProtectionType type )
		{
			if ( type == ProtectionType.AllowOnlyFormFields )
			{
				foreach ( Section section in Sections )
				{
					section.ProtectedForForms = true;
				}
			}
		}
        #endregion XML representation functions

        #region "DOC varaiables"
        private List<Stream> _binaryStreams;
        private List<Stream> _dataStreams;
        private List<Stream> _headerStreams;
        private List<Stream> _footnoteStreams;
        private List<Stream> _annotationStreams;
        private List<Stream> _endnoteStreams;
        #endregion "DOC varaiables"


        #region doc functions
        private byte[] _extraBytes;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_N0W = false;
#endif
        #endregion"doc functions"



        #region "private varaibles"
        private bool _encrypted;
        private bool _updateFields;
        private bool _xmlFlag;
        private bool _optionFlag;
        private bool _replaceFirst;

        #endregion"private varaibles"

        #region "rtf specific variables"
        private bool _isClosing = false;
        #endregion "rtf specific variables"

        #region "doc varaibles"
        private bool _HasRevisions()
        {
            if (c_BFR == null || c_BFR.Count == 0)
            {
                return false;
            }
            foreach (Section sec in c_BFR)
            {
                if (sec.HasTrackedChanges())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region "rtf variables"
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_ZFN()
        {
            return false;
        }
#endif

        #endregion
        #region "Private functions"

        /// <summary>
        /// Rejects paths of 260 characters or more, and directory parts of 248 or more, with
        /// PathTooLongException.
        /// </summary>
        private static void _CheckPathLength(string path)
        {
            bool needNewLine = false;
            if (path.Length >= 260)
            {
                needNewLine = true;
            }
            else
            {
                string filePath = System.IO.Path.GetDirectoryName(path);
                if (filePath.Length >= 248)
                    needNewLine = true;
            }
            if (needNewLine)
                throw new System.IO.PathTooLongException("The file name is too long. The fully qualified file name must be less than 260 characters and the directory name must be less than 248 characters");
        }
        
		private byte[] _GetBackgroundPictureData()
		{
			if (_background.Type == BackgroundType.Picture)
			{
				return _background.Picture;
			}
			return null;
		}
		
		/// <summary>
		/// Setting picture data always switches the background type to Picture, even for a null
		/// array.
		/// </summary>
		private void _SetBackgroundPictureData(byte[] pictureData)
		{
            _background.Picture = pictureData;
			_background.Type = BackgroundType.Picture;
		}
        #endregion"Private functions"
	}
}
