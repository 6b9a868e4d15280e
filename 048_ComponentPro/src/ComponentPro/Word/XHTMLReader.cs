// Written from its callers (Body.InsertXHTML and IsValidXHTML, which WordDocument's HTML open goes through): XHTML
// read into a body's paragraphs, in its plainest form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// Reads XHTML (well-formed XML, any DTD ignored) into paragraphs: each block element (p, div, h1-h6, li, td, th,
    /// pre, blockquote) and each br starts a paragraph, text is appended as runs, bold under b and strong, italic under i
    /// and em; script, style and head content is skipped.
    /// </summary>
    internal class XHTMLReader
    {
        private static readonly XHTMLReader instance = new XHTMLReader();
        private static readonly string[] blocks = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "td", "th", "pre", "blockquote", "tr", "table", "ul", "ol", "body" };
        private static readonly string[] skipped = { "head", "script", "style", "title" };

        internal static XHTMLReader GetInstance()
        {
            return instance;
        }

        internal bool IsValidXHTML(string html, XHTMLValidationType type)
        {
            string message;
            return IsValidXHTML(html, type, out message);
        }

        /// <summary>
        /// Strict and Transitional ask for well-formed XML; None takes any text.
        /// </summary>
        internal bool IsValidXHTML(string html, XHTMLValidationType type, out string exceptionMessage)
        {
            CheckHtml(html);
            exceptionMessage = null;
            if (type == XHTMLValidationType.None)
                return true;
            try
            {
                using (XmlReader reader = CreateReader(html))
                {
                    while (reader.Read())
                    {
                    }
                }
                return true;
            }
            catch (XmlException e)
            {
                exceptionMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Inserts the paragraphs read from the html before the paragraph at paragraphIndex (at the end when it is the
        /// paragraph count). A paragraphItemIndex beyond 0 places them after that paragraph.
        /// </summary>
        internal void LoadConvertXHTMLToBody(Body body, string html, int paragraphIndex, int paragraphItemIndex)
        {
            CheckHtml(html);
            int count = body.Paragraphs.Count;
            if (paragraphIndex < 0 || paragraphIndex > count)
                throw new ArgumentOutOfRangeException("paragraphIndex");
            if (paragraphItemIndex < 0 || (paragraphItemIndex > 0 && (paragraphIndex == count || paragraphItemIndex > body.Paragraphs[paragraphIndex].Items.Count)))
                throw new ArgumentOutOfRangeException("paragraphItemIndex");

            List<Paragraph> paragraphs = Read(body.Document, html);
            int index = paragraphItemIndex > 0 ? paragraphIndex + 1 : paragraphIndex;
            foreach (Paragraph paragraph in paragraphs)
                body.Paragraphs.Insert(index++, paragraph);
        }

        private List<Paragraph> Read(WordDocument document, string html)
        {
            List<Paragraph> paragraphs = new List<Paragraph>();
            Paragraph current = null;
            int bold = 0, italic = 0, skip = 0;
            using (XmlReader reader = CreateReader(html))
            {
                while (reader.Read())
                {
                    string name = reader.LocalName.ToLowerInvariant();
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            bool empty = reader.IsEmptyElement;
                            if (Array.IndexOf(skipped, name) >= 0)
                            {
                                if (!empty) skip++;
                            }
                            else if (Array.IndexOf(blocks, name) >= 0 || name == "br")
                                current = null;
                            if (!empty && (name == "b" || name == "strong")) bold++;
                            if (!empty && (name == "i" || name == "em")) italic++;
                            break;
                        case XmlNodeType.EndElement:
                            if (Array.IndexOf(skipped, name) >= 0) skip--;
                            else if (Array.IndexOf(blocks, name) >= 0) current = null;
                            if (name == "b" || name == "strong") bold--;
                            if (name == "i" || name == "em") italic--;
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            if (skip > 0)
                                break;
                            string text = reader.Value.Replace("\r", "").Replace('\n', ' ');
                            if (current == null)
                            {
                                if (text.Trim().Length == 0)
                                    break;
                                current = new Paragraph(document);
                                paragraphs.Add(current);
                                text = text.TrimStart();
                            }
                            TextRange range = current.AppendText(text);
                            if (bold > 0) range.CharacterFormat.Bold = true;
                            if (italic > 0) range.CharacterFormat.Italic = true;
                            break;
                    }
                }
            }
            return paragraphs;
        }

        // HTML entities XML lacks are read as the characters they name.
        private static XmlReader CreateReader(string html)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.ConformanceLevel = ConformanceLevel.Auto;
            string text = html.Replace("&nbsp;", "&#160;").Replace("&copy;", "&#169;").Replace("&reg;", "&#174;");
            return XmlReader.Create(new StringReader(text), settings);
        }

        private static void CheckHtml(string html)
        {
            if (html == null)
                throw new ArgumentNullException("html");
            if (html.Length == 0)
                throw new ArgumentException("html");
        }
    }
}
