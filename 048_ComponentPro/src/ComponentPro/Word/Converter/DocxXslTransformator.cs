/*
 * Converts a WordDocument into the separate XML parts of a DOCX package. It saves the document to
 * an intermediate XML tree and rewrites that tree in place: it assigns ids, splits runs at line
 * breaks, inserts comment anchors, builds table grids and decodes images. It then runs one
 * embedded XSLT stylesheet per part over the tree and keeps each result in its own XmlDocument,
 * exposed through the internal properties. Footnote, endnote, comment, numbering, custom-property
 * and font-table parts are created only when the tree holds matching nodes; otherwise their
 * properties stay null. Header and footer results are kept per section, keyed by id, and decoded
 * images are keyed by the id written on their node. Compiled stylesheets are cached statically
 * across instances, while the id counter, bookmark numbers and result tables belong to one
 * instance and nothing resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;

using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

namespace ComponentPro.Word.Converter
{
    class DocxXslTransformator
    {
        #region Constants
        /// <summary>
        /// Manifest resource names of the embedded stylesheets, one per output part; getXSLTReader
        /// opens them and StartTransform caches the compiled result under the same string.
        /// </summary>
        const string c_DOCUMENT_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-document-docx-converter.xslt";
        const string c_STYLES_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-styles-docx-converter.xslt";
        const string c_SETTINGS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-settings-docx-converter.xslt";
        const string c_WEBSETTINGS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-web-settings-docx-converter.xslt";
        const string c_NUMBERING_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-numbering-docx-converter.xslt";
        const string c_ENDNOTES_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-endnotes-docx-converter.xslt";
        const string c_FOOTNOTES_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-footnotes-docx-converter.xslt";
        const string c_HEADERS_FOOTERS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-header-footer-docx-converter.xslt";
        const string c_COMMENTS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-comments-docx-converter.xslt";
        const string c_APP_PROPS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-app-props-docx-converter.xslt";
        const string c_CORE_PROPS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-core-props-docx-converter.xslt";
        const string c_CUSTOM_PROPS_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-custom-props-docx-converter.xslt";
        const string c_FONT_TABLE_TRANSFORM = "ComponentPro.Word.Resources.docxResources.dls-to-font-table-docx-converter.xslt";

        /// <summary>
        /// Composite format that ColsSetter fills with two names to build a relative XPath such as
        /// "rows/row".
        /// </summary>
        const string c_PATH_XSLT = "{0}/{1}";

        /// <summary>
        /// Values of the "type" attribute on item elements in the intermediate XML; formatItems and
        /// setAnchorTag switch on them to decide how each item is rewritten or measured.
        /// </summary>
        const string c_SYMBOL = "Symbol";
        const string c_FIELD = "Field";
        const string c_TOC = "TOC";
        const string c_TEXT_FORM_FIELD = "TextFormField";
        const string c_CHECK_BOX_FORM_FIELD = "CheckBoxFormField";
        const string c_DROP_DOWN_FORM_FIELD = "DropDownFormField";
        const string c_BOOKMARK_START = "BookmarkStart";
        const string c_BOOKMARK_END = "BookmarkEnd";

        const string c_FOOTNOTE = "Footnote";
        const string c_COMMENT = "Comment";
        const string c_PICTURE = "Picture";
        const string c_PICTUREBOX = "TextBox";

        /// <summary>
        /// Types given to the marker items that addAnchorTags inserts to bracket the text a comment
        /// refers to.
        /// </summary>
        const string c_COMMENT_ANCHOR_END = "CommentAnchorEnd";
        const string c_COMMENT_ANCHOR_START = "CommentAnchorStart";

        const string c_TABLE = "Table";
        const string c_PARAGRAPH = "Paragraph";
        const string c_TAB_TYPE = "Tab";
        const string c_BOOKMARK_NAME = "BookmarkName";
        const string c_CHAR_CODE = "CharCode";

        /// <summary>
        /// Relative XPath fragments evaluated against the root or a given node.
        /// c_PATH_HEADER_FOOTER ends in a slash so a header/footer kind such as "odd-header" can be
        /// appended, and c_PATH_PARAGRAPH_ITEM_TYPE selects each row's table-format element, which
        /// formatTable compares between rows.
        /// </summary>
        const string c_PATH_SECTION = "sections/section";
        const string c_PATH_LISTSTYLE = "liststyles/style";
        const string c_PATH_STYLE = "styles/style";
        const string c_PATH_PARAGRAPH_ITEM_MAIN = "body/paragraphs/item";
        const string c_PATH_PARAGRAPH_ITEM = "items/item";
        const string c_PATH_HEADER_FOOTER = "headers-footers/";
        const string c_PATH_FOOTNOTE = "paragraphs/item";
        const string c_PATH_TABLE_ROW = "rows/row";
        const string c_PATH_TABLE_CELL = "cells/cell";
        const string c_PATH_PARAGRAPH_ITEM_COMMENT = "paragraphs/item";
        const string c_PATH_PARAGRAPH_ITEM_TABLE_CELL = "rows/row/cells/cell/paragraphs/item";
        const string c_PATH_TABLE_TYPE = "rows/row";
        const string c_PATH_PARAGRAPH_ITEM_TYPE = "rows/row/table-format";


        #endregion Constants

        #region Variables
        /// <summary>
        /// Maps a resource name to its XslCompiledTransform; it is static, so a stylesheet is
        /// compiled once and reused by every instance, and StartTransform reads and writes it only
        /// under a lock.
        /// </summary>
        static Hashtable s_transforms = new Hashtable();

        /// <summary>
        /// Intermediate tree produced by WordDocument.Save; every format method edits it in place
        /// before any stylesheet reads it.
        /// </summary>
        XmlDocument m_originalDocument = new XmlDocument();

        /// <summary>
        /// Result documents filled by StartTransform; those declared without an initializer are
        /// created inside Transform only when their part is needed.
        /// </summary>
        XmlDocument m_documentDoc = new XmlDocument();
        XmlDocument m_stylesDoc = new XmlDocument();
        XmlDocument m_settingsDoc = new XmlDocument();
        XmlDocument m_customPropsDoc;
        XmlDocument m_corePropsDoc = new XmlDocument();
        XmlDocument m_appPropsDoc = new XmlDocument();
        XmlDocument m_endnotesDoc;
        XmlDocument m_footnotesDoc;
        XmlDocument m_listStylesDoc;
        XmlDocument m_commentsDoc;
        XmlDocument m_fontTableDoc;
        /// <summary>
        /// Transformed header/footer documents keyed by the "id" string that ConvertHFElements
        /// wrote on the header/footer element.
        /// </summary>
        Hashtable m_resultSectionHeaderFooter = new Hashtable();
        /// <summary>
        /// Decoded Image objects keyed by the decimal string of the id that ConvertImageData wrote
        /// on the image's node, so a stylesheet reference to that id can be matched to its picture.
        /// </summary>
        Hashtable m_resultPictureBankData = new Hashtable();

        /// <summary>
        /// Gives each bookmark name a sequential number, so a BookmarkEnd item can receive the same
        /// id as its BookmarkStart.
        /// </summary>
        BookmarkCollection m_bookmarkCollection = new BookmarkCollection();
        /// <summary>
        /// Shared id source for fields, footnotes, comments and images; because all of them draw
        /// from it, their ids never coincide within one instance, and the first id handed out is 2.
        /// </summary>
        private int idCount = 2;

        internal XmlDocument DocumentDoc
        {
            get { return m_documentDoc; }
        }

        internal XmlDocument StylesDoc
        {
            get { return m_stylesDoc; }
        }

        internal XmlDocument SettingsDoc
        {
            get { return m_settingsDoc; }
        }

        /// <summary>
        /// Null unless the tree has a liststyles element when Transform runs.
        /// </summary>
        internal XmlDocument ListStyleDoc
        {
            get { return m_listStylesDoc; }
        }

        /// <summary>
        /// Null unless at least one Footnote item without IsEndnoteAttr exists; EndnotesDoc follows
        /// the same rule for items that carry the attribute.
        /// </summary>
        internal XmlDocument FootnotesDoc
        {
            get { return m_footnotesDoc; }
        }

        internal XmlDocument EndnotesDoc
        {
            get { return m_endnotesDoc; }
        }

        internal XmlDocument CommentsDoc
        {
            get { return m_commentsDoc; }
        }

        internal XmlDocument CoreDoc
        {
            get { return m_corePropsDoc; }
        }

        internal XmlDocument AppDoc
        {
            get { return m_appPropsDoc; }
        }

        internal XmlDocument FontTableDoc
        {
            get { return m_fontTableDoc; }
        }

        internal Hashtable ResultSectionHeaderFooter
        {
            get { return m_resultSectionHeaderFooter; }
        }

        internal XmlDocument CustomDoc
        {
            get { return m_customPropsDoc; }
        }

        internal Hashtable ResultPictureBankData
        {
            get { return m_resultPictureBankData; }
        }
        #endregion Variables

        /// <summary>
        /// With whitespace preserved, whitespace-only text in the saved XML is kept as nodes on
        /// Load instead of being dropped, so runs made of spaces keep their content.
        /// </summary>
        internal DocxXslTransformator()
        {
            m_originalDocument.PreserveWhitespace = true;
        }

        /// <summary>
        /// The order is fixed: the tree must be loaded and rewritten by formatDocElements before
        /// any stylesheet runs, because the stylesheets read the ids and attributes it adds. The
        /// checks for optional parts also run after the rewrite, so they see the final tree.
        /// </summary>
        internal void Transform(WordDocument document)
        {
            MemoryStream tempStream = new MemoryStream();

            // Round-trips the document through a memory stream in the library's XML format; the
            // position must be reset to 0, or Load would start reading at the end of the written
            // data.
            document.Save(tempStream, WordDocumentFormat.Xml);

            tempStream.Position = 0;

            m_originalDocument.Load(tempStream);

            formatDocElements();

            StartTransform(m_documentDoc, c_DOCUMENT_TRANSFORM);
            StartTransform(m_stylesDoc, c_STYLES_TRANSFORM);
            StartTransform(m_settingsDoc, c_SETTINGS_TRANSFORM);
            StartTransform(m_appPropsDoc, c_APP_PROPS_TRANSFORM);
            StartTransform(m_corePropsDoc, c_CORE_PROPS_TRANSFORM);

            // Footnotes and endnotes share the item type Footnote and are told apart only by
            // whether the IsEndnoteAttr attribute is present.
            XmlNodeList footnotes = m_originalDocument.DocumentElement.SelectNodes("descendant::item[@type = 'Footnote' and not( @IsEndnoteAttr )]");
            XmlNodeList endnotes = m_originalDocument.DocumentElement.SelectNodes("descendant::item[@type = 'Footnote' and @IsEndnoteAttr ]");
            XmlNodeList comments = m_originalDocument.DocumentElement.SelectNodes("descendant::item[@type = 'Comment']");
            XmlNode liststyles = m_originalDocument.DocumentElement.SelectSingleNode("liststyles");
            XmlNodeList customProps = m_originalDocument.DocumentElement.SelectNodes("custom-properties/property");
            // Any Symbol item causes a font table part to be produced.
            XmlNodeList symbol = m_originalDocument.DocumentElement.SelectNodes("descendant::item[@type = 'Symbol']");

            if (footnotes.Count > 0)
            {
                m_footnotesDoc = new XmlDocument();
                StartTransform(m_footnotesDoc, c_FOOTNOTES_TRANSFORM);
            }

            if (endnotes.Count > 0)
            {
                m_endnotesDoc = new XmlDocument();
                StartTransform(m_endnotesDoc, c_ENDNOTES_TRANSFORM);
            }

            if (comments.Count > 0)
            {
                m_commentsDoc = new XmlDocument();
                StartTransform(m_commentsDoc, c_COMMENTS_TRANSFORM);
            }

            if (liststyles != null)
            {
                m_listStylesDoc = new XmlDocument();
                StartTransform(m_listStylesDoc, c_NUMBERING_TRANSFORM);
            }

            if (customProps.Count > 0)
            {
                m_customPropsDoc = new XmlDocument();
                StartTransform(m_customPropsDoc, c_CUSTOM_PROPS_TRANSFORM);
            }

            if (symbol.Count > 0)
            {
                m_fontTableDoc = new XmlDocument();
                StartTransform(m_fontTableDoc, c_FONT_TABLE_TRANSFORM);
            }

            saveHeadersFooters();
        }

        /// <summary>
        /// Opens the named resource embedded in the executing assembly as an XML reader for
        /// XslCompiledTransform.Load.
        /// </summary>
        private XmlReader getXSLTReader(string transformURI)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            Stream myStream = myAssembly.GetManifestResourceStream(transformURI);
            return new XmlTextReader(myStream);
        }

        /// <summary>
        /// Shorthand that transforms the whole intermediate tree into doc.
        /// </summary>
        private void StartTransform(XmlDocument doc, string transformURI)
        {
            StartTransform(m_originalDocument, doc, transformURI);
        }

        /// <summary>
        /// Fills the caller's XmlDocument in place by writing the transform output to memory,
        /// rewinding it and loading it. For that reason, callers pass in documents they have
        /// already constructed.
        /// </summary>
        private void StartTransform(XmlDocument sourceDoc, XmlDocument doc, string transformURI)
        {
            XslCompiledTransform xslt;
            MemoryStream outputStream = new MemoryStream();

            // Compiled stylesheets are cached per resource name for the life of the process and
            // shared by all instances. The Hashtable is read and written under a lock.
            lock (s_transforms)
            if (!s_transforms.Contains(transformURI))
            {
                xslt = new XslCompiledTransform();
                xslt.Load(getXSLTReader(transformURI), XsltSettings.Default, new XmlUrlResolver());
                s_transforms.Add(transformURI, xslt);
            }
            else
            {
                xslt = (XslCompiledTransform)s_transforms[transformURI];
            }

            // No argument list is passed, so stylesheets receive no external parameters.
            xslt.Transform(sourceDoc, null, outputStream);
            outputStream.Position = 0;
            doc.Load(outputStream);
        }

        /// <summary>
        /// For each section, offers all six header/footer kinds to SaveHeaderFooter; each non-empty
        /// one becomes a separate result document.
        /// </summary>
        private void saveHeadersFooters()
        {
            XmlNodeList originalSections = m_originalDocument.DocumentElement.SelectNodes(c_PATH_SECTION);
            foreach (XmlNode node in originalSections)
            {
                SaveHeaderFooter(node, "first-page-header", c_HEADERS_FOOTERS_TRANSFORM);
                SaveHeaderFooter(node, "first-page-footer", c_HEADERS_FOOTERS_TRANSFORM);
                SaveHeaderFooter(node, "odd-header", c_HEADERS_FOOTERS_TRANSFORM);
                SaveHeaderFooter(node, "odd-footer", c_HEADERS_FOOTERS_TRANSFORM);
                SaveHeaderFooter(node, "even-header", c_HEADERS_FOOTERS_TRANSFORM);
                SaveHeaderFooter(node, "even-footer", c_HEADERS_FOOTERS_TRANSFORM);

            }
        }

        /// <summary>
        /// Copies one header/footer element into its own document, so the stylesheet sees that
        /// element as the root instead of the whole tree. The key is the id that ConvertHFElements
        /// gave the element earlier in formatTableLevels, which is why this runs after
        /// formatDocElements. The section must contain an element of the given kind, because result
        /// is used without a null check.
        /// </summary>
        private void SaveHeaderFooter(XmlNode section, string type, string transformURI)
        {
            // Extracting header/footer node.
            XmlNode result = section.SelectSingleNode(c_PATH_HEADER_FOOTER + type);
            // Empty header/footer elements produce no entry, so a consumer must treat a missing
            // key as no header/footer.
            if (result.ChildNodes.Count > 0)
            {
                XmlDocument tempDoc = new XmlDocument(); tempDoc.PreserveWhitespace = true;
                // Cloning header/footer node and converting it.
                tempDoc.LoadXml(result.OuterXml);
                XmlDocument loadedDoc = new XmlDocument();
                StartTransform(tempDoc, loadedDoc, transformURI);
                m_resultSectionHeaderFooter.Add(result.Attributes["id"].Value, loadedDoc);
            }
        }

        /// <summary>
        /// The order matters. Background and watermark images take ids from the shared counter
        /// first. formatTableLevels then walks headers/footers and body paragraphs, and
        /// formatListStyles numbers the list formats. replaceEmptyChars comes last because it
        /// re-parses the whole tree from its string form, and the footnote pass relies on the
        /// character references that it removes.
        /// </summary>
        private void formatDocElements()
        {
            //Replace Background
            formatBackground();
            //Replace Watermark
            formatWatermark();
            //TableFormat index of collection
            formatTableLevels();
            //List styles index of collection
            formatListStyles();
            //Replace empty chars
            replaceEmptyChars();
        }

        /// <summary>
        /// Works on the serialized text of the whole tree and reloads it through InnerXml. First,
        /// every "&amp;#x1E;" reference becomes a hyphen. Then any remaining hexadecimal character
        /// reference with one or two upper-case digits, such as "&amp;#x9;", is deleted. References
        /// with three or more digits, or with lower-case hex digits, do not match and stay.
        /// </summary>
        private void replaceEmptyChars()
        {
            Regex colorPattern = new Regex("&#x1E;");
            m_originalDocument.InnerXml = colorPattern.Replace(m_originalDocument.InnerXml, "-");

            colorPattern = new Regex("&#x[0123456789ABCDEF]{1,2};");
            this.m_originalDocument.InnerXml = colorPattern.Replace(this.m_originalDocument.InnerXml, "");
        }


        /// <summary>
        /// Rewrites the background element in place; the element must carry a Type attribute when
        /// present, and types other than Gradient, Texture and Picture are left as they are.
        /// </summary>
        private void formatBackground()
        {
            XmlNode xmlBackground = m_originalDocument.DocumentElement.SelectSingleNode("background");
            if (xmlBackground != null)
            {
                switch (xmlBackground.Attributes["Type"].Value)
                {
                    case "Gradient":
                        // FillBackgroundColor is read by character position. Index 1 must be 'E'
                        // for any change to happen, index 6 picks darken when it is '1' and
                        // lighten otherwise, and the text from index 7 on is parsed as hex. For
                        // example, if the text from index 7 is "80" and index 6 is '1', the
                        // attribute becomes "fill darken(128)".
                        XmlNode gradientFillBg = xmlBackground.SelectSingleNode("gradient/@FillBackgroundColor");
                        if (gradientFillBg != null && gradientFillBg.Value[1] == 'E') //Check for enable gradient fill.
                        {
                            int fillBgNumber = Int32.Parse(gradientFillBg.Value.Substring(7), System.Globalization.NumberStyles.HexNumber);
                            if (gradientFillBg.Value[6] == '1')
                            {
                                gradientFillBg.Value = "fill darken(" + fillBgNumber + ")";
                            }
                            else
                            {
                                gradientFillBg.Value = "fill lighten(" + fillBgNumber + ")";
                            }
                        }
                        break;
                    // Texture and picture backgrounds carry base64 image data that is decoded into
                    // the picture bank under a new id.
                    case "Texture":
                    case c_PICTURE:
                        ConvertImageData(xmlBackground);
                        break;
                }
            }
        }

        /// <summary>
        /// The watermark image element is decoded and given its id here, before ConvertHFElements
        /// copies the watermark into headers, so every copy carries the same id as the bank entry.
        /// </summary>
        private void formatWatermark()
        {
            XmlNode xmlWatermark = m_originalDocument.DocumentElement.SelectSingleNode("watermark/image");
            if (xmlWatermark != null)
            {
                ConvertImageData(xmlWatermark);
            }

        }

        /// <summary>
        /// Numbers list definitions for the numbering part. Each list style gets its zero-based
        /// position, and list-format elements with LfoStyleName get ids starting after the last
        /// style. A list-format without an id shares a new id with every later one that has the
        /// same LfoStyleName and Name. Formats that already have an id still advance the counter,
        /// so ids can skip. For example, with two styles and formats A and B sharing a name pair
        /// plus a different C, A and B get 2 and C gets 4.
        /// </summary>
        private void formatListStyles()
        {
            XmlNodeList listStyles = m_originalDocument.DocumentElement.SelectNodes(c_PATH_LISTSTYLE);
            int index = 0;
            foreach (XmlNode style in listStyles)
            {
                SetId(style, index);
                index++;
            }

            XmlNodeList listFormats = m_originalDocument.DocumentElement.SelectNodes("descendant::list-format[@LfoStyleName]");
            if (listFormats.Count != 0)
            {
                int id = listStyles.Count;
                foreach (XmlNode listFormat in listFormats)
                {
                    string lfoStyleName = listFormat.Attributes["LfoStyleName"].Value;
                    string name = listFormat.Attributes["Name"].Value;
                    // Only later formats still without an id are candidates, so a format numbered
                    // here is not renumbered when the outer loop reaches it.
                    XmlNodeList followingFormats = listFormat.SelectNodes("following::list-format[@LfoStyleName and not(@id)]");
                    List<XmlNode> sameFormats = new List<XmlNode>();
                    foreach (XmlNode followingFormat in followingFormats)
                    {
                        XmlAttribute followingName = followingFormat.Attributes["Name"];
                        if (followingFormat.Attributes["LfoStyleName"].Value == lfoStyleName && followingName != null && followingName.Value == name)
                        {
                            sameFormats.Add(followingFormat);
                        }
                    }
                    if (listFormat.Attributes["id"] == null)
                    {
                        SetId(listFormat, id);
                    }
                    foreach (XmlNode sameFormat in sameFormats)
                    {
                        SetId(sameFormat, id);
                    }
                    id++;
                }
            }
        }

        /// <summary>
        /// Handles headers/footers before body paragraphs, so header/footer fields, footnotes and
        /// images take the lower counter values. Only top-level body items are listed here; nested
        /// ones are reached through formatParagraph's recursion.
        /// </summary>
        private void formatTableLevels()
        {
            XmlNodeList sections = m_originalDocument.DocumentElement.SelectNodes(c_PATH_SECTION);
            XmlNodeList paragraphs = m_originalDocument.DocumentElement.SelectNodes("sections/section/body/paragraphs/item");
            XmlNodeList characterFormats = m_originalDocument.DocumentElement.SelectNodes("descendant::character-format");

            formatHF(sections);
            foreach (XmlNode node in paragraphs)
            {
                formatParagraph(node);
            }

        }

        /// <summary>
        /// incrementId runs across all sections, so header/footer elements are numbered 0, 1, 2 and
        /// so on in section order. Missing kinds use no number; for example, two sections with all
        /// six kinds get ids 0 to 11.
        /// </summary>
        private void formatHF(XmlNodeList sections)
        {
            int incrementId = 0;
            foreach (XmlNode section in sections)
            {
                ConvertHFElements(section, "first-page-header", ref incrementId);
                ConvertHFElements(section, "first-page-footer", ref incrementId);
                ConvertHFElements(section, "odd-header", ref incrementId);
                ConvertHFElements(section, "odd-footer", ref incrementId);
                ConvertHFElements(section, "even-header", ref incrementId);
                ConvertHFElements(section, "even-footer", ref incrementId);
            }
        }

        /// <summary>
        /// Formats the paragraphs of one header/footer, copies the watermark into headers, and
        /// numbers the element for SaveHeaderFooter. The root must have a watermark element, since
        /// its clone is taken before any null check. A fresh deep clone is made on each call, so
        /// every header receives its own copy.
        /// </summary>
        private void ConvertHFElements(XmlNode section, string type, ref int idNumber)
        {
            XmlNode result = section.SelectSingleNode(c_PATH_HEADER_FOOTER + type);

            // Chek for adding watermark to headers
            XmlNode watermarkPattern = m_originalDocument.DocumentElement.SelectSingleNode("watermark").Clone();
            if (result != null)
            {
                XmlNodeList resultChildream = result.SelectNodes("paragraphs/item");

                if (resultChildream != null)
                    foreach (XmlNode resultChild in resultChildream)
                    {
                        formatParagraph(resultChild);
                    }
                // Only headers receive the watermark, and only when WatermarkType is not
                // NoWatermark. Odd and even headers mark the copied image with watermark="true",
                // while a first-page header keeps its copy unmarked.
                if (type == "first-page-header" || type == "even-header" || type == "odd-header")
                {
                    if (watermarkPattern.Attributes["WatermarkType"].Value != "NoWatermark")
                    {
                        if (type != "first-page-header" && watermarkPattern.SelectSingleNode("image") != null)
                        {
                            XmlAttribute xmlAttributeID = m_originalDocument.CreateAttribute("watermark");
                            xmlAttributeID.Value = "true";
                            watermarkPattern.SelectSingleNode("image").Attributes.Append(xmlAttributeID);
                        }
                        result.AppendChild(watermarkPattern);
                    }
                }
                // Giving unique Id for tabs
                SetId(result, idNumber++);
            }
        }

        /// <summary>
        /// Dispatches one body item by its type attribute, which must be present. Paragraphs get
        /// their list id, style name and child items converted; tables are split and gridded; any
        /// other type is left unchanged.
        /// </summary>
        private void formatParagraph(XmlNode node)
        {
            if (node.NodeType != XmlNodeType.Whitespace)
            {
                if (node.Attributes["type"].InnerText == c_PARAGRAPH)
                {
                    formatMultilevelListFormat(node);
                    convertStylesId(node);
                    formatItems(node);
                }
                if (node.Attributes["type"].InnerText == c_TABLE)
                {
                    formatTable(node);
                }
            }
        }
        /// <summary>
        /// Replaces the numeric style reference with the matching style's Name without spaces. For
        /// example, a style with id "3" named "Heading 1" turns ref="3" into ref="Heading1". If no
        /// style id matches, the reference stays unchanged.
        /// </summary>
        private void convertStylesId(XmlNode node)
        {
            XmlNode styleFormat = node.SelectSingleNode("style");
            XmlNodeList styles = m_originalDocument.DocumentElement.SelectNodes(c_PATH_STYLE);

            if (styleFormat != null)
            {
                foreach (XmlNode style in styles)
                {
                    if (style.Attributes["id"].Value == styleFormat.Attributes["ref"].Value)
                    {
                        styleFormat.Attributes["ref"].Value = style.Attributes["Name"].Value.Replace(" ", "");
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// For a list-format that names a list style directly (Name but no LfoStyleName), sets its
        /// id to the zero-based position of the first list style with that Name. This is the same
        /// numbering formatListStyles gives the styles, and there is no id when nothing matches.
        /// The paragraph must have a list-format child.
        /// </summary>
        private void formatMultilevelListFormat(XmlNode node)
        {
            XmlNode listFormat = node.SelectSingleNode("list-format");
            XmlNodeList listStyles = m_originalDocument.DocumentElement.SelectNodes(c_PATH_LISTSTYLE);
            if (listFormat.Attributes["LfoStyleName"] == null && listFormat.Attributes["Name"] != null)
            {
                int i = 0;
                foreach (XmlNode style in listStyles)
                {
                    if (style.Attributes["Name"].Value == listFormat.Attributes["Name"].Value)
                    {
                        SetId(listFormat, i);
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Walks the child items of one paragraph in document order. Typed items are rewritten by
        /// kind, and untyped items are text runs handed to formatRun.
        /// </summary>
        private void formatItems(XmlNode node)
        {
            //contain the paragraphs and tables
            XmlNodeList items = node.SelectNodes(c_PATH_PARAGRAPH_ITEM);
            if (items != null)
            {
                int itemCounter = 0;

                foreach (XmlNode item in items)
                {
                    #region Items
                    if (item.Attributes["type"] != null)
                    {
                        switch (item.Attributes["type"].InnerText)
                        {
                            case c_BOOKMARK_START:
                                // Bookmark starts are numbered 0, 1, 2 and so on in the order they
                                // are met; this numbering is separate from the shared counter.
                                int id = m_bookmarkCollection.Add(item.Attributes[c_BOOKMARK_NAME].Value);
                                SetId(item, id);
                                break;
                            case c_BOOKMARK_END:
                                // The end takes the number recorded for its name. With duplicate
                                // names, the first start with that name wins. An end whose name
                                // has no recorded start gets no id, because the lookup yields no
                                // number and the parse failure is caught.
                                string realBookmarkID = m_bookmarkCollection[item.Attributes[c_BOOKMARK_NAME].Value];
                                try
                                {
                                    int finalBookmarkID = int.Parse(realBookmarkID);
                                    SetId(item, finalBookmarkID);
                                }
                                catch (Exception)
                                {

                                }
                                break;
                            case c_FOOTNOTE:
                                formatFootnote(item);
                                break;
                            case c_SYMBOL:
                                //used for converting Symbol's char code to hex
                                const string symbolType = "F0";
                                // The decimal code is turned into upper-case hex behind "F0"; for
                                // example, 183 becomes "B7" and then "F0B7".
                                int charCode = int.Parse(item.Attributes[c_CHAR_CODE].InnerText);
                                string charCodeStr = Convert.ToString(charCode, 16);
                                item.Attributes[c_CHAR_CODE].InnerText = symbolType + charCodeStr.ToUpper();
                                break;
                            case c_COMMENT:
                                formatComment(item);
                                break;
                            case c_PICTURE:
                                ConvertImageData(item);
                                break;
                            case c_PICTUREBOX:
                                // Text box content is a nested body, so its paragraphs go through
                                // the same recursive formatting as the main document.
                                XmlNodeList textBoxParagraphs = item.SelectNodes(c_PATH_PARAGRAPH_ITEM_MAIN);
                                foreach (XmlNode textBoxParagraph in textBoxParagraphs)
                                {
                                    formatParagraph(textBoxParagraph);
                                }
                                break;
                            case c_FIELD:
                            case c_CHECK_BOX_FORM_FIELD:
                            case c_DROP_DOWN_FORM_FIELD:
                            case c_TEXT_FORM_FIELD:
                            case c_TOC:
                                //Sets unic number for Field Instruction and Separate type.
                                formatField(item);
                                break;
                        }
                    }
                    else
                    {
                        formatRun(item);
                        // If formatRun replaced this paragraph, the paragraph is now detached, and
                        // processing of its remaining items stops.
                        if (node.ParentNode == null)
                            return;
                    }
                    #endregion Items
                    itemCounter++;
                }
            }
        }

        /// <summary>
        /// Splits a run whose text contains line breaks into separate paragraphs. CR and LF each
        /// split, so "a\r\nb" gives "a", "" and "b". Empty pieces are dropped except the last, so
        /// that yields two paragraphs, while "a\n" yields "a" plus an empty final one. Each new
        /// paragraph copies the enclosing paragraph's paragraph-format, character-format,
        /// list-format (all three required) and optional style, and holds a copy of this run with
        /// one piece of text. The copies are inserted before the original paragraph in order, and
        /// then the original is removed.
        /// </summary>
        void formatRun(XmlNode node)
        {
            XmlNode text = node.SelectSingleNode("text");
            char[] splitSequence = { '\r', '\n' };
            string[] seperator = text.InnerXml.Split(splitSequence);
            if (text != null && seperator.Length > 1)
            {
                XmlNode parent = node.SelectSingleNode("ancestor::paragraphs[1]");
                XmlNode paragraph = node.SelectSingleNode("ancestor::item[@type = 'Paragraph']");
                for (int i = 0; i < seperator.Length; i++)
                {
                    string str = seperator[i];
                    if (str.Length > 0 || i == seperator.Length - 1)
                    {
                        XmlNode para = m_originalDocument.CreateElement("item");
                        XmlAttribute att = m_originalDocument.CreateAttribute("type");
                        att.Value = c_PARAGRAPH;
                        para.Attributes.Append(att);
                        para.AppendChild(paragraph.SelectSingleNode("paragraph-format").Clone());
                        para.AppendChild(paragraph.SelectSingleNode("character-format").Clone());
                        para.AppendChild(paragraph.SelectSingleNode("list-format").Clone());
                        XmlNode style = paragraph.SelectSingleNode("style");
                        if (style != null)
                            para.AppendChild(style.Clone());

                        XmlNode items = m_originalDocument.CreateElement("items");

                        XmlNode n = node.Clone();
                        n.SelectSingleNode("text").InnerXml = str;
                        items.AppendChild(n);
                        para.AppendChild(items);
                        parent.InsertBefore(para, paragraph);
                    }
                }
                parent.RemoveChild(paragraph);
            }
        }

        /// <summary>
        /// Gives a field start a new id and links it to its own end. The scan counts starts (items
        /// with FieldType, or TOC items) against FieldEnd marks, beginning at one for this field.
        /// For example, start F1, start F2, end, end gives counts 2 and 1 at the first end, then 2
        /// and 2 at the second, which gets F1's id. Separators and ParentFieldId on items in
        /// between receive this id, and because nested fields are processed later, SetId and Append
        /// overwrite those with the inner field's id.
        /// </summary>
        private void formatField(XmlNode node)
        {
            int id = GetNextId();
            SetId(node, id);

            //find the end of fields to create parent-field connection
            XmlNodeList allFollowingElements = node.SelectNodes("following::item");
            int fieldCount = 0;
            int beginFieldCount = 1;
            foreach (XmlNode item in allFollowingElements)
            {
                if (item.Attributes["FieldType"] != null ||
                    (item.Attributes["type"] != null && item.Attributes["type"].Value == c_TOC))
                    beginFieldCount++; //there is new field, and we need to increse the counter
                if (item.Attributes["FieldMarkType"] != null && item.Attributes["FieldMarkType"].Value == "FieldEnd")
                    fieldCount++; //the field is ended and we are decreasing the counter
                if (fieldCount == beginFieldCount)
                {
                    SetId(item, id); //the last item should be the pair of our opened field
                    break;
                }
                if (item.Attributes["FieldMarkType"] != null && item.Attributes["FieldMarkType"].Value == "FieldSeparator")
                {
                    SetId(item, id);
                }
                XmlAttribute parentFieldAttribute = m_originalDocument.CreateAttribute("ParentFieldId");
                parentFieldAttribute.Value = id.ToString();
                item.Attributes.Append(parentFieldAttribute);
            }
            formatFieldType(node);
        }

        /// <summary>
        /// Params is a bit-packed integer. Bits 2 to 6 (mask 124) give form_type, and single bits
        /// decide HelpType, StatusType, Enabled and CalculateOnExit. For example, Params 516 has
        /// 512 set, so Enabled is not added, and it gives form_type 1, so a checkbox gets
        /// Checked="true". For a dropdown, form_type becomes DropDownSelectedIndex.
        /// </summary>
        private void formatFieldType(XmlNode node)
        {
            XmlAttribute paramsAttribute = node.Attributes["Params"];
            if (paramsAttribute != null)
            {
                int OptionParams = int.Parse(paramsAttribute.Value);
                int form_type = (OptionParams & 124) >> 2;

                if ((OptionParams & 128) == 128)
                {
                    XmlAttribute helpTypeAttribute = m_originalDocument.CreateAttribute("HelpType");
                    helpTypeAttribute.Value = "text";
                    node.Attributes.Append(helpTypeAttribute);
                }

                if ((OptionParams & 256) == 256)
                {
                    XmlAttribute statusTypeAttribute = m_originalDocument.CreateAttribute("StatusType");
                    statusTypeAttribute.Value = "text";
                    node.Attributes.Append(statusTypeAttribute);
                }

                if ((OptionParams & 512) == 0)
                {
                    XmlAttribute enabledAttribute = m_originalDocument.CreateAttribute("Enabled");
                    enabledAttribute.Value = "true";
                    node.Attributes.Append(enabledAttribute);
                }

                if ((OptionParams & 16384) == 0)
                {
                    XmlAttribute calculateOnExitAttribute = m_originalDocument.CreateAttribute("CalculateOnExit");
                    calculateOnExitAttribute.Value = "false";
                    node.Attributes.Append(calculateOnExitAttribute);
                }
                if (form_type == 1 && node.Attributes["type"].InnerText == c_CHECK_BOX_FORM_FIELD)
                {
                    XmlAttribute checkedAttribute = m_originalDocument.CreateAttribute("Checked");
                    checkedAttribute.Value = "true";
                    node.Attributes.Append(checkedAttribute);
                }
                if (node.Attributes["type"].InnerText == c_DROP_DOWN_FORM_FIELD)
                {
                    XmlAttribute dropDownSelectedIndexAttribute = m_originalDocument.CreateAttribute("DropDownSelectedIndex");
                    dropDownSelectedIndexAttribute.Value = form_type.ToString();
                    node.Attributes.Append(dropDownSelectedIndexAttribute);
                }
            }
        }

        /// <summary>
        /// Gives a footnote a new id, formats its own body paragraphs, and replaces its
        /// reference-mark text with its ordinal.
        /// </summary>
        private void formatFootnote(XmlNode node)
        {
            SetId(node, GetNextId());

            XmlNodeList childItems = node.SelectNodes(c_PATH_PARAGRAPH_ITEM_MAIN);

            if (childItems != null)
            {
                foreach (XmlNode child in childItems)
                {
                    formatParagraph(child);
                }
            }
            //used for converting Symbol's char code to hex
            if (node.Attributes["SymbolCode"] != null)
            {
                const string symbolType = "F0";
                int symbolCode = int.Parse(node.Attributes["SymbolCode"].InnerText);
                string symbolCodeStr = Convert.ToString(symbolCode, 16);
                node.Attributes["SymbolCode"].InnerText = symbolType + symbolCodeStr;
            }
            XmlNodeList textElements = node.SelectNodes("descendant::text");
            // The preceding axis excludes ancestors and counts endnotes too, since they share the
            // Footnote type; so the third note of either kind in document order writes "3". This
            // must happen before replaceEmptyChars deletes the "&#x2;" marker text it looks for.
            int indexOfSymbol = node.SelectNodes("preceding::item[@type = 'Footnote']").Count + 1;
            foreach (XmlNode textNode in textElements)
            {
                const string symbol = "&#x2;";

                if (textNode.InnerXml == symbol)
                {

                    textNode.InnerXml = indexOfSymbol.ToString();
                }

            }
        }

        /// <summary>
        /// Decodes the base64 text of the node's image child into a Metafile when IsMetafile is
        /// "true", and a Bitmap otherwise. The image is stored in the picture bank under a fresh id
        /// that is also written on the node. The memory stream is left open, because an Image built
        /// from a stream reads from that stream for the image's lifetime.
        /// </summary>
        private void ConvertImageData(XmlNode node)
        {
            int id = GetNextId();
            SetId(node, id);
            XmlNode imageData = node.SelectSingleNode("image");
            byte[] imageBytes = Convert.FromBase64String(imageData.InnerText);
            MemoryStream ms = new MemoryStream(imageBytes);
            Image im;
            if (node.Attributes["IsMetafile"] != null && node.Attributes["IsMetafile"].Value == "true")
            {
                im = new Metafile(ms);
            }
            else
                im = new Bitmap(ms);
            m_resultPictureBankData.Add(id.ToString(), im);
        }

        /// <summary>
        /// Gives a comment a new id and, when comment-format has a non-zero BookmarkStartPos,
        /// places start and end anchor items in the preceding text. Without an end position, the
        /// end anchor goes directly before the comment item. Without a start position, no anchors
        /// are added. The comment's own body paragraphs are then formatted.
        /// </summary>
        private void formatComment(XmlNode node)
        {
            int id = GetNextId();
            SetId(node, id);

            int anchorStartPosition = 0;
            XmlAttribute anchorStartXmlAttribute = node.SelectSingleNode("comment-format").Attributes["BookmarkStartPos"];
            if (anchorStartXmlAttribute != null)
                anchorStartPosition = int.Parse(anchorStartXmlAttribute.Value);
            if (anchorStartPosition != 0)
            {
                setAnchorTag("BookmarkStartPos", node, id);
                XmlAttribute anchorEndXmlAttribute = node.SelectSingleNode("comment-format").Attributes["BookmarkEndPos"];
                if (anchorEndXmlAttribute != null)
                {
                    setAnchorTag("BookmarkEndPos", node, id);
                }
                else
                {
                    addAnchorTags(c_COMMENT_ANCHOR_END, node, 0, id);
                }
            }

            XmlNodeList childItems = node.SelectNodes(c_PATH_PARAGRAPH_ITEM_MAIN);
            foreach (XmlNode child in childItems)
            {
                formatParagraph(child);
            }
        }

        /// <summary>
        /// Converts a character distance into an anchor placement. Starting from the nearest
        /// preceding node and moving backward, it subtracts each node's length and skips nodes
        /// inside other comments. When the remaining distance is no larger than a node's length,
        /// the anchor goes into that node. For example, "Hello world" with distance 5 anchors at
        /// the run, which addAnchorTags splits before "world". A distance of zero instead puts an
        /// end anchor before the comment.
        /// </summary>
        private void setAnchorTag(string type, XmlNode node, int id)
        {
            int position = int.Parse(node.SelectSingleNode("comment-format").Attributes[type].Value);
            if (position < 0)
            {
                position *= -1;
            }
            if (position != 0)
            {
                // preceding::node() is in document order and excludes ancestors, so counting down
                // from the end walks backward from the comment. A run's descendants are visited
                // before the run itself and count as zero.
                XmlNodeList nodelist = node.SelectNodes("preceding::node()");
                XmlNode parentNode = node.SelectSingleNode("ancestor::item[@type = 'Paragraph']");
                //descreasingItem means next value (preceding console node tag)
                for (int index = nodelist.Count - 1; index > 0; index--)
                {
                    // object for detecting node. take the next node.
                    XmlNode previousNode = nodelist[index];
                    int descreasingItem = 0;
                    XmlNode indexOfComent = previousNode.SelectSingleNode("ancestor::item[@type = 'Comment']");
                    //not get any or no comment tag contain the node. if comment tag contain node return in index the node locate number.
                    if (indexOfComent == null)
                    {
                        switch (previousNode.Name)
                        {
                            //little missunderstanding the name of tags are same.consider the tag's type.
                            //item tag's type depend of tags attribute type.if attribute type == empty or attribute type value        
                            //tag's type compare is needed because type depend on its attribute.
                            case "item":
                                XmlAttribute pType = previousNode.Attributes["type"];
                                if (pType != null)
                                {
                                    switch (pType.Value)
                                    {
                                        case c_SYMBOL:
                                        case c_PICTURE:
                                            descreasingItem = 1;
                                            break;
                                        case c_COMMENT:
                                            descreasingItem = 1;
                                            break;
                                        case c_FIELD:
                                            // A field's length is taken as the total length of its
                                            // FieldType, FieldValue, TextFormat (unless "None")
                                            // and FieldFormatting strings.
                                            descreasingItem = previousNode.Attributes["FieldType"].Value.Length;
                                            if (previousNode.Attributes["FieldValue"] != null)
                                                descreasingItem += previousNode.Attributes["FieldValue"].Value.Length;
                                            if (previousNode.Attributes["TextFormat"] != null && previousNode.Attributes["TextFormat"].Value != "None")
                                                descreasingItem += previousNode.Attributes["TextFormat"].Value.Length;
                                            if (previousNode.Attributes["FieldFormatting"] != null)
                                                descreasingItem += previousNode.Attributes["FieldFormatting"].Value.Length;
                                            break;
                                        default:
                                            descreasingItem = 0;
                                            break;
                                    }
                                }
                                else
                                {
                                    XmlNode textNode = previousNode.SelectSingleNode("text");
                                    if (textNode != null)
                                    {
                                        descreasingItem = textNode.InnerText.Length;
                                    }
                                }

                                // for Tables 
                                // row does not have any paragraph cell should be decrease 1;
                                XmlNode tempParent = previousNode.SelectSingleNode("ancestor::item[@type='Paragraph']");
                                if (parentNode != tempParent && tempParent != null)
                                {
                                    XmlNode cell1 = tempParent.SelectSingleNode("ancestor::cell");
                                    XmlNode cell2 = parentNode.SelectSingleNode("ancestor::cell");

                                    if (cell1 == cell2 || (cell1 == null && cell2 != null))
                                    {
                                        position--;
                                    }
                                    parentNode = tempParent;
                                }
                                break;
                            case "row":
                            case "cell":
                                descreasingItem = 1;
                                break;
                        }
                        if (position > descreasingItem)
                        {
                            position -= descreasingItem;
                        }
                        else
                        {
                            switch (type)
                            {
                                case "BookmarkStartPos":
                                    addAnchorTags(c_COMMENT_ANCHOR_START, previousNode, position, id);
                                    return;
                                case "BookmarkEndPos":
                                    addAnchorTags(c_COMMENT_ANCHOR_END, previousNode, position, id);
                                    return;
                            }
                        }
                    }
                }
            }
            else
            {
                addAnchorTags(c_COMMENT_ANCHOR_END, node, 0, id);
            }
        }

        /// <summary>
        /// This method adds anchor tag for comment.
        /// </summary>
        /// <param name="type">Anchor type(CommentAnchorStart or CommentAnchorEnd)</param>
        /// <param name="itemNode">Node which containing the start/end position of anchor</param>
        /// <param name="position">Position of anchor in itemNode</param>
        /// <param name="id">Id of the comment</param>
        private void addAnchorTags(string type, XmlNode itemNode, int position, int id)
        {
            XmlNode currentNode = itemNode.ParentNode;
            XmlNode comentAnchorTag = m_originalDocument.CreateElement("item");
            XmlAttribute typeAttribute = m_originalDocument.CreateAttribute("type");
            typeAttribute.Value = type;
            XmlAttribute idAttribute = m_originalDocument.CreateAttribute("id");
            idAttribute.Value = id.ToString();
            comentAnchorTag.Attributes.Append(typeAttribute);
            comentAnchorTag.Attributes.Append(idAttribute);
            XmlNode insertedNode;
            if (itemNode.Name == "item" && itemNode.Attributes["type"] == null)
            {
                //splitting text to get correct position of anchor tag
                string itemText = itemNode.SelectSingleNode("text").InnerText;
                string restItemText = itemText.Substring(itemText.Length - position);
                insertedNode = itemNode.Clone();
                insertedNode.SelectSingleNode("text").InnerText = restItemText;
                itemNode.SelectSingleNode("text").InnerText = itemText.Remove(itemText.Length - position, position);
                currentNode.InsertAfter(insertedNode, itemNode);
            }
            else
            {
                insertedNode = itemNode;
            }
            currentNode.InsertBefore(comentAnchorTag, insertedNode);
        }

        private void formatTable(XmlNode table)
        {
            // These are the rows' table-format elements, not the rows themselves; the list is
            // fixed at this moment.
            XmlNodeList tablerows = table.SelectNodes(c_PATH_PARAGRAPH_ITEM_TYPE);

            // A row whose table-format differs from the next row's starts a new table. The
            // following rows are moved into a new sibling table item, which is then processed
            // recursively. The node list was taken before the move, so the loops stop at the last
            // row that stayed in this table.
            int rowCount = tablerows.Count;
            for (int i = 0; i < rowCount - 1; i++)
            {
                if (tablerows[i].InnerXml != tablerows[i + 1].InnerXml)
                {
                    // AppendChild moves each following row out of this table, so the new sibling
                    // table holds only rows, starting after row i; for formats A,A,B,B, the last
                    // two rows move.
                    XmlNodeList followingSibling = tablerows[i].ParentNode.SelectNodes("following-sibling::row");
                    XmlDocument doc = table.OwnerDocument;
                    XmlNode newTableNode = doc.CreateElement("item");
                    XmlAttribute newType = doc.CreateAttribute("type");
                    newType.Value = c_TABLE;
                    newTableNode.Attributes.Append(newType);
                    XmlNode newTableRowsNode = doc.CreateElement("rows");
                    foreach (XmlNode n in followingSibling)
                    {
                        newTableRowsNode.AppendChild(n);
                    }
                    newTableNode.AppendChild(newTableRowsNode);
                    table.ParentNode.InsertAfter(newTableNode, table);
                    formatTable(newTableNode);
                    // Stops both loops at the last row that stayed in this table; the moved rows
                    // were already handled by the recursive call.
                    rowCount = i + 1;
                }

            }
            // Gridding runs after the split, so it sees only the rows left in this table; it
            // appends a tblGrid child, which the left-offset step below reads and extends.
            ColsSetter adjuster = new ColsSetter();
            adjuster.SetTableNode(table);
            adjuster.CalculateColsWidth();

            // From the second row on, a LeftOffset larger than the previous row's, or any offset
            // after a row with none, becomes a GridBefore count. LeftOffset is scaled by 20, the
            // same factor CalculateColsWidth applies to cell widths.
            for (int i = 1; i < rowCount; i++)
            {
                if (tablerows[i].Attributes["LeftOffset"] != null)
                {
                    //left offset of rows must be the same but some time not the same. so we need to calculate the right left offset
                    float lefteOffset1 = float.Parse(tablerows[i].Attributes["LeftOffset"].Value, CultureInfo.InvariantCulture);
                    float lefteOffset2 = 0;
                    if (tablerows[i - 1].Attributes["LeftOffset"] != null)
                    {
                        lefteOffset2 = float.Parse(tablerows[i - 1].Attributes["LeftOffset"].Value, CultureInfo.InvariantCulture);
                    }

                    if (lefteOffset2 == 0 || lefteOffset1 > lefteOffset2)
                    {
                        //if the row left offset more then the table left offset we need to add some gridColls to table (like row grid befor)
                        XmlAttribute tableRowGridBeforeAttribute = m_originalDocument.CreateAttribute("GridBefore");
                        XmlNodeList gridcolls = table.SelectNodes("tblGrid/gridCol");
                        float sum = 0;
                        int collIndex = 0;
                        // Counts the grid columns needed to cover the offset. With columns 1440
                        // and 1440, offset 90 gives 1800, and the second column reaches it, so
                        // GridBefore is 1. Offset 200 gives 4000, which both columns cannot reach,
                        // so a 1120-wide column is appended and GridBefore is 3.
                        foreach (XmlNode gridcoll in gridcolls)
                        {
                            float w = float.Parse(gridcoll.Attributes["w"].Value, CultureInfo.InvariantCulture);
                            sum += w;
                            if (sum >= (lefteOffset1 * 20))
                                break;
                            collIndex++;
                        }
                        if (sum < (lefteOffset1 * 20))
                        {
                            XmlElement newgridcoll = m_originalDocument.CreateElement("gridCol");
                            XmlAttribute gridWidthAttribute = m_originalDocument.CreateAttribute("w");

                            gridWidthAttribute.Value = ((lefteOffset1 * 20) - sum).ToString(CultureInfo.InvariantCulture);
                            newgridcoll.Attributes.Append(gridWidthAttribute);
                            table.SelectSingleNode("tblGrid").AppendChild(newgridcoll);
                            collIndex++;
                        }
                        tableRowGridBeforeAttribute.Value = collIndex.ToString();
                        tablerows[i].Attributes.Append(tableRowGridBeforeAttribute);
                    }
                }
            }

            // Formats every paragraph in this table's remaining cells; a table nested in a cell
            // returns here through formatParagraph.
            XmlNodeList tableCells = table.SelectNodes(c_PATH_PARAGRAPH_ITEM_TABLE_CELL);
            foreach (XmlNode tableCell in tableCells)
            {
                formatParagraph(tableCell);
            }
        }

        /// <summary>
        /// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
        /// calling this again overwrites the id instead of adding a second one. The attribute is
        /// created by the intermediate tree, so the node must belong to it.
        /// </summary>
        private void SetId(XmlNode node, int idNumber)
        {
            XmlAttribute xmlAttributeID = m_originalDocument.CreateAttribute("id");
            xmlAttributeID.Value = idNumber.ToString();
            node.Attributes.Append(xmlAttributeID);
        }
        /// <summary>
        /// Post-increment returns the current value, so successive calls give 2, 3, 4 and so on.
        /// </summary>
        int GetNextId()
        {
            return this.idCount++;
        }

        /// <summary>
        /// Pairs a bookmark name (Id) with the sequential number assigned to it (BookmarkID, kept
        /// as a string).
        /// </summary>
        internal class Bookmark
        {
            private string m_Id;
            private string m_bookmarkID;

            public string Id
            {
                get { return m_Id; }
                set { m_Id = value; }
            }

            public string BookmarkID
            {
                get { return m_bookmarkID; }
                set { m_bookmarkID = value; }
            }
        }

        /// <summary>
        /// Keeps its own counter, separate from ArrayList.Count, so the numbers handed out start at
        /// 0 and rise by one per Add.
        /// </summary>
        internal class BookmarkCollection : ArrayList
        {
            private int count;

            /// <summary>
            /// Linear search by bookmark name that returns the number of the first match, or an
            /// empty string when the name is unknown.
            /// </summary>
            public string this[string id]
            {
                get
                {
                    string value = string.Empty;
                    foreach (Bookmark item in this)
                    {
                        if (item.Id == id)
                        {
                            value = item.BookmarkID;
                            break;
                        }
                    }
                    return value;
                }
            }

            /// <summary>
            /// Assigns the next number to the given Bookmark, overwriting any BookmarkID it had,
            /// and returns that number.
            /// </summary>
            public override int Add(object obj)
            {
                (obj as Bookmark).BookmarkID = count.ToString();
                count++;
                base.Add(obj);
                return count - 1;
            }


            /// <summary>
            /// Creates and stores a bookmark for the name and returns its number; a repeated name
            /// gets a new number but is never found by the indexer.
            /// </summary>
            public int Add(string id)
            {
                Bookmark bookmark = new Bookmark();
                bookmark.Id = id;
                bookmark.BookmarkID = count.ToString();
                count++;
                base.Add(bookmark);
                return count - 1;
            }
        }

        /// <summary>
        /// DOCX double value wrapper class.
        /// </summary>
        internal class DXDouble
        {
            private double m_value;

            public double Value
            {
                get { return m_value; }
                set { m_value = value; }
            }

            public DXDouble()
            {

            }

            public DXDouble(double val)
            {
                m_value = val;
            }
        }

        /// <summary>
        /// Simple collection of double values
        /// </summary>
        internal class DXDoubleCollection : ArrayList
        {
            public int Add(DXDouble item)
            {
                return base.Add((object)item);
            }
            public int Add(double value)
            {
                return this.Add(new DXDouble(value));
            }
            /// <summary>
            /// Returns the distance from Pos to the first cell boundary strictly after it, or 0
            /// when Pos is at or past the row's end. For example, widths 100 and 50 give 100 at Pos
            /// 0, 50 at Pos 100, and 0 at Pos 150.
            /// </summary>
            public double GetValueOfPos(double Pos)
            {
                double Offset = 0.0, Result;
                foreach (DXDouble val in this)
                {
                    Offset += val.Value;
                    if (Offset > Pos)
                    {
                        Result = Offset - Pos;
                        return Result;
                    }
                }
                return 0;
            }
            /// <summary>
            /// Counts how many grid columns a cell from posBegin to posEnd covers, and returns as
            /// soon as a column boundary equals posEnd exactly. For example, columns 50, 50, 50
            /// give 2 for a cell from 0 to 100 and 1 for a cell from 100 to 150. Without an exact
            /// match, the count of columns ending past posBegin is returned.
            /// </summary>
            public int GetCollIndex(double posBegin, double posEnd)
            {
                int index = 1;
                double summ = 0;
                foreach (DXDouble val in this)
                {
                    summ += val.Value;
                    if (posEnd == summ)
                    {
                        return index;
                    }
                    if (summ > posBegin)
                        index++;
                }
                return index - 1;
            }
        }

        /// <summary>
        /// Simple collection of DXDoubleCollection values
        /// </summary>
        internal class DXDoubleCollectionCollection : ArrayList
        {
            public int Add(DXDoubleCollection item)
            {
                return base.Add((object)item);
            }
        }

        /// <summary>
        /// Calculates the grid columns of a table.
        /// </summary>
        internal class ColsSetter
        {
            //DX table XML node.
            XmlNode m_table;

            //Table's grid column widths.
            DXDoubleCollection m_rowWidthCollectionTotal = new DXDoubleCollection();

            //Table's width collection holder by row.
            DXDoubleCollectionCollection m_rowWidthCollectionByRow = new DXDoubleCollectionCollection();

            //decimal separator for DOCX float values.
            private NumberFormatInfo m_usaNumberFormatInfo = new NumberFormatInfo(); //Need to convert double values to dot notation

            public ColsSetter()
            {
                m_usaNumberFormatInfo.CurrencyDecimalSeparator = ".";
            }

            /// <summary>
            /// Setting table node (DX table)
            /// </summary>
            /// <param name="table"></param>
            public void SetTableNode(XmlNode table)
            {
                m_table = table;
                XmlNodeList rows = m_table.SelectNodes(string.Format(c_PATH_XSLT, "rows", "row"));
                if (rows.Count > 0)
                {
                    foreach (XmlNode row in rows)
                    {
                        XmlNodeList cells = row.SelectNodes(string.Format(c_PATH_XSLT, "cells", "cell"));
                        if (cells.Count > 0)
                        {
                            DXDoubleCollection w = new DXDoubleCollection();
                            foreach (XmlNode cell in cells)
                            {
                                w.Add(Convert.ToDouble(cell.Attributes["Width"].InnerText, m_usaNumberFormatInfo));
                            }
                            m_rowWidthCollectionByRow.Add(w);
                        }
                    }
                }
            }


            /// <summary>
            /// This method calculate the columns count of merged table.
            /// </summary>
            public void CalculateColsWidth()
            {
                CalculateGridCollectionWidht();
                XmlElement tblGrid = m_table.OwnerDocument.CreateElement("tblGrid");
                foreach (DXDouble item in m_rowWidthCollectionTotal)
                {
                    XmlElement gridCol = m_table.OwnerDocument.CreateElement("gridCol");
                    // Widths are scaled by 20 and truncated to an integer, so a width of 50
                    // becomes w="1000".
                    gridCol.SetAttribute("w", ((int)(item.Value * 20d)).ToString());
                    tblGrid.AppendChild(gridCol);
                }
                m_table.AppendChild(tblGrid);

                double curCellWidth;
                int count;
                XmlNodeList rows = m_table.SelectNodes(string.Format(c_PATH_XSLT, "rows", "row"));
                if (rows.Count > 0)
                {
                    foreach (XmlNode row in rows)
                    {
                        XmlNodeList cells = row.SelectNodes(string.Format(c_PATH_XSLT, "cells", "cell"));
                        double offset = 0;
                        double cellWidth = 0;
                        if (cells.Count > 0)
                        {
                            foreach (XmlNode cell in cells)
                            {
                                curCellWidth = Convert.ToDouble(cell.Attributes["Width"].InnerText, m_usaNumberFormatInfo);
                                cellWidth = offset;
                                offset = offset + curCellWidth;
                                count = m_rowWidthCollectionTotal.GetCollIndex(cellWidth, offset);
                                if (count > 1)
                                {
                                    XmlAttribute collCount = cell.OwnerDocument.CreateAttribute("collcount");
                                    collCount.InnerText = count.ToString();
                                    cell.Attributes.Append(collCount);
                                }

                            }
                        }
                    }
                }
            }


            /// <summary>
            /// In DOCX, the sum of all column cell widths in any table row should be equal to the quantity of columns.
            /// Since each table row can be containing different qauntity of cells, we expand each row to have the
            /// equal number of columns.
            /// This method calculates the column widths in such way.
            /// </summary>
            void CalculateGridCollectionWidht()
            {
                double posEnd = 0;
                if (m_rowWidthCollectionByRow.Count > 0)
                {
                    bool ex = true;
                    double collIndex;

                    while (ex == true)
                    {
                        collIndex = double.MaxValue;
                        foreach (DXDoubleCollection row in m_rowWidthCollectionByRow)
                        {
                            double Penc = row.GetValueOfPos(posEnd);
                            if (collIndex > Penc)
                                collIndex = Penc;
                        }
                        if (collIndex == 0)
                            return;
                        posEnd += collIndex;
                        m_rowWidthCollectionTotal.Add(collIndex);
                    }

                }
            }

            /// <summary>
            /// Anyway no need to use this method
            /// </summary>
            /// <param name="rowWidthCollection"></param>
            void BuildRowWidthCollectionTotal(DXDoubleCollection rowWidthCollection)
            {
                m_rowWidthCollectionByRow.Add(rowWidthCollection);
            }
        }
    }
}
