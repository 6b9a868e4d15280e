/*
 * Reads parts of an Office Open XML Word package into the WordDocument held in c_Document:
 * extended, core and custom document properties, settings, and the styles part. Each internal Read
 * method passes its stream, the expected root element name and a node handler to ReadXmlPart. The
 * handlers switch on each element's local name and write values onto the document. Styles are read
 * in one pass. A basedOn or link reference whose target is not yet known is parked in a delayed
 * map and resolved after the pass, and then list numbering is attached to paragraph styles. Most
 * helper maps and stacks are created lazily by properties on first access.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Text;

namespace ComponentPro.Word
{
	/// <summary>
	/// Reads the parts of an Office 2007 Microsoft Word document into a document.
	/// </summary>
    internal partial class XmlSaver
	{
		#region Consts

        /// <summary>
        /// WordprocessingML element local names that the reading code can match against
        /// XmlTextReader.LocalName.
        /// </summary>
        private const string c_DocumentNode = "document";
        private const string c_BodyNode = "body";
        private const string c_ParagraphNode = "p";
        private const string c_TableNode = "tbl";
        private const string c_SectionPropertyNode = "sectPr";
        private const string c_RunNode = "r";
        private const string c_TextNode = "t";
        private const string c_PictureNode = "drawing";
        private const string c_HyperlinkNode = "hyperlink";
        private const string c_BookmarkStartNode = "bookmarkStart";
        private const string c_BookmarkEndNode = "bookmarkEnd";
        private const string c_CommentNode = "comment";
        private const string c_RangeStartNode = "commentRangeStart";
        private const string c_RangeEndNode = "commentRangeEnd";
        private const string c_ReferenceNode = "commentReference";

        /// <summary>
        /// Values of a style element's type attribute. CloseStyleDefinition lowercases the
        /// attribute before comparing, so "Paragraph" and "paragraph" both match. Numbering styles
        /// are handled apart from the other three kinds.
        /// </summary>
        private const string c_ParagraphStyle = "paragraph";
        private const string c_CharacterStyle = "character";
        private const string c_TableStyle = "table";
        private const string c_ListStyle = "numbering";

        private const int c_DefaultLineSpacingLine = 6;
        private const int c_DefaultLineSpacingLineRule = 3;

		#endregion

		#region Fields

        /// <summary>
        /// The document that every handler writes into. It is set once by the constructor.
        /// </summary>
        private WordDocument c_Document;

        /// <summary>
        /// c_OriginalRunProperties is rebuilt for each rPrDefault element and then becomes the
        /// document's default character format.
        /// </summary>
        private CharacterFormat c_InitalRunProperties, c_OriginalRunProperties;
        /// <summary>
        /// Rebuilt for each pPrDefault element and then assigned as the document's default
        /// paragraph format.
        /// </summary>
        private ParagraphFormat c_OriginalParagraphProperties;

        private Dictionary<string, DictionaryEntry> c_StylesInfoMap;
        private Dictionary<string, bool> c_LockedStylesMap;
        private Dictionary<string, string> c_StyleNamesMap;

        /// <summary>
        /// Only the lazy c_PreloadedStyles property creates this map.
        /// </summary>
        private Dictionary<string, Dictionary<string, DictionaryEntry>> c_PreloadedStylesMap;

        /// <summary>
        /// Maps a numbering id to a list style name. c_PostProcessStylesWithDelayedNoStyleBasedon
        /// uses it to turn a numId from a numbering style into the list style to apply.
        /// </summary>
        private Dictionary<string, string> c_CataloguedStylesMap;
        /// <summary>
        /// Created on demand by c_DelayedNoStyleBasedOnList.
        /// </summary>
        private Dictionary<string, string> c_DelayedNoStyleBasedOnMap;
        private Dictionary<string, string> c_StyleAliasesMap;
        /// <summary>
        /// Maps the styleId of a numbering-type style to the numId value found under it. It is
        /// filled by c_GetListStyles.
        /// </summary>
        private Dictionary<string, string> c_SavedListMap;
        /// <summary>
        /// Maps a style name to the styleId of a basedOn target that could not be resolved when the
        /// basedOn element was read. The map is replayed after the whole styles part has been read.
        /// </summary>
        private Dictionary<string, string> c_DelayedInheritMap;

        private bool c_SavingPicture;

        private List<DictionaryEntry> c_ParagraphStyles;
        private List<DictionaryEntry> c_CharacterStyles;

        private string c_CurrentText;
        private string c_CurrentValue;
        private float c_CurrentSize;

        /// <summary>
        /// Nested fields push onto this stack. The current field is the top entry.
        /// </summary>
        private Stack<WordField> c_FieldStack;

        private BookmarkStart c_CurrentBookmarkStart;

        private CommentMark c_CurrentCommentMark;

        private Dictionary<string, ComponentPro.Word.Comment> c_CommentsDictionary;

        /// <summary>
        /// Nested comments push onto this stack. The current comment is the top entry.
        /// </summary>
        private Stack<ComponentPro.Word.Comment> c_CommentsStack;

        /// <summary>
        /// Set once a displayBackgroundShape setting is seen. ReadSettings checks it after the
        /// settings pass, and nothing here resets it.
        /// </summary>
        private bool c_HaveBackground;
        private bool c_PostProcessSettings;
        /// <summary>
        /// True only while ReadStyles is running, so other handlers can tell that they are being
        /// called for style content.
        /// </summary>
        private bool c_ReadingStyles;

        private Dictionary<string, Picture> c_CachedPictures;

        private ProcessNodeSelectAction c_ReadLayoutActionDelegate;

        /// <summary>
        /// Maps a style name to a link styleId that was not yet mapped to a name when the link
        /// element was read.
        /// </summary>
        private Dictionary<string, string> c_DelayedLinkMap;

        private bool c_LegacyFramesPresentThatRequireFixing;
        private bool c_PostProcessStyles;
        private bool c_StateFlag1;
        private bool c_StateFlag2;

		#endregion

		#region Properties

        /// <summary>
        /// Lazily created map. Each property of this kind builds its backing field on the first get
        /// and returns the same instance afterwards.
        /// </summary>
        private Dictionary<string, DictionaryEntry> c_StylesInfo
        {
            get
            {
                if (c_StylesInfoMap == null)
                {
                    c_StylesInfoMap = new Dictionary<string, DictionaryEntry>();
                }
                return c_StylesInfoMap;
            }
        }

        private Dictionary<string, bool> c_LockedStyles
        {
            get
            {
                if (c_LockedStylesMap == null)
                {
                    c_LockedStylesMap = new Dictionary<string, bool>();
                }
                return c_LockedStylesMap;
            }
        }

        private Dictionary<string, string> c_StyleNames
        {
            get
            {
                if (c_StyleNamesMap == null)
                {
                    c_StyleNamesMap = new Dictionary<string, string>();
                }
                return c_StyleNamesMap;
            }
        }

        private Dictionary<string, Dictionary<string, DictionaryEntry>> c_PreloadedStyles
        {
            get
            {
                if (c_PreloadedStylesMap == null)
                {
                    c_PreloadedStylesMap = new Dictionary<string, Dictionary<string, DictionaryEntry>>();
                }
                return c_PreloadedStylesMap;
            }
        }

        /// <summary>
        /// Builds a new list and loads paragraph styles when the field is null and also when it is
        /// empty. Because of that, a document with no paragraph styles triggers a reload on every
        /// access. The list is stored in the field before c_LoadAvailableStyles(true) runs.
        /// </summary>
        private List<DictionaryEntry> c_AvailableParagraphStyles
        {
            get
            {
                if (c_ParagraphStyles == null || c_ParagraphStyles.Count == 0)
                {
                    c_ParagraphStyles = new List<DictionaryEntry>();
                    c_LoadAvailableStyles(true);
                }

                return c_ParagraphStyles;
            }
        }
        /// <summary>
        /// Unlike the paragraph list, this list is loaded only when the field is null, so an empty
        /// result is kept and not reloaded.
        /// </summary>
        private List<DictionaryEntry> c_AvailableCharacterStyles
        {
            get
            {
                if (c_CharacterStyles == null)
                {
                    c_CharacterStyles = new List<DictionaryEntry>();
                    c_LoadAvailableStyles(false);
                }
                return c_CharacterStyles;
            }
        }

        /// <summary>
        /// The first access creates the map and calls c_LoadCataloguedStyles to fill it. Later
        /// accesses return the filled map without loading it again.
        /// </summary>
        private Dictionary<string, string> c_CataloguedStyles
        {
            get
            {
                if (c_CataloguedStylesMap == null)
                {
                    c_CataloguedStylesMap = new Dictionary<string, string>();
                    c_LoadCataloguedStyles();
                }
                return c_CataloguedStylesMap;
            }
        }

        private Dictionary<string, string> c_DelayedNoStyleBasedOnList
        {
            get
            {
                if (c_DelayedNoStyleBasedOnMap == null)
                {
                    c_DelayedNoStyleBasedOnMap = new Dictionary<string, string>();
                }

                return c_DelayedNoStyleBasedOnMap;
            }
        }

        private Dictionary<string, string> c_StyleAliases
        {
            get
            {
                if (c_StyleAliasesMap == null)
                {
                    c_StyleAliasesMap = new Dictionary<string, string>();
                }
                return c_StyleAliasesMap;
            }
        }

        private Dictionary<string, string> c_SavedList
        {
            get
            {
                if (c_SavedListMap == null)
                {
                    c_SavedListMap = new Dictionary<string, string>();
                }

                return c_SavedListMap;
            }
        }

        private Dictionary<string, string> c_DelayedInheritList
        {
            get
            {
                if (c_DelayedInheritMap == null)
                {
                    c_DelayedInheritMap = new Dictionary<string, string>();
                }

                return c_DelayedInheritMap;
            }
        }

        private Stack<WordField> c_FieldStack1
        {
            get
            {
                if (c_FieldStack == null)
                {
                    c_FieldStack = new Stack<WordField>();
                }
                return c_FieldStack;
            }
        }

        /// <summary>
        /// Returns the innermost open field. It returns null when no field has been pushed, and it
        /// never creates the stack.
        /// </summary>
        private WordField c_CurrentField
        {
            get
            {
                if (c_FieldStack == null || c_FieldStack.Count == 0)
                {
                    return null;
                }
                else
                {
                    return c_FieldStack.Peek();
                }
            }
        }

        /// <summary>
        /// The first access calls c_ReadComments, and the getter then returns whatever that call
        /// left in c_CommentsDictionary.
        /// </summary>
        private Dictionary<string, ComponentPro.Word.Comment> c_Comments
        {
            get
            {
                if (c_CommentsDictionary == null)
                {
                    c_ReadComments();
                }
                return c_CommentsDictionary;
            }
        }

        private Stack<ComponentPro.Word.Comment> c_CommentsStack1
        {
            get
            {
                if (c_CommentsStack == null)
                {
                    c_CommentsStack = new Stack<ComponentPro.Word.Comment>();
                }
                return c_CommentsStack;
            }
        }

        /// <summary>
        /// Returns the innermost open comment, or null when the stack is missing or empty, without
        /// creating the stack.
        /// </summary>
        private ComponentPro.Word.Comment c_CurrentComment
        {
            get
            {
                if (c_CommentsStack == null || c_CommentsStack.Count == 0)
                {
                    return null;
                }
                else
                {
                    return c_CommentsStack.Peek();
                }
            }
        }

        private Dictionary<string, Picture> c_PicturesDictionary
        {
            get
            {
                if (c_CachedPictures == null)
                {
                    c_CachedPictures = new Dictionary<string, Picture>();
                }
                return c_CachedPictures;
            }
        }

        /// <summary>
        /// Maps a styleId to a style display name. It is the document's own c_RelIdCollection, so
        /// entries added while reading styles stay with the document after this reader is gone.
        /// </summary>
        private Dictionary<string, string> c_AvailableStyles
        {
            get
            {
                return c_Document.c_RelIdCollection;
            }
        }

        private Dictionary<string, string> c_DelayedLinkList
        {
            get
            {
                if (c_DelayedLinkMap == null)
                    c_DelayedLinkMap = new Dictionary<string, string>();

                return c_DelayedLinkMap;
            }
        }

		#endregion

        private XmlDocument c_ScratchDocument = new XmlDocument();
        private string c_PendingText = "";
        private FieldCharType c_PendingFieldCharType = FieldCharType.Unknown;
        private StringBuilder c_TextBuffer = new StringBuilder();
        private int c_PendingIndex = -1;

        /// <summary>
        /// Only stores the target document. Each Read method can then be called separately for its
        /// part.
        /// </summary>
        internal XmlSaver(WordDocument doc)
        {
            this.c_Document = doc;
        }

        internal void ReadExtendedProperties(Stream stream)
        {
            // The root of the extended properties part is named "Properties", and each of its
            // nodes is handled by closeDataRecorder.
            ReadXmlPart(stream, "Properties", new ReadNodeAction(closeDataRecorder));
        }

        internal void ReadCoreProperties(Stream stream)
        {
            ReadXmlPart(stream, "coreProperties", new ReadNodeAction(CloseCoreDocumentProperties));
        }

        internal void ReadCustomProperties(Stream stream)
        {
            // The custom properties part also has a "Properties" root, but its nodes go to
            // closeCustomerProperty.
            ReadXmlPart(stream, "Properties", new ReadNodeAction(closeCustomerProperty));

        }

        /// <summary>
        /// Handles one element of the extended properties part. reader.ReadString consumes the
        /// element's text, and the element name then chooses which BuiltinDocumentProperties member
        /// receives it. Unknown names are ignored.
        /// </summary>
        private void closeDataRecorder(XmlTextReader reader, INode node)
        {
            string nodeName = reader.LocalName;
            string strResult = reader.ReadString();
            BuiltinDocumentProperties prop = c_Document.BuiltinDocumentProperties;

            // Empty text leaves the property at its previous value.
            if (strResult == string.Empty)
            {
                return;
            }
            switch (nodeName)
            {
                case "Template":
                    prop.Template = strResult;
                    break;
                case "TotalTime":
                    // Commas are removed before the value is parsed as a float and rounded to
                    // whole minutes. For example, "1,234" becomes 1234 minutes. Math.Round rounds
                    // halves to even, so "12.5" gives 12 minutes and "13.5" gives 14.
                    strResult = strResult.Replace(",", string.Empty);

                    prop.TotalEditingTime = TimeSpan.FromMinutes(
                        Math.Round(XmlConvert.ToSingle(strResult)));
                    break;
                case "Pages":
                    // The count elements are parsed with the invariant culture. Text that is not
                    // an integer throws FormatException.
                    prop.SetPropertyValue(BuiltinDocumentPropertyCode.PageCount,
                        int.Parse(strResult, CultureInfo.InvariantCulture));
                    break;
                case "Words":
                    prop.SetPropertyValue(BuiltinDocumentPropertyCode.WordCount,
                        int.Parse(strResult, CultureInfo.InvariantCulture));
                    break;
                case "Characters":
                    prop.SetPropertyValue(BuiltinDocumentPropertyCode.CharacterCount,
                        int.Parse(strResult, CultureInfo.InvariantCulture));
                    break;
                case "Application":
                    prop.ApplicationName = strResult;
                    break;
                case "DocSecurity":
                    prop.DocSecurity = int.Parse(strResult, CultureInfo.InvariantCulture);
                    break;
                case "Lines":
                    prop.SetPropertyValue(
                        BuiltinDocumentPropertyCode2007.LineCount, 
                        int.Parse(strResult, CultureInfo.InvariantCulture));
                    break;
                case "Paragraphs":
                    prop.SetPropertyValue(
                        BuiltinDocumentPropertyCode2007.ParagraphCount,
                        int.Parse(strResult, CultureInfo.InvariantCulture));
                    break;
                case "Company":
                    prop.Company = strResult;
                    break;
                case "Manager":
                    prop.Manager = strResult;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles one element of the core properties part, switching on its local name so that any
        /// Dublin Core prefix is ignored. Empty text is skipped.
        /// </summary>
        private void CloseCoreDocumentProperties(XmlTextReader reader, INode node)
        {
            string nodeName = reader.LocalName;
            string strResult = reader.ReadString();
            BuiltinDocumentProperties prop = c_Document.BuiltinDocumentProperties;

            if (strResult == string.Empty)
            {
                return;
            }
            switch (nodeName)
            {
                case "title":
                    prop.Title = strResult;
                    break;
                case "subject":
                    prop.Subject = strResult;
                    break;
                case "creator":
                    prop.Author = strResult;
                    break;
                case "keywords":
                    prop.Keywords = strResult;
                    break;
                case "description":
                    prop.Comments = strResult;
                    break;
                case "lastModifiedBy":
                    prop.LastAuthor = strResult;
                    break;
                case "revision":
                    prop.RevisionNumber = strResult;
                    break;
                case "created":
                    // XmlConvert.ToDateTime reads the W3C date-time form used in this part. Any
                    // other form throws FormatException.
                    prop.CreateDate = XmlConvert.ToDateTime(strResult);
                    break;
                case "modified":
                    prop.LastSaveDate = XmlConvert.ToDateTime(strResult);
                    break;
                case "category":
                    prop.Category = strResult;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Handles a custom property element. It accepts only an element named "property" and
        /// throws XmlException for any other name.
        /// </summary>
        private void closeCustomerProperty(XmlTextReader reader, INode node)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (reader.LocalName != "property")
            {
                throw new XmlException("Unexpected xml tag " + reader.LocalName);
            }
            // An empty property element has no value to read.
            if (reader.IsEmptyElement)
            {
                return;
            }

            DocumentProperty prop = null;
            string propName = null;

            // The loop keeps calling reader.Read until the stream ends, so one call walks every
            // remaining node of the part. Each property element updates propName. Each text node
            // that follows then adds a DocumentProperty with the latest name and the text as its
            // value, whatever child element holds that text.
            do
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "property")
                {
                    if (reader.MoveToAttribute("name"))
                    {
                        propName = reader.Value;
                    }
                    // The pid value is parsed with the invariant culture, and the result is not
                    // stored. A non-numeric pid throws FormatException.
                    if (reader.MoveToAttribute("pid"))
                    {
                        int.Parse(reader.Value, CultureInfo.InvariantCulture);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Text &&
                    propName != null)
                {
                    prop = new DocumentProperty(propName, reader.Value);
                    c_Document.CustomDocumentProperties.PropertyTable.Add(prop.Name, prop);
                }
            } while (reader.Read());
        }

        /// <summary>
        /// Reads the settings part. If no displayBackgroundShape element was seen, the document
        /// background is then set to NoBackground.
        /// </summary>
        internal void ReadSettings(Stream stream)
        {
            ReadXmlPart(stream, "settings", new ReadNodeAction(closeSetting));

            if (!c_HaveBackground)
            {
                c_Document.Background.Type = BackgroundType.NoBackground;
            }
        }

        /// <summary>
        /// Handles one element of the settings part. Known settings are mapped onto the document,
        /// and a group of complex elements is read through and dropped. Any other element is read
        /// as a generic XmlNode and kept in UnknownSettings, except whitespace and w14:docId.
        /// </summary>
        private void closeSetting(XmlTextReader reader, INode node)
        {
            string nodeName = reader.LocalName;

            switch (nodeName)
            {
                case "evenAndOddHeaders":
                    // Only the first section's page setup receives the odd and even pages flag. It
                    // is skipped when the document has no sections yet.
                    if (c_Document.Sections.Count != 0)
                    {
                        c_Document.Sections[0].PageSetup.DifferentOddAndEvenPages = true;
                    }
                    return;
                case "zoom":
                    // The percent attribute must be an integer in invariant form. If it is
                    // missing, the zoom stays unchanged.
                    string zoomPercentstr = reader.GetAttribute("percent", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (zoomPercentstr != null)
                    {
                        c_Document.ViewSetup.ZoomPercent = int.Parse(zoomPercentstr,
                            NumberStyles.Integer, CultureInfo.InvariantCulture);
                    }
                    return;
                case "view":
                    closeView(reader);
                    return;
                case "defaultTabStop":
                    // The same default tab width goes to every section that exists at this point.
                    // Sections added later do not receive it.
                    foreach (Section section in c_Document.Sections)
                    {
                        section.PageSetup.DefaultTabWidth =
                            closeNumberHelper(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    }
                    break;
                case "mirrorMargins":
                    c_Document.DocumentSettings.IsMirrorMargins = true;
                    return;
                case "hdrShapeDefaults":
                case "footnotePr":
                case "endnotePr":
                case "rsids":
                case "mathPr":
                case "themeFontLang":
                case "clrSchemeMapping":
                case "shapeDefaults":
                    // These elements are passed to CloseNodeGeneric and the returned node is
                    // discarded, so they do not reach UnknownSettings.
                    CloseNodeGeneric(reader);
                    return;
                case "displayBackgroundShape":
                    c_HaveBackground = true;
                    return;
                case "documentProtection":
                    closeDocumentProtection(reader);
                    return;
                case "doNotDisplayPageBoundaries":
                    c_Document.DocumentSettings.HidePageEdge = true;
                    return;
                case "docVars":
                    closeDocVars(reader);
                    return;
                case "trackRevisions":
                    c_Document.TrackChanges = true;
                    return;
                // This setting is passed over without any action.
                case "uiCompat97To2003":
                    break;
                default:
                    XmlNode xmlNode = CloseNodeGeneric(reader);
                    if (xmlNode.NodeType != XmlNodeType.Whitespace &&
                        xmlNode.Name != "w14:docId")
                    {
                        c_Document.UnknownSettings.Add(xmlNode);
                    }

                    break;
            }
        }

        /// <summary>
        /// Adds each document variable that has both a non-empty name and a non-empty val to the
        /// document's variable table. It reads node by node until it reaches a node named docVars,
        /// which is the closing tag.
        /// </summary>
        private void closeDocVars(XmlTextReader reader)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }
            // Steps past the docVars start tag so that the first pass of the loop looks at the
            // first child or at whitespace.
            reader.Read();
            do
            {
                string varName = reader.GetAttribute("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                string varVal = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                // Whitespace and end-tag nodes have no attributes, so GetAttribute returns null
                // for them and this check skips them.
                if (!string.IsNullOrEmpty(varName) && !string.IsNullOrEmpty(varVal))
                {
                    c_Document.Variables.VariableTable.Add(varName, varVal);
                }

                reader.Read();
            }
            while (reader.LocalName != "docVars");
        }

        /// <summary>
        /// Sets the protection type from the edit attribute. Only comments, forms and
        /// trackedChanges are mapped, and a missing, empty or other value leaves ProtectionType
        /// unchanged.
        /// </summary>
        private void closeDocumentProtection(XmlTextReader reader)
        {
            string attVal = reader.GetAttribute("edit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (attVal == null || attVal == string.Empty)
            {
                return;
            }
            switch (attVal)
            {
                case "comments":
                    c_Document.ProtectionType = ProtectionType.AllowOnlyComments;
                    break;
                case "forms":
                    c_Document.ProtectionType = ProtectionType.AllowOnlyFormFields;
                    break;
                case "trackedChanges":
                    c_Document.ProtectionType = ProtectionType.AllowOnlyRevisions;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the web and outline view values change the view type. A missing attribute or any
        /// other value leaves it as it was.
        /// </summary>
        private void closeView(XmlTextReader reader)
        {
            string attVal = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            if (attVal == null)
            {
                return;
            }
            switch (attVal)
            {
                case "web":
                    c_Document.ViewSetup.DocumentViewType = DocumentLayout.WebLayout;
                    break;
                case "outline":
                    c_Document.ViewSetup.DocumentViewType = DocumentLayout.OutlineLayout;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Reads all style definitions, then resolves what could not be resolved in order. First
        /// come delayed basedOn references, then delayed links, then list numbering on paragraph
        /// styles. The two delayed passes need c_AvailableStyles to hold the styleId-to-name entry
        /// of every style, which is only true after the full pass.
        /// </summary>
        internal void ReadStyles(Stream stream)
        {
            c_ReadingStyles = true;

            ReadXmlPart(stream, "styles", new ReadNodeAction(CloseStyle));

            c_PostProcessBasedOnDependencies();
            c_PostProcessLinkedStyles();
            c_PostProcessStylesWithDelayedNoStyleBasedon();

            c_ReadingStyles = false;
        }


        /// <summary>
        /// Sends each top-level element of the styles part to its reader. Document defaults go
        /// through ReadChildNodes, and all other elements are ignored.
        /// </summary>
        private void CloseStyle(XmlTextReader reader, INode container)
        {
            string nodeName = reader.LocalName;
            switch (nodeName)
            {
                case "docDefaults":
                    ReadChildNodes(reader, new ReadNodeAction(CloseDocumentDefaultRunProperties), container);
                    break;
                case "latentStyles":
                    CloseLatentStyles(reader);
                    break;
                case "style":
                    CloseStyleDefinition(reader);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the document-wide default run or paragraph format from an rPrDefault or
        /// pPrDefault element. ParseRunPropertiesForDocumentDefaults is called with the inner tag
        /// name before the child properties are read and with the outer tag name afterwards.
        /// </summary>
        private void CloseDocumentDefaultRunProperties(XmlTextReader reader, INode container)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            switch (reader.LocalName)
            {
                case "rPrDefault":
                    {
                        ParseRunPropertiesForDocumentDefaults(reader, "rPr");
                        // A new CharacterFormat is created for each rPrDefault, so defaults from
                        // an earlier element are not merged in.
                        c_OriginalRunProperties = new CharacterFormat(c_Document);

                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleRunProperties),
                            (FormatBase)c_OriginalRunProperties);

                        ParseRunPropertiesForDocumentDefaults(reader, "rPrDefault");

                        c_Document.DefaultCharacterFormat = c_OriginalRunProperties;
                        // The four script font names are copied to the document separately from
                        // the default format.
                        c_Document.DefaultFontAscii = c_OriginalRunProperties.FontNameAscii;
                        c_Document.DefaultFontEastAsia = c_OriginalRunProperties.FontNameEastAsia;
                        c_Document.DefaultFontHAnsi = c_OriginalRunProperties.FontNameHAnsi;
                        c_Document.DefaultFontName_CS = c_OriginalRunProperties.FontNameBidi;
                        break;
                    }
                case "pPrDefault":
                    {
                        ParseRunPropertiesForDocumentDefaults(reader, "pPr");
                        c_OriginalParagraphProperties = new ParagraphFormat(c_Document);

                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleParaProperties),
                            (FormatBase)c_OriginalParagraphProperties);

                        ParseRunPropertiesForDocumentDefaults(reader, "pPrDefault");
                        c_Document.DefaultParagraphFormat = c_OriginalParagraphProperties;
                        break;
                    }
                default:
                    break;
            }
        }

        private void CloseLatentStyles(XmlTextReader reader)
        {
            c_Document.LatentStyles = CloseNodeGeneric(reader);
        }

        /// <summary>
        /// Reads one style element. An element without attributes is stepped over by a single Read.
        /// </summary>
        private void CloseStyleDefinition(XmlTextReader reader)
        {
            if (!reader.HasAttributes)
            {
                reader.Read();
                return;
            }


            // The type attribute is lowercased before it is compared with the style type
            // constants.
            string styleType = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").ToLower();
            if (styleType == c_ListStyle)
            {
                // A numbering style is not added to Styles. Its node is read whole so that
                // c_GetListStyles can record its styleId-to-numId pair.
                XmlNode node = CloseNodeGeneric(reader);
                c_GetListStyles(node);
                return;
            }

            Style style = CreateStyleInstance(styleType);
            // Unrecognised style types produce no Style, and the reader skips to the end of the
            // style element.
            if (style == null)
            {
                SkipElement(reader, "style");
                return;
            }

            // The Name starts as the styleId. ParseStyleProperties replaces it with the display
            // name from the name element, and the style is added to the collection only after
            // that.
            style.Name = reader.GetAttribute("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            ParseStyleProperties(reader, style);
            c_Document.Styles.Add(style);
        }

        /// <summary>
        /// Maps a lowercased type value to a new style object. Numbering and any other value give
        /// null.
        /// </summary>
        private Style CreateStyleInstance(string Type)
        {
            Style style = null;

            switch (Type)
            {
                case c_CharacterStyle:
                    style = new CharacterStyle(c_Document);
                    break;
                case c_ParagraphStyle:
                    style = new ParagraphStyle(c_Document);
                    break;
                case c_TableStyle:
                    style = new TableStyle(c_Document);
                    break;
                case c_ListStyle:
                    break;
                default:
                    break;
            }

            return style;
        }

        /// <summary>
        /// Reads child elements until the reader stands on a node named "style", which is the
        /// closing tag. Each pass reads one node, skips whitespace and switches on the local name.
        /// Unknown names use continue, which in a do-while goes straight to the loop test.
        /// </summary>
        private void ParseStyleProperties(XmlTextReader reader, Style style)
        {
            string tag = string.Empty;
            bool basedOnSpecified = false;
            do
            {
                reader.Read();
                SkipWhitespaceNodes(reader);
                tag = reader.LocalName;
                switch (tag)
                {
                    case "rPr":
                        CharacterFormat charFormat = GetStyleCharFormat(style);
                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleRunProperties), (FormatBase)charFormat);
                        break;
                    case "pPr":
                        ParagraphFormat parFormat = GetStyleParagraphFormat(style);
                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleParaProperties), (FormatBase)parFormat);
                        break;
                    case "tblPr":
                        // These table elements cast the style to TableStyle.
                        CloseTableProperty(reader, ((TableStyle)style).TableProperty);
                        break;
                    case "trPr":
                        closeTableRowProperty(reader, ((TableStyle)style).RowProperty);
                        break;
                    case "tcPr":
                        closeTableCellProperty(reader, ((TableStyle)style).CellProperty);
                        break;
                    case "tblStylePr":
                        closeConditionalTableStyle(reader, style);
                        break;
                    case "basedOn":
                        string basedOnId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        basedOnSpecified = true;
                        // Delayed-map keys use the value style.Name has at this moment. After a
                        // name element this is the display name, which FindByName matches later.
                        if (!c_AvailableStyles.ContainsKey(basedOnId))
                        {
                            c_DelayedInheritList.Add(style.Name, basedOnId);
                        }
                        else
                        {
                            // The style is applied at once only when its styleId is mapped and a
                            // style with that name is already in the collection. In every other
                            // case the reference waits for c_PostProcessBasedOnDependencies.
                            IStyle targetStyle = c_Document.Styles.FindByName(c_AvailableStyles[basedOnId]);
                            if (targetStyle == null)
                            {
                                c_DelayedInheritList.Add(style.Name, basedOnId);
                            }
                            else
                            {
                                style.ApplyBaseStyle(c_AvailableStyles[basedOnId]);
                            }

                        }

                        break;
                    case "link":
                        string linkId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        // A link is resolved as soon as its styleId has a name, even if the linked
                        // style has not been created yet. Otherwise it waits for
                        // c_PostProcessLinkedStyles.
                        if (c_AvailableStyles.ContainsKey(linkId))
                        {
                            style.LinkedStyleName = c_AvailableStyles[linkId];
                        }
                        else
                        {
                            c_DelayedLinkList.Add(style.Name, linkId);
                        }
                        break;
                    case "name":
                        string styleName = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        // Records the styleId-to-name pair before Name is overwritten. If the id
                        // is already mapped, the first name is kept.
                        if (!string.IsNullOrEmpty(style.Name) &&
                            !c_AvailableStyles.ContainsKey(style.Name))
                        {
                            c_AvailableStyles.Add(style.Name, styleName);
                        }

                        style.Name = styleName;
                        setStyleBasedOnNoStyleBasedonValue(style, styleName);
                        break;
                    case "semiHidden":
                        style.IsSemiHidden = closeBoolValue(reader);
                        break;
                    case "unhideWhenUsed":
                        style.UnhideWhenUsed = closeBoolValue(reader);
                        break;
                    case "qFormat":
                        style.IsPrimaryStyle = closeBoolValue(reader);
                        break;
                    default:
                        continue;
                }
            }
            while (reader.LocalName != "style");

            // A paragraph style that has a base style name although no basedOn element was read
            // has that base removed.
            if (!basedOnSpecified && style.BaseStyleName != null &&
                style is ParagraphStyle)
            {
                style.RemoveBaseStyle();
            }
            return;
        }

        /// <summary>
        /// Records which numId a numbering-type style refers to. Nothing is recorded when the
        /// styleId attribute or the numId child's val is missing. A second style with the same
        /// styleId makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private void c_GetListStyles(XmlNode li8)
        {
            XmlAttribute att = li8.Attributes["styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
            if (att == null)
            {
                return;
            }

            string styleName = att.Value;
            att = XmlHelper.GetChildAttribute(li8, "numId", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            if (att == null)
            {
                return;
            }

            string listStyleName = att.Value;

            c_SavedList.Add(styleName, listStyleName);
        }

        /// <summary>
        /// Attaches list styles to paragraph styles through two lookups. For example, if a
        /// paragraph style's current list style has StyleId "L1", c_SavedList["L1"] is "5" and
        /// c_CataloguedStyles["5"] is "ListA", then ApplyStyle("ListA") is called. A style is left
        /// alone when any link in this chain is missing.
        /// </summary>
        private void c_PostProcessStylesWithDelayedNoStyleBasedon()
        {
            ListStyle listStyle;
            string numberId, numberStyle;
            foreach (IStyle style in c_Document.Styles)
            {
                if (!(style is ParagraphStyle))
                {
                    continue;
                }
                listStyle = (style as ParagraphStyle).ListFormat.CurrentListStyle;
                if (listStyle == null || listStyle.StyleId == null)
                {
                    continue;
                }

                if (!c_SavedList.ContainsKey(listStyle.StyleId))
                {
                    continue;
                }

                numberId = c_SavedList[listStyle.StyleId];
                // The first use of c_CataloguedStyles loads the catalogue.
                if (!c_CataloguedStyles.ContainsKey(numberId))
                {
                    continue;
                }

                numberStyle = c_CataloguedStyles[numberId];
                (style as ParagraphStyle).ListFormat.ApplyStyle(numberStyle);

            }
        }




        /// <summary>
        /// Reads borders into a paragraph style's paragraph format. Styles of any other kind, and
        /// styles without a border collection, are left unchanged.
        /// </summary>
        private void c_DelayedBorder(XmlTextReader reader, IStyle style)
        {
            ParagraphStyle paraStyle = style as ParagraphStyle;

            if (paraStyle == null)
            {
                return;
            }
            BorderCollection borders = paraStyle.ParagraphFormat.Borders;
            if (borders != null)
            {
                ReadBorders(reader, (FormatBase)borders);
            }
        }

        /// <summary>
        /// Replays delayed basedOn references once every styleId has a name. An entry is skipped if
        /// its style cannot be found by name or if its target id is still unmapped. The target
        /// style itself is not looked up here.
        /// </summary>
        private void c_PostProcessBasedOnDependencies()
        {
            if (c_DelayedInheritMap == null)
            {
                return;
            }
            Style parentStyle;
            foreach (string cur in c_DelayedInheritMap.Keys)
            {
                parentStyle = c_Document.Styles.FindByName(cur) as Style;
                if (parentStyle != null && c_AvailableStyles.ContainsKey(c_DelayedInheritMap[cur]))
                {
                    parentStyle.ApplyBaseStyle(c_AvailableStyles[c_DelayedInheritMap[cur]]);
                }
            }

        }

        /// <summary>
        /// Only a style named "Normal" gets BuiltInStyleIndex 0. Other names leave the index
        /// unchanged.
        /// </summary>
        private void setStyleBasedOnNoStyleBasedonValue(Style style, string styleName)
        {
            switch (styleName)
            {
                case "Normal":
                    style.BuiltInStyleIndex = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replays delayed links the same way. An entry is skipped if its style is not found or if
        /// its link id never received a name.
        /// </summary>
        private void c_PostProcessLinkedStyles()
        {
            if (c_DelayedLinkMap == null)
            {
                return;
            }
            Style style;
            string linkId;
            foreach (string cur in c_DelayedLinkMap.Keys)
            {
                style = c_Document.Styles.FindByName(cur) as Style;
                linkId = c_DelayedLinkMap[cur];
                if (style != null && c_AvailableStyles.ContainsKey(linkId))
                {
                    style.LinkedStyleName = c_AvailableStyles[linkId];
                }
            }
        }

        /// <summary>
        /// Returns the character format of the concrete style kind. Any type other than table or
        /// character is cast to ParagraphStyle.
        /// </summary>
        private CharacterFormat GetStyleCharFormat(Style style)
        {
            if (style.StyleType == StyleType.TableStyle)
            {
                return ((TableStyle)style).CharacterFormat;
            }
            else
            {
                if (style.StyleType == StyleType.CharacterStyle)
                {
                    return ((CharacterStyle)style).CharacterFormat;
                }
                else
                {
                    return ((ParagraphStyle)style).CharacterFormat;
                }
            }
        }

        /// <summary>
        /// Table styles have their own paragraph format. Every other style is cast to
        /// ParagraphStyle.
        /// </summary>
        private ParagraphFormat GetStyleParagraphFormat(Style style)
        {
            if (style.StyleType == StyleType.TableStyle)
            {
                return ((TableStyle)style).ParagraphFormat;
            }
            else
            {
                return ((ParagraphStyle)style).ParagraphFormat;
            }
        }

        /// <summary>
        /// Reads one tblStylePr element into a new condition of the table style. The condition kind
        /// is derived from the type attribute. Children are read with the same read,
        /// skip-whitespace and switch loop as ParseStyleProperties until the closing tblStylePr
        /// node is reached.
        /// </summary>
        private void closeConditionalTableStyle(XmlTextReader reader, Style style)
        {
            string tag = string.Empty;

            string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            ConditionalTableStyleType styleType = getConditionalTableStyleType(type);

            // The condition is added before its children are read, so the formats that are filled
            // in belong to the style definition that AddStyleCondition returned.
            TableStyleDefinition styleDefinition = ((TableStyle)style).AddStyleCondition(styleType);

            do
            {
                reader.Read();
                SkipWhitespaceNodes(reader);
                tag = reader.LocalName;
                switch (tag)
                {
                    case "rPr":
                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleRunProperties),
                            (FormatBase)styleDefinition.CharacterFormat);
                        break;
                    case "pPr":
                        ReadChildNodes(reader, new ReadFormatAction(CloseBaseStyleParaProperties),
                            (FormatBase)styleDefinition.ParagraphFormat);
                        break;
                    case "tblPr":
                        CloseTableProperty(reader, styleDefinition.TableProperty);
                        break;
                    case "trPr":
                        closeTableRowProperty(reader, styleDefinition.RowProperty);
                        break;
                    case "tcPr":
                        closeTableCellProperty(reader, styleDefinition.CellProperty);
                        break;
                    default:
                        continue;
                }
            }
            while (reader.LocalName != "tblStylePr");


        }
    }
}
