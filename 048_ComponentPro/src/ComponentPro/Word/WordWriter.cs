/*
 * Serializes a WordDocument into WordprocessingML main-document XML held in a MemoryStream.
 * WriteDocument must run first: it calls InitWriter to create the shared XmlWriter and write the
 * XML declaration, then opens w:document with its namespace declarations. It passes the background
 * to c_C9Z, and WriteSections opens w:body and runs WriteSection for each section. Only the last
 * section writes a w:sectPr, in this order: break type, note settings, page setup, header/footer
 * references, columns, text direction and form protection. Lazily created collections and flags on
 * the instance carry state between these calls, and GetNextId hands out the rId values for the
 * header/footer references.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace ComponentPro.Word
{
    partial class WordWriter
    {
        #region Fields

        const char PictureChar = '\u0001';
        const char FootnoteChar = '\u0002';
        const char LineBreakChar = '\u000B';
        /// <summary>
        /// HexFormat gives two uppercase hexadecimal digits per byte, the same "X2" format that
        /// ColorToHex writes inline.
        /// </summary>
        const string HexFormat = "X2";
        const string DcPrefix = "dc";
        const string CpPrefix = "cp";
        const string DctermsPrefix = "dcterms";
        const string XsiPrefix = "xsi";
        /// <summary>
        /// Used as the prefix argument in WriteDocument, so each call there becomes an xmlns:prefix
        /// namespace declaration on the root element.
        /// </summary>
        const string xmlns = "xmlns";
        const string DefaultFontName = "Times New Roman";
        const byte HangulCharset = 129;

        /// <summary>
        /// One writer is shared by every write method. It stays null until InitWriter runs, so
        /// nothing here can write before WriteDocument has set it up.
        /// </summary>
        XmlWriter writer;

        /// <summary>
        /// Backing counter for GetNextId. It starts at zero, so the first id handed out is rId1,
        /// and nothing here resets it, so ids keep rising across every section written.
        /// </summary>
        int id;
        int drawingId;
        int shapeId;

        HeaderFooterType currentHeaderFooterType;

        bool insideHeaderFooter;

        /// <summary>
        /// Each of these picture maps is keyed by string and stays null until its matching property
        /// below first creates it.
        /// </summary>
        Dictionary<string, Picture> images;
        Dictionary<string, Picture> linkedImages;
        Dictionary<string, Picture> displacedpImages;
        Dictionary<string, Picture> floatingpImages;
        Dictionary<string, Dictionary<string, Picture>> bulletImages;
        Dictionary<string, Picture> backgroundImages;
        /// <summary>
        /// The three hyperlink maps share the string-to-string shape and are each created on first
        /// read through their properties.
        /// </summary>
        Dictionary<string, string> hyperlinksLinkInfo;
        Dictionary<string, string> hyperlinksAnchorInfo;
        Dictionary<string, string> hyperlinksTargetInfo;
        Dictionary<string, string> fieldsInfo;
        Dictionary<string, Dictionary<string, string>> sectionsFieldInfo;
        Dictionary<string, Dictionary<string, string>> documentFieldInfo;
        Dictionary<string, Dictionary<string, System.Collections.DictionaryEntry>> bookmarksInfo;
        Dictionary<string, string> footnoteRefSectionInfo;
        /// <summary>
        /// Footnotes and endnotes are keyed by int, unlike the string-keyed comment map, and are
        /// reached through FootnotesNo and EndnotesNo.
        /// </summary>
        Dictionary<int, Footnote> footnotes;
        Dictionary<int, Footnote> endnotes;
        Dictionary<string, Comment> comments;

        /// <summary>
        /// A two-level map: the header/footer kind, then a string key, leads to the HeaderFooter.
        /// The six kind-specific properties read one kind each and return null rather than creating
        /// the map.
        /// </summary>
        Dictionary<ComponentPro.Word.HeaderFooterType, Dictionary<string, ComponentPro.Word.HeaderFooter>> headersFooters;

        /// <summary>
        /// Only whether this is null is read here. HasNumbering turns true as soon as any list is
        /// assigned, even an empty one.
        /// </summary>
        List<string> numberingList;

        Dictionary<int, Dictionary<int, string>> numberingFormats;

        Dictionary<string, System.Collections.DictionaryEntry> bookmarkEntries;

        List<string> styleNames;

        List<string> fontNames;

        /// <summary>
        /// These flags are exposed through the Has* properties. WriteSection clears the two section
        /// note flags after the last section's sectPr, so their settings are used for one sectPr
        /// only.
        /// </summary>
        bool hfExists;
        bool hasHyperlink;
        bool hasFootnotes;
        bool hasEndnotes;
        bool hasComments;
        bool hasSectionEndnoteSettings;
        bool hasSectionFootnoteSettings;
        bool inTextBox;
        bool hasBackground;
        bool hasFields;
        bool hasTextBoxes;
        bool hasShapes;

        ComponentPro.Word.TextRange lastTextRange;

        /// <summary>
        /// When set, the first item of the pending tab paragraph is inserted into the next paragraph.
        /// </summary>
        bool insertTabIntoNextParagraph;

        /// <summary>
        /// The paragraph held back until InsertPendingTabParagraph places it. That method clears
        /// this field and insertTabIntoNextParagraph together.
        /// </summary>
        Paragraph pendingTabParagraph;
        Dictionary<int, string> customNumberStyles;

        List<int> tabLevels;

        List<int> numLevels;
        WordDocument document;

        bool htmlPreserveWhitespace;
        int htmlListDepth;
        bool htmlInsideTable;
        bool htmlInsideList;

        List<string> relationshipIds;

        Dictionary<string, Stream> embeddedStreams;

        /// <summary>
        /// Two separate field stacks. CurrentNestedField only peeks at nestedFields and never pops
        /// it.
        /// </summary>
        Stack<ComponentPro.Word.WordField> fieldStack;

        Stack<ComponentPro.Word.WordField> nestedFields;

        Dictionary<string, string> footnoteTextSectionInfo;

        Dictionary<string, string> endnoteTextSectionInfo;
        #endregion

        #region Properties

        /// <summary>
        /// Every collection property in this region uses the same lazy pattern: the backing field
        /// stays null until first read. Code that tests a field directly, as HasNumbering and the
        /// header/footer getters do, can therefore tell a collection that was never used from an
        /// empty one.
        /// </summary>
        List<int> TabLevels
        {
            get
            {
                if (this.tabLevels == null)
                    this.tabLevels = new List<int>();

                return this.tabLevels;
            }
        }

        List<int> NumLevels
        {
            get
            {
                if (this.numLevels == null)
                    this.numLevels = new List<int>();

                return this.numLevels;
            }
        }

        /// <summary>
        /// The first read creates the map, so callers can add entries without a null check.
        /// </summary>
        Dictionary<int, Footnote> FootnotesNo
        {
            get
            {
                if (this.footnotes == null)
                    this.footnotes = new Dictionary<int, Footnote>();

                return this.footnotes;
            }
        }

        Dictionary<int, Footnote> EndnotesNo
        {
            get
            {
                if (this.endnotes == null)
                    this.endnotes = new Dictionary<int, Footnote>();

                return this.endnotes;
            }
        }

        /// <summary>
        /// Comments are keyed by string, and the map is created on first access just like the
        /// others.
        /// </summary>
        internal Dictionary<string, Comment> AllComments
        {
            get
            {
                if (this.comments == null)
                    this.comments = new Dictionary<string, Comment>();

                return this.comments;
            }
        }

        /// <summary>
        /// Returns the FirstPageHeader entry. When there is no header/footer map, or no entry of
        /// that kind, it returns null without allocating anything, unlike HeadersFooters, which
        /// creates the map.
        /// </summary>
        internal Dictionary<string, ComponentPro.Word.HeaderFooter> DefaultHeaders
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.FirstPageHeader))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.FirstPageHeader];

                return null;
            }
        }

        /// <summary>
        /// Same lookup as DefaultHeaders but for the FirstPageFooter kind, again returning null and
        /// creating nothing when that kind is missing.
        /// </summary>
        internal Dictionary<string, ComponentPro.Word.HeaderFooter> DefaultFooters
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.FirstPageFooter))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.FirstPageFooter];

                return null;
            }
        }

        internal Dictionary<string, ComponentPro.Word.HeaderFooter> EvenHeaders
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.EvenHeader))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.EvenHeader];

                return null;
            }
        }

        internal Dictionary<string, ComponentPro.Word.HeaderFooter> EvenFooters
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.EvenFooter))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.EvenFooter];

                return null;
            }
        }

        internal Dictionary<string, ComponentPro.Word.HeaderFooter> OddHeaders
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.OddHeader))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.OddHeader];

                return null;
            }
        }

        internal Dictionary<string, ComponentPro.Word.HeaderFooter> OddFooters
        {
            get
            {
                if (this.headersFooters != null && this.headersFooters.ContainsKey(ComponentPro.Word.HeaderFooterType.OddFooter))
                    return this.headersFooters[ComponentPro.Word.HeaderFooterType.OddFooter];

                return null;
            }
        }

        /// <summary>
        /// The only path here that creates the outer header/footer map. The six kind getters never
        /// create it, so they return null until something has gone through this property.
        /// </summary>
        internal Dictionary<ComponentPro.Word.HeaderFooterType, Dictionary<string, ComponentPro.Word.HeaderFooter>> HeadersFooters
        {
            get
            {
                if (this.headersFooters == null)
                    this.headersFooters = new Dictionary<ComponentPro.Word.HeaderFooterType, Dictionary<string, ComponentPro.Word.HeaderFooter>>();

                return this.headersFooters;
            }
        }

        /// <summary>
        /// Creates the image map on first read. Later reads return the same instance, so entries
        /// added through it persist for the rest of the write.
        /// </summary>
        internal Dictionary<string, Picture> Images
        {
            get
            {
                if (this.images == null)
                    this.images = new Dictionary<string, Picture>();

                return this.images;
            }
        }

        internal Dictionary<string, Picture> DisplacedpImages
        {
            get
            {
                if (this.displacedpImages == null)
                    this.displacedpImages = new Dictionary<string, Picture>();

                return this.displacedpImages;
            }
        }

        internal Dictionary<string, Picture> FloatingpImages
        {
            get
            {
                if (this.floatingpImages == null)
                    this.floatingpImages = new Dictionary<string, Picture>();

                return this.floatingpImages;
            }
        }

        internal Dictionary<string, Picture> BackgroundImages
        {
            get
            {
                if (this.backgroundImages == null)
                    this.backgroundImages = new Dictionary<string, Picture>();

                return this.backgroundImages;
            }
        }

        internal Dictionary<string, Dictionary<string, Picture>> BulletImages
        {
            get
            {
                if (this.bulletImages == null)
                    this.bulletImages = new Dictionary<string, Dictionary<string, Picture>>();

                return this.bulletImages;
            }
        }

        /// <summary>
        /// Style and font names are kept as lists, so the same name can appear more than once
        /// unless callers check first.
        /// </summary>
        internal List<string> StyleNames
        {
            get
            {
                if (this.styleNames == null)
                    this.styleNames = new List<string>();

                return this.styleNames;
            }
        }

        internal List<string> FontNames
        {
            get
            {
                if (this.fontNames == null)
                    this.fontNames = new List<string>();

                return this.fontNames;
            }
        }

        /// <summary>
        /// Tests the raw field rather than a lazy property, so reading HasNumbering never creates
        /// the numbering list as a side effect.
        /// </summary>
        internal bool HasNumbering
        {
            get { return (this.numberingList==null)? false : true; }
        }

        internal bool HFExists
        {
            get
            {
                return hfExists;
            }
        }

        internal bool Hyperlink
        {
            get
            {
                return hasHyperlink;
            }
        }

        internal bool HasFootnotes
        {
            get
            {
                return hasFootnotes;
            }
        }

        internal bool HasEndnotes
        {
            get
            {
                return hasEndnotes;
            }
        }

        internal bool HasComments
        {
            get
            {
                return hasComments;
            }
        }

        internal bool HasBackground
        {
            get
            {
                return hasBackground;
            }
        }

        internal bool HasFields
        {
            get
            {
                return hasFields;
                
            }
        }

        internal bool HasTextBoxes
        {
            get
            {
                return hasTextBoxes;
            }
        }

        internal bool HasShapes
        {
            get
            {
                return hasShapes;
            }
        }
        /// <summary>
        /// Both the outer and the inner keys are ints, and the inner map holds a string for each
        /// int key. Like the other properties, it creates the map on first read.
        /// </summary>
        Dictionary<int, Dictionary<int, string>> NumberingFormats
        {
         get
         {
                     if (numberingFormats == null)
                         numberingFormats = new Dictionary<int, Dictionary<int, string>>();
                     return numberingFormats;
         }
        }
        internal Dictionary<string, string> HyperlinksLinkInfo
        {
            get
            {
                if (this.hyperlinksLinkInfo == null)
                    this.hyperlinksLinkInfo = new Dictionary<string, string>();
                return this.hyperlinksLinkInfo;
            }
        }
        internal Dictionary<string, string> HyperlinksAnchorInfo
        {
            get
            {
                if (this.hyperlinksAnchorInfo == null)
                    this.hyperlinksAnchorInfo = new Dictionary<string, string>();

                return this.hyperlinksAnchorInfo;
            }
        }

        internal Dictionary<string, string> HyperlinksTargetInfo
        {
            get
            {
                if (this.hyperlinksTargetInfo == null)
                    this.hyperlinksTargetInfo = new Dictionary<string, string>();

                return this.hyperlinksTargetInfo;
            }
        }

        /// <summary>
        /// A map of maps keyed by string. Only the outer dictionary is created here, so callers
        /// must create each inner dictionary before adding to it.
        /// </summary>
        internal Dictionary<string, Dictionary<string, string>> SectionsFieldInfo
        {
            get
            {
                if (this.sectionsFieldInfo == null)
                    this.sectionsFieldInfo = new Dictionary<string, Dictionary<string, string>>();

                return this.sectionsFieldInfo;
            }
        }

        internal Dictionary<string, Dictionary<string, string>> DocumentFieldInfo
        {
            get
            {
                if (this.documentFieldInfo == null)
                    this.documentFieldInfo = new Dictionary<string, Dictionary<string, string>>();

                return this.documentFieldInfo;
            }
        }

        internal Dictionary<string, string> FieldsInfo
        {
            get
            {
                if (this.fieldsInfo == null)
                    this.fieldsInfo = new Dictionary<string, string>();

                return this.fieldsInfo;
            }
        }

        /// <summary>
        /// Each string key maps to one DictionaryEntry, so adding an existing key with Add throws,
        /// while assigning through the indexer replaces the entry.
        /// </summary>
        internal Dictionary<string, System.Collections.DictionaryEntry> BookmarkEntries
        {
            get
            {
                if (this.bookmarkEntries == null)
                    this.bookmarkEntries = new Dictionary<string, System.Collections.DictionaryEntry>();

                return this.bookmarkEntries;
            }
        }

        /// <summary>
        /// Created on demand. Pushing and popping are left to the field-writing code, and this
        /// getter only guarantees a non-null stack.
        /// </summary>
        Stack<ComponentPro.Word.WordField> FieldStack
        {
            get
            {
                if (this.fieldStack == null)
                    this.fieldStack = new Stack<ComponentPro.Word.WordField>();

                return this.fieldStack;
            }
        }

        Dictionary<int, string> CustomNumberStyles
        {
            get
            {
                if (this.customNumberStyles == null)
                    this.customNumberStyles = new Dictionary<int, string>();

                return this.customNumberStyles;
            }
        }

        internal Dictionary<string, ComponentPro.Word.Picture> LinkedImages
        {
            get
            {
                if (this.linkedImages == null)
                    this.linkedImages = new Dictionary<string, ComponentPro.Word.Picture>();

                return this.linkedImages;
            }
        }

        internal List<string> RelationshipIds
        {
            get
            {
                if (this.relationshipIds == null)
                    this.relationshipIds = new List<string>();

                return this.relationshipIds;
            }
        }

        /// <summary>
        /// Stores streams by string key. The dictionary holds references only and does not dispose
        /// the streams.
        /// </summary>
        internal Dictionary<string, Stream> EmbeddedStreams
        {
            get
            {
                if (this.embeddedStreams == null)
                    this.embeddedStreams = new Dictionary<string, Stream>();

                return this.embeddedStreams;
            }
        }

        internal Dictionary<string, Dictionary<string, System.Collections.DictionaryEntry>> BookmarksInfo
        {
            get
            {
                if (this.bookmarksInfo == null)
                    this.bookmarksInfo = new Dictionary<string, Dictionary<string, System.Collections.DictionaryEntry>>();

                return this.bookmarksInfo;
            }
        }

        Stack<ComponentPro.Word.WordField> NestedFields
        {
            get
            {
                if (this.nestedFields == null)
                    this.nestedFields = new Stack<ComponentPro.Word.WordField>();

                return this.nestedFields;
            }
        }

        /// <summary>
        /// Checks the backing field rather than NestedFields, so reading the current field never
        /// creates the stack. When the stack is absent or empty the result is null, and otherwise
        /// the top field stays on the stack.
        /// </summary>
        ComponentPro.Word.WordField CurrentNestedField
        {
            get
            {
                if (this.nestedFields != null && this.nestedFields.Count > 0)
                    return this.nestedFields.Peek();

                return null;
            }
        }

        /// <summary>
        /// The only private note-section map. Its footnote-text and endnote-text counterparts below
        /// are internal.
        /// </summary>
        Dictionary<string, string> FootnoteRefSectionInfo
        {
            get
            {
                if (this.footnoteRefSectionInfo == null)
                    this.footnoteRefSectionInfo = new Dictionary<string, string>();

                return this.footnoteRefSectionInfo;
            }
        }

        internal Dictionary<string, string> FootnoteTextSectionInfo
        {
            get
            {
                if (this.footnoteTextSectionInfo == null)
                    this.footnoteTextSectionInfo = new Dictionary<string, string>();

                return this.footnoteTextSectionInfo;
            }
        }

        internal Dictionary<string, string> EndnoteTextSectionInfo
        {
            get
            {
                if (this.endnoteTextSectionInfo == null)
                    this.endnoteTextSectionInfo = new Dictionary<string, string>();

                return this.endnoteTextSectionInfo;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wraps the stream in a UTF-8 XmlTextWriter and writes the XML declaration by hand as a
        /// processing instruction, placing c_V7Z around each value: version 1.0, encoding UTF-8,
        /// standalone yes. Any earlier writer in the field is replaced without being closed.
        /// </summary>
        void InitWriter(MemoryStream ms)
        {
            writer = new XmlTextWriter(ms, Encoding.UTF8);
            writer.WriteProcessingInstruction("xml", "version=" + c_V7Z + "1.0" + c_V7Z + " encoding=" + c_V7Z + "UTF-8" + c_V7Z + " standalone=" + c_V7Z + "yes" + c_V7Z);
        }

        /// <summary>
        /// Post-increments c_SAR, returning its current value before advancing it, so two calls in
        /// a row give n and then n+1.
        /// </summary>
        int NextIndex()
        {
            return c_SAR++;
        }

        /// <summary>
        /// It increases the file number;
        /// </summary>
        internal string GetNextId()
        {
            // Increments before formatting, so with id at 0 the first call returns "rId1" and the
            // next "rId2". Each header or footer reference written in AddHeadersFooters uses up
            // one value.
            id = id + 1;
            return string.Format("rId{0}", id);
        }

        /// <summary>
        /// Concatenates R, G and B as two uppercase hex digits each and drops alpha. For example,
        /// R=255, G=10, B=128 gives "FF0A80", since X2 keeps the leading zero of 0A.
        /// </summary>
        string ColorToHex(Color color)
        {
            return color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// Writes the entire document to the file.
        /// </summary>
        /// <returns></returns>
        internal MemoryStream WriteDocument(WordDocument document)
        {
            // The document is kept in a field so other methods on this instance can reach it
            // during the write.
            this.document = document;
            MemoryStream stream = new MemoryStream();
            InitWriter(stream);

            // The root element w:document sits in the main WordprocessingML namespace. The w
            // prefix is then declared again explicitly alongside the other prefixes used further
            // down.
            string ns = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            writer.WriteStartElement("w", "document", ns);
            // Binding every prefix once on the root lets nested elements written with these
            // namespace URIs reuse the prefixes instead of redeclaring them.
            writer.WriteAttributeString(xmlns, "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteAttributeString(xmlns, "v", null, "urn:schemas-microsoft-com:vml");
            writer.WriteAttributeString(xmlns, "w10", null, "urn:schemas-microsoft-com:office:word");
            writer.WriteAttributeString(xmlns, "o", null, "urn:schemas-microsoft-com:office:office");
            writer.WriteAttributeString(xmlns, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            writer.WriteAttributeString(xmlns, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            writer.WriteAttributeString(xmlns, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
            writer.WriteAttributeString(xmlns, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
            writer.WriteAttributeString(xmlns, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            writer.WriteAttributeString(xmlns, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            writer.WriteAttributeString(xmlns, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // c_C9Z receives the background before WriteSections opens w:body, so anything it
            // writes comes out ahead of the body element.
            c_C9Z(document.Background);
            this.WriteSections(document.Sections);

            // Closes w:document, flushes the buffered XML into the MemoryStream and rewinds it.
            // Without Position = 0, the caller would start reading at the end and get no data.
            writer.WriteEndElement();
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
        #endregion

        #region Section Methods

        void WriteSections(ComponentPro.Word.SectionCollection sections)
        {
            // Opening body with only the namespace URI lets the writer reuse the w prefix already
            // bound on the root.
            writer.WriteStartElement("body", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Sections are written in collection order, and WriteSection uses NextSibling to
            // recognise the last one.
            foreach (ComponentPro.Word.Section section in sections)
                this.WriteSection(section);
            writer.WriteEndElement();
        }

        void WriteSection(ComponentPro.Word.Section section)
        {
            // A section with no NextSibling is the last. Only that section gets the sectPr block
            // below, and the earlier sections pass false to c_G9Z.
            bool isLastSection = section.NextSibling == null;
            // The blank paragraph is added to the caller's own section, so writing changes the
            // document model it was given.
            if (!isLastSection && section.Body.c_FTD.Count == 0)
            {
                //*** Just to mimate empty paragraph to place sectPr on ****
                section.AddParagraph();
                //**********************************************************
            }

            //MS Word always writes empty paragraph to preceed important element following a table.
            //To handle this add an emtpy paragraph and add these to section content after some processing.
            if(!isLastSection && section.Body.c_FTD.LastItem is ComponentPro.Word.Table)
            {
                // This runs after the empty-body check, so LastItem is never read on the empty
                // body of a non-last section; by then a paragraph has already been added.
                section.AddParagraph();
            }


            // The last-section flag is passed along with the body items. The sectPr block that
            // follows is written only when the flag is true.
            c_G9Z(section.Body.c_FTD, isLastSection);

            if (isLastSection)           
            {
                writer.WriteStartElement("w", "sectPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                writer.WriteStartElement("w", "type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Maps the break type to the w:type value. Any member not listed falls through to
                // "continuous".
                switch (section.BreakType)
                {
                    case ComponentPro.Word.SectionBreakType.NewColumn:
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "nextColumn");
                        break;
                    case ComponentPro.Word.SectionBreakType.NewPage:
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "nextPage");
                        break;
                    case ComponentPro.Word.SectionBreakType.EvenPage:
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "evenPage");
                        break;
                    case ComponentPro.Word.SectionBreakType.Oddpage:
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "oddPage");
                        break;
                    default:
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continuous");
                        break;
                }
                writer.WriteEndElement();

                // Footnote and endnote settings are written only if the flags were set while
                // writing the body, and both are then reset to false.
                if (hasSectionFootnoteSettings)
                    this.c_H9Z(section);
                if ((this.hasSectionEndnoteSettings))
                    this.c_J9Z(section);
                this.hasSectionFootnoteSettings = false;
                this.hasSectionEndnoteSettings = false;
                // Each call appends its own elements in turn, so reordering these calls reorders
                // the children of sectPr.
                this.c_K9Z(section.PageSetup);
                this.AddHeadersFooters(section.HeadersFooters);
                // The page setup's c_HJY is passed as lineBetween and controls the sep attribute
                // of w:cols.
                this.AddSectionColumns(section.Columns, section.PageSetup.c_HJY);
                this.AddTextDirection(section);
                this.AddFormProtection(section);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes w:formProt with val 0 only for a section that is not protected for forms. A
        /// protected section gets no element at all.
        /// </summary>
        void AddFormProtection(ComponentPro.Word.Section section)
        {
            if (!section.ProtectedForForms)
            {
                writer.WriteStartElement("w", "formProt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                writer.WriteEndElement();
            }
        }

        void AddTextDirection(ComponentPro.Word.Section section)
        {
            // A null section or left-to-right direction writes nothing. The remaining five
            // directions map to tbLrV, tbRl, tbRlV, lrTb and lrTbV.
            if (section == null || section.c_XHY == DocTextDirection.LeftToRight)
                return;
            writer.WriteStartElement("w", "textDirection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            switch (section.c_XHY)
            {
                case DocTextDirection.LeftToRightRotated:
                    // The attribute is written with the main namespace URI, so the writer resolves
                    // it to the bound w prefix and it comes out as w:val.
                    writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbLrV");
                    break;

                case DocTextDirection.RightToLeft:
                    writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRl");
                    break;

                case DocTextDirection.RightToLeftRotated:
                    writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "tbRlV");
                    break;

                case DocTextDirection.TopToBottom:
                    writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTb");
                    break;

                case DocTextDirection.TopToBottomRotated:
                    writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "lrTbV");
                    break;
            }

            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Places the held paragraph at index. If insertTabIntoNextParagraph is set and the item at
        /// index is a paragraph, only the pending paragraph's first item goes to the front of that
        /// paragraph. Otherwise a clone of the whole pending paragraph is inserted at index, or
        /// appended when index is at or past the end. For example, with three items and index 3, bi
        /// is null and the clone goes to the end. Both pending fields are then reset, so a repeat
        /// call returns at once.
        /// </summary>
        void InsertPendingTabParagraph(ComponentPro.Word.BodyItemCollection items, int index)
        {
            if (pendingTabParagraph == null)
                return;

            ComponentPro.Word.BodyItem bi = null;
            if (index < items.Count)
                bi = items[index];
            if (insertTabIntoNextParagraph && bi is ComponentPro.Word.Paragraph)
            {
                ComponentPro.Word.Paragraph p = bi as ComponentPro.Word.Paragraph;
                // Items[0] requires the pending paragraph to hold at least one item whenever this
                // branch is taken.
                p.Items.Insert(0, pendingTabParagraph.Items[0]);
            }
            else
            {
                ComponentPro.Word.Paragraph newParagraph = pendingTabParagraph.Clone() as ComponentPro.Word.Paragraph;
                if (bi != null)
                    items.Insert(index, newParagraph);
                else
                    items.Add(newParagraph);
            }
            pendingTabParagraph = null;
            insertTabIntoNextParagraph = false;
        }

        /// <summary>
        /// Writes headers/footers for the given page setup.
        /// </summary>
        void AddHeadersFooters(ComponentPro.Word.HeaderFooterManager headersFootersManager)
        {
            //header & footer per section
            bool hasWatermark = headersFootersManager.Document.Watermark != null && headersFootersManager.Document.Watermark.Type != WatermarkType.NoWatermark;

            // Reassigned before every use, so the empty starting value is never written out.
            string relationshipId = string.Empty;

            if (headersFootersManager.FirstPageHeader.c_FTD.Count > 0 || hasWatermark)
            {
                writer.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "first");
                relationshipId = GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.FirstPageHeader, ComponentPro.Word.HeaderFooterType.FirstPageHeader, relationshipId);
                writer.WriteEndElement();
            }

            if (headersFootersManager.FirstPageFooter.c_FTD.Count > 0)
            {
                writer.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "first");
                relationshipId = this.GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.FirstPageFooter, ComponentPro.Word.HeaderFooterType.FirstPageFooter, relationshipId);
                writer.WriteEndElement();
            }

            if (headersFootersManager.EvenHeader.c_FTD.Count > 0 || hasWatermark)
            {
                writer.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "even");
                relationshipId = this.GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.EvenHeader, ComponentPro.Word.HeaderFooterType.EvenHeader, relationshipId);
                writer.WriteEndElement();
            }

            if (headersFootersManager.EvenFooter.c_FTD.Count > 0)
            {
                writer.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "even");
                relationshipId = this.GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.EvenFooter, ComponentPro.Word.HeaderFooterType.EvenFooter, relationshipId);
                writer.WriteEndElement();
            }

            // With no watermark and content only in the odd header and odd footer, only this block
            // and the next run. If id was n, the header gets rId(n+1) and the footer rId(n+2).
            if (headersFootersManager.OddHeader.c_FTD.Count > 0 || hasWatermark)
            {
                writer.WriteStartElement("headerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The odd header and footer are written with type "default".
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "default");
                relationshipId = this.GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.OddHeader, ComponentPro.Word.HeaderFooterType.OddHeader, relationshipId);
                writer.WriteEndElement();
            }

            if (headersFootersManager.OddFooter.c_FTD.Count > 0)
            {
                writer.WriteStartElement("footerReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "default");
                relationshipId = this.GetNextId();
                writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
                this.c_B8Y(headersFootersManager.OddFooter, ComponentPro.Word.HeaderFooterType.OddFooter, relationshipId);
                writer.WriteEndElement();
            }
        }
       
        /// <summary>
        /// Always writes a w:cols element, even when there are no columns. num appears only for a
        /// non-empty collection, and sep=1 when lineBetween is true. If the page setup's c_KJY,
        /// reached through columns.c_CNW, is true, equal widths are declared and only the first
        /// column's Space sets the gap. Otherwise, when columns exist, each one gets its own w:col.
        /// </summary>
        void AddSectionColumns(ComponentPro.Word.ColumnCollection columns, bool lineBetween)
        {
            writer.WriteStartElement("cols", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (columns.Count > 0)
                writer.WriteAttributeString("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", columns.Count.ToString());

            if (lineBetween)
                writer.WriteAttributeString("sep", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");

            if (columns.c_CNW.PageSetup.c_KJY)
            {
                writer.WriteAttributeString("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
                if (columns.Count > 0)
                    writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", this.c_EQC(columns[0].Space * 20));
            }
                
            else if (columns.Count > 0)
            {
                writer.WriteAttributeString("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                foreach (ComponentPro.Word.Column column in columns)
                    this.AddSectionColumn(column);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one w:col with its width and spacing each multiplied by 20 and formatted by
        /// c_EQC. A column 200 wide with space 18 gives c_EQC(4000) and c_EQC(360).
        /// </summary>
        void AddSectionColumn(ComponentPro.Word.Column column)
        {
            writer.WriteStartElement("col", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The local name "w" in the main namespace comes out as the w:w width attribute,
            // because the writer reuses the w prefix bound on the root.
            writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", this.c_EQC(column.Width * 20));
            writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", this.c_EQC(column.Space * 20));
            writer.WriteEndElement();
        }
        #endregion
    }
}
