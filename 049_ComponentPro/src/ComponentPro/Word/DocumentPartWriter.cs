/*
 * Turns a document's runs, symbols, merge fields, field marks and pictures into WordprocessingML
 * elements on the shared writer c_VGR, and renumbers the relationships that runs carry. A run's
 * stored XML is copied through GetArrRelation, which gives each non-empty relationship attribute a
 * new id from GetNextRelationId and each docPr id a new drawing id. WriteRunRelations then pairs
 * old and new ids by position and files each relationship into c_POY, the per-header/footer map
 * c_WSX, the picture map c_YOY, or the chart and control lists, setting flags such as c_KNY, c_RMY
 * and c_YMY. Field nesting is kept on the stack c_LLY, which IsShapeStart and WriteFieldMark read
 * and pop when a field ends. Pictures go out as VML, or as a DrawingML inline or anchor whose
 * sizes and offsets are scaled by fixed factors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;
using ComponentPro.Word;
using ComponentPro.IO;
using System.Collections;
using ComponentPro.Word.Drawing;

namespace ComponentPro.Word
{
    /// <summary>
    /// Word document OpenXml DocumentPart part writer
    /// </summary>
    internal partial class DocumentPartWriter
    {
        #region Private methods
        /// <summary>
        /// Writes the inset attribute for this textbox.
        /// </summary>
        /// <param name="textBox"></param>
        private void WriteHeaderFooterRel(TextBox textBox)
        {
            // Each margin is rounded to three decimals, so 7.12345 becomes 7.123, before
            // formatting; a zero margin skips the rounding.
            float left = textBox.TextBoxFormat.InternalMargin.Left;
            if (left != 0)
                left = (float)Math.Round(left, 3);
            float right = textBox.TextBoxFormat.InternalMargin.Right;
            if (right != 0)
                right = (float)Math.Round(right, 3);
            float top = textBox.TextBoxFormat.InternalMargin.Top;
            if (top != 0)
                top = (float)Math.Round(top, 3);
            float bottom = textBox.TextBoxFormat.InternalMargin.Bottom;
            if (bottom != 0)
                bottom = (float)Math.Round(bottom, 3);
            // Builds the VML inset value in left, top, right, bottom order, each with a pt suffix:
            // margins 7.2, 3.6, 7.2, 3.6 give "7.2pt,3.6pt,7.2pt,3.6pt". XmlConvert keeps the
            // decimal point independent of the current culture.
            string inset = string.Empty;
            inset += XmlConvert.ToString(left) + "pt,";
            inset += XmlConvert.ToString(top) + "pt,";
            inset += XmlConvert.ToString(right) + "pt,";
            inset += XmlConvert.ToString(bottom) + "pt";

            // The attribute lands on whatever element c_VGR has open, so the caller must have
            // started the textbox element and not yet written any of its content.
            c_VGR.WriteAttributeString("inset", inset);
        }

        /// <summary>
        /// Decides from the field stack c_LLY whether an item belongs to shape content. A WordField
        /// or FieldMark counts only when the innermost open field is an embed field. A picture
        /// counts at once in that case; otherwise, like any other item, it counts whenever some
        /// field is open. An embed field's end mark is popped here, so this call changes state and
        /// should be made once per item.
        /// </summary>
        private bool IsShapeStart(ParagraphItem item)
        {
            if (item is Picture && c_LLY != null && c_LLY.Count > 0)
            {
                WordField field = c_LLY.Peek();
                if (field != null && field.FieldType == FieldType.FieldEmbed)
                    return true;
            }
            if (item is WordField || item is FieldMark)
            {
                if (c_LLY != null && c_LLY.Count > 0)
                {
                    WordField field = c_LLY.Peek();
                    if (field != null && field.FieldType == FieldType.FieldEmbed)
                    {
                        // Pop embed field end from the stack also
                        if (item is FieldMark && (item as FieldMark).Type == FieldMarkType.FieldEnd)
                            c_LLY.Pop();
                        return true;
                    }
                }
                return false;
            }
            // Items that are not fields reach here: an empty or missing stack means no enclosing
            // field.
            if (c_LLY == null || c_LLY.Count == 0)
                return false;
            return true;
        }

        #region Write run
        /// <summary>
        /// Writes the Run.
        /// </summary>
        /// <param name="runStart"></param>
        private void WriteRun(RunStart runStart)
        {
            // Without the document's WWD object nothing is written, not even an empty run element.
            if (c_SKL.WWD == null)
                return;
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            WriteRunProperties(runStart.CharacterFormat);

            // Relations must be handled before RunXml is read below, since GetArrRelation replaces
            // RunXml with the renumbered copy.
            WriteRunRelations(runStart);
            // A run with no relations still goes through GetArrRelation, so its docPr ids are
            // renumbered too.
            if (runStart.RelationsData.Count == 0)
                WriteRunItems(runStart);

            // Copies the rewritten run XML into the open r element; passing false to WriteNode
            // leaves out default attributes.
            XmlReader xmlReader = GetXmlReader(runStart.RunXml);
            c_VGR.WriteNode(xmlReader, false);
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the runs's relations.
        /// </summary>
        /// <param name="runStart"></param>
        private void WriteRunRelations(RunStart runStart)
        {
            if (runStart.RelationsData.Count == 0)
            {
                return;
            }
            List<string> rids;
            List<string> newRids;
            // When OriginalRunXml is present it is the source for both lists, and this code never
            // changes it, so each pass renumbers from the same XML rather than from an already
            // rewritten copy.
            if (runStart.OriginalRunXml != null)
            {
                rids = RunRelIdMap.GetRelIdList(runStart.OriginalRunXml);
                newRids = GetArrRelation(runStart.OriginalRunXml, runStart, new List<string>());
            }
            else
            {
                rids = GetRunRelIdList(runStart.RunXml);
                newRids = GetArrRelation(runStart.RunXml, runStart, new List<string>());
            }
            // Old and new ids are paired by index, which relies on both lists giving ids in the
            // same order; newRids needs at least as many entries as rids.
            for (int k = 0, n = rids.Count; k < n; k++)
            {
                string rid = rids[k];
                string newRid = newRids[k];
                // Each old id must be a key of RelationsData; the entry's Key is compared with
                // relationship type URIs and its Value is the target path.
                DictionaryEntry entry = runStart.RelationsData[rid];
                // An image whose target contains media/, such as "media/image1.png", is treated as
                // a picture bullet and goes to the picture map instead of the relation
                // dictionaries.
                if (entry.Key.ToString() == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image" && entry.Value.ToString().Contains("media/"))
                {
                    WritePictureBulletRel(runStart, rid, newRid);
                    continue;
                }
                string xmlNsRel = entry.Key.ToString();
                WriteRelDictionary(runStart, newRid, entry);
                // Charts and controls also record their part path and leave c_KNY unchanged; every
                // other relationship type sets c_KNY.
                if (xmlNsRel == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart" || xmlNsRel == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
                {
                    WriteRelCollection(xmlNsRel, entry.Value.ToString());
                    continue;
                }
                c_KNY = true;
            }
        }

        /// <summary>
        /// Rewrites the run XML only for its effect on RunXml and on the drawing ids; the returned
        /// id list is discarded.
        /// </summary>
        private void WriteRunItems(RunStart runStart)
        {
            if (runStart.OriginalRunXml != null)
            {
                GetArrRelation(runStart.OriginalRunXml, runStart, new List<string>());
                return;
            }
            GetArrRelation(runStart.RunXml, runStart, new List<string>());
        }

        /// <summary>
        /// Gets arranged relations.
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="runStart"></param>
        /// <param name="rids"></param>
        private List<string> GetArrRelation(Stream ms, RunStart runStart, List<string> rids)
        {
            // Copies the run XML node by node into a new UTF-8 stream, rewriting relation and
            // docPr attributes on the way, then stores that stream as runStart.RunXml and returns
            // rids with each new id appended in document order. Rewinding first lets the same
            // source stream be read again on every call.
            ms.Position = 0;
            XmlReader xmlReader = XmlHelper.GetXmlReader(ms);
            // The source length is only the initial capacity; the stream grows if the rewritten
            // XML is longer.
            MemoryStream outputStream = new MemoryStream((int)ms.Length);
            XmlWriter xmlWriter = XmlHelper.CreateXmlWriter(outputStream, Encoding.UTF8);
            // The do-while handles the reader's current node before the first Read, then each node
            // after it.
            do
            {
                // Only elements, text, end tags and significant whitespace are copied; other node
                // types, such as comments, CDATA or insignificant whitespace, are dropped.
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
                            // WriteRunRelationAttrs leaves the reader on an attribute, so
                            // MoveToElement is needed before IsEmptyElement is read.
                            WriteRunRelationAttrs(xmlReader, xmlWriter, ref rids);
                            xmlReader.MoveToElement();
                            // An empty element produces no EndElement node, so it is closed here.
                            if (xmlReader.IsEmptyElement)
                            {
                                xmlWriter.WriteEndElement();
                            }
                            break;
                        }
                    case XmlNodeType.Text:
                        {
                            xmlWriter.WriteString(xmlReader.Value);
                            break;
                        }
                    case XmlNodeType.EndElement:
                        {
                            xmlWriter.WriteEndElement();
                            break;
                        }
                    case XmlNodeType.SignificantWhitespace:
                        {
                            xmlWriter.WriteWhitespace(xmlReader.Value);
                            break;
                        }
                    // Attributes were already written with their element, so this case writes
                    // nothing.
                    case XmlNodeType.Attribute:
                        {
                            break;
                        }
                }
            } while (xmlReader.Read());
            // The output stream is flushed but its position stays at the end.
            xmlWriter.Flush();
            outputStream.Flush();
            runStart.RunXml = outputStream;
            return rids;
        }

        /// <summary>
        /// Writes a run's relation attributes.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="xmlWriter"></param>
        /// <param name="rids"></param>
        private void WriteRunRelationAttrs(XmlReader xmlReader, XmlWriter xmlWriter, ref List<string> rids)
        {
            // Dispatches on the element's local name alone, whatever its namespace; the listed
            // elements have their id or href attributes renumbered.
            if (xmlReader.LocalName == "fill" || xmlReader.LocalName == "chart" || xmlReader.LocalName == "imagedata" ||
                xmlReader.LocalName == "stroke" || xmlReader.LocalName == "control" || xmlReader.LocalName == "OLEObject" ||
                xmlReader.LocalName == "hyperlink")
            {
                WriteRelationAttrsWithId(xmlReader, xmlWriter, ref rids);
                return;
            }
            if (xmlReader.LocalName == "blip")
            {
                WriteBlipRelAttrs(xmlReader, xmlWriter, ref rids);
                return;
            }
            if (xmlReader.LocalName == "relIds")
            {
                WriteRelIdsAttrs(xmlReader, xmlWriter, ref rids);
                return;
            }
            // docPr ids are drawing object ids, not relationship ids, so they get a new drawing id
            // and are not added to rids.
            if (xmlReader.LocalName == "docPr")
            {
                WriteDocPrRelAttrs(xmlReader, xmlWriter);
                return;
            }
            // Any other element keeps all of its attributes unchanged.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
            }
        }

        /// <summary>
        /// Writes element's relation attributes with id.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="xmlWriter"></param>
        /// <param name="rids"></param>
        private void WriteRelationAttrsWithId(XmlReader xmlReader, XmlWriter xmlWriter, ref List<string> rids)
        {
            // Every non-empty attribute whose local name is id or href gets the next relation id,
            // which is also appended to rids. An empty value is copied and adds nothing, so rids
            // grows by one for each non-empty id.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string newRid;
                switch (xmlReader.LocalName)
                {
                    case "id":
                    case "href":
                        {
                            if (xmlReader.Value != null && xmlReader.Value.Length > 0)
                            {
                                newRid = GetNextRelationId();
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, newRid);
                                rids.Add(newRid);
                            }
                            else
                            {
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            }
                            break;
                        }
                    default:
                        {
                            xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes blip element's relation attributes.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="xmlWriter"></param>
        /// <param name="rids"></param>
        private void WriteBlipRelAttrs(XmlReader xmlReader, XmlWriter xmlWriter, ref List<string> rids)
        {
            // Only the embed attribute of a blip is renumbered; any other attribute, link
            // included, is copied as it is.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string newRid;
                switch (xmlReader.LocalName)
                {
                    case "embed":
                        {
                            if (xmlReader.Value != null && xmlReader.Value.Length > 0)
                            {
                                newRid = GetNextRelationId();
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, newRid);
                                rids.Add(newRid);
                            }
                            else
                            {
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            }
                        }
                        break;
                    default:
                        {
                            xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes relIds element's attributes.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="xmlWriter"></param>
        /// <param name="rids"></param>
        private void WriteRelIdsAttrs(XmlReader xmlReader, XmlWriter xmlWriter, ref List<string> rids)
        {
            // The dm, lo, qs and cs attributes each hold a relationship id; non-empty ones are
            // renumbered in attribute order, so one relIds element can add up to four ids to rids.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string newRid;
                switch (xmlReader.LocalName)
                {
                    case "dm":
                    case "lo":
                    case "qs":
                    case "cs":
                        {
                            if (xmlReader.Value != null && xmlReader.Value.Length > 0)
                            {
                                newRid = GetNextRelationId();
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, newRid);
                                rids.Add(newRid);
                            }
                            else
                            {
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            }
                            break;
                        }
                    default:
                        {
                            xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes docPr element's attributes.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="xmlWriter"></param>
        private void WriteDocPrRelAttrs(XmlReader xmlReader, XmlWriter xmlWriter)
        {
            // A non-empty id becomes the string form of GetDrawingId(); an empty one is kept as it
            // is.
            for (int i = 0; i < xmlReader.AttributeCount; i++)
            {
                xmlReader.MoveToAttribute(i);
                string newId;
                switch (xmlReader.LocalName)
                {
                    case "id":
                        {
                            if (xmlReader.Value != null && xmlReader.Value.Length > 0)
                            {
                                newId = GetDrawingId().ToString();
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, newId);
                            }
                            else
                            {
                                xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            }
                            break;
                        }
                    default:
                        {
                            xmlWriter.WriteAttributeString(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI, xmlReader.Value);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Writes a relation dictionary.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="newRid"></param>
        /// <param name="entry"></param>
        private void WriteRelDictionary(ParagraphItem item, string newRid,
            DictionaryEntry entry)
        {
            // Expects the item's NextNode to be a Paragraph. Relations of items in a header or
            // footer go into that part's own map, and all others go into c_POY under the new id.
            if ((item.NextNode as Paragraph).Owner is HeaderFooter)
            {
                HeaderFooter hf = (item.NextNode as Paragraph).Owner as HeaderFooter;
                WriteHeaderFooterDictionary(newRid, hf, entry);
                return;
            }
            c_POY.Add(newRid, entry);
        }

        /// <summary>
        /// Writes header/footer level relation dictionary.
        /// </summary>
        /// <param name="newRid"></param>
        /// <param name="headerFooter"></param>
        /// <param name="entry"></param>
        private void WriteHeaderFooterDictionary(string newRid, HeaderFooter headerFooter, DictionaryEntry entry)
        {
            // A header or footer with no part path drops the relation without recording it.
            string headerFooterPartPath = GetHeaderFooterPartPath(headerFooter);
            if (headerFooterPartPath == null)
            {
                return;
            }
            Dictionary<string, DictionaryEntry> rels = null;
            // The map for each part is created on first use; Add throws if newRid is already in
            // it.
            if (!c_WSX.ContainsKey(headerFooterPartPath))
            {
                rels = new Dictionary<string, DictionaryEntry>();
                c_WSX.Add(headerFooterPartPath, rels);
            }
            else
            {
                rels = c_WSX[headerFooterPartPath];
            }
            rels.Add(newRid, entry);
        }

        /// <summary>
        /// Writes relation collections.
        /// </summary>
        /// <param name="xmlNsRel"></param>
        /// <param name="fileName"></param>
        private void WriteRelCollection(string xmlNsRel, string fileName)
        {
            // Prefixes the part path with word/, so "charts/chart1.xml" is stored as
            // "word/charts/chart1.xml"; other relationship types are ignored.
            if (xmlNsRel == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart")
            {
                c_AOY.Add("word/" + fileName);
            }
            else if (xmlNsRel == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
            {
                c_ZNY.Add("word/" + fileName);
            }
        }

        #region Write run's picture bullet

        #region Get picture

        /// <summary>
        /// Gets the picture.
        /// </summary>
        /// <param name="rId"></param>
        private Picture GetPicture(string rId, RunStart runStart)
        {
            // Returns null when the document has no WWD object or when the media table lacks the
            // file.
            if (runStart.Document.WWD == null)
            {
                return null;
            }
            // The id must exist in RelationsData, whose Value holds the media target.
            DictionaryEntry entry = runStart.RelationsData[rId];
            string fileName = entry.Value.ToString();
            // Removes every "media/" from the target, so "media/image1.png" becomes the table key
            // "image1.png".
            fileName = fileName.Replace("media/", null);
            MediaData mediaData = runStart.Document.WWD.GetRelationEntry(@"word/media/");
            if (mediaData != null && mediaData.MediaTable.ContainsKey(fileName))
            {
                return GetImageFromPackage(mediaData.MediaTable[fileName]);
            }
            return null;
        }

        /// <summary>
        /// Gets picture bullet from zip archve.
        /// </summary>
        /// <param name="meItem"></param>
        /// <returns></returns>
        private Picture GetImageFromPackage(MediaEntryItem meItem)
        {
            // Retrieve file from package.
            int pictureBytes = (int)meItem.MediaMS.Length;
            // Reads the whole media stream from position 0 into a buffer sized by its length, cast
            // to int, and loads those bytes into a new Picture created with c_SKL.
            byte[] files = new byte[pictureBytes];
            meItem.MediaMS.Position = 0;
            meItem.MediaMS.Read(files, 0, pictureBytes);

            Picture pictureBullet = new Picture(c_SKL);
            pictureBullet.LoadImage(files);
            return pictureBullet;
        }

        #endregion

        /// <summary>
        /// Writes the picture rels.
        /// </summary>
        /// <param name="runStart"></param>
        /// <param name="rId"></param>
        /// <param name="newRid"></param>
        private void WritePictureBulletRel(RunStart runStart, string rId, string newRid)
        {
            // A missing picture records nothing and sets no flag.
            Picture picture = GetPicture(rId, runStart);
            if (picture == null)
            {
                return;
            }
            // Uses the same header/footer routing as WriteRelDictionary: header/footer pictures go
            // through AddHeaderFooterPictureRel, and all others go into c_YOY under the new id.
            if ((runStart.NextNode as Paragraph).Owner is HeaderFooter)
            {
                HeaderFooter hf = (runStart.NextNode as Paragraph).Owner as HeaderFooter;
                AddHeaderFooterPictureRel(newRid, hf, picture);
            }
            else
            {
                c_YOY.Add(newRid, picture);
            }
            // Exactly one flag is set for each recorded picture: c_YMY when
            // IsHeaderFooterOrtfImage is true, c_RMY otherwise.
            if (picture.IsHeaderFooterOrtfImage)
            {
                c_YMY = true;
                return;
            }
            c_RMY = true;
        }
        #endregion

        /// <summary>
        /// Writes the symbol.
        /// </summary>
        /// <param name="symbol"></param>
        private void WriteSymbol(Symbol symbol)
        {
            // Writes a w:r that holds the symbol's run properties and a single w:sym element.
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.WriteRunProperties(symbol.CharacterFormat);

            c_VGR.WriteStartElement("sym", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // The char value is "F0" followed by the code in upper-case hex: code 65 gives "F041"
            // and code 183 gives "F0B7".
            c_VGR.WriteAttributeString("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "F0" + Convert.ToString(symbol.CharacterCode, 16).ToUpper());
            c_VGR.WriteAttributeString("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", symbol.FontName);
            // The symbol's font name is added to c_MLY, which is created on first use; a name
            // already in the list is not added again.
            if (c_MLY == null)
            {
                c_MLY = new List<string>();
            }
            if (!c_MLY.Contains(symbol.FontName))
            {
                c_MLY.Add(symbol.FontName);
            }
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }

        #endregion

        #region MergeField
        /// <summary>
        /// Write the simple merge field.
        /// </summary>
        /// <param name="field"></param>
        private void WriteMergeField(MergeField field)
        {
            // An updated field with text is written as plain text with no field code; otherwise a
            // w:fldSimple carries the instruction and its shown result.
            if (field.Updated && field.Text != null)
            {
                WriteMergeFieldText(field);
                return;
            }
            c_VGR.WriteStartElement("fldSimple", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            WriteMergeFieldProperties(field);
            // Stored text items become the shown result; when there are none, a single run shows
            // field.Text.
            if (field.TextItems.Count > 0)
            {
                for (int i = 0, n = field.TextItems.Count; i < n; i++)
                {
                    WriteParagraphItemInner(field.TextItems[i]);
                }
            }
            else
            {
                c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                WriteRunProperties(field.CharacterFormat);
                c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                char leftArrow = '«';
                char rightArrow = '»';
                // Empty text is replaced by the field name in guillemets, so FieldName "City"
                // gives "«City»", and that value is stored back on the field.
                field.Text = field.Text == string.Empty ? leftArrow + field.FieldName + rightArrow : field.Text;
                c_VGR.WriteString(field.Text);
                c_VGR.WriteEndElement();
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the merge field's properties.
        /// </summary>
        /// <param name="field"></param>
        private void WriteMergeFieldProperties(MergeField field)
        {
            // Builds the instr value from the parts that are set, in a fixed order: the name, then
            // the b, f, @ and * switches, then unknown switches. For FieldName "City" with
            // TextBefore "At " and nothing else set, the result is " MERGEFIELD City " + c_JMY +
            // "b At ".
            StringBuilder fieldCode = new StringBuilder();
            fieldCode.Append(" MERGEFIELD ");
            // A prefix is joined to the name with a colon, as in Prefix:City.
            if (field.Prefix != string.Empty)
            {
                fieldCode.AppendFormat(field.Prefix);
                fieldCode.Append(":");
            }
            fieldCode.Append(field.FieldName);
            if (field.TextBefore != string.Empty)
            {
                fieldCode.Append(" " + c_JMY + "b ");
                fieldCode.Append(field.TextBefore);
            }
            if (field.TextAfter != string.Empty)
            {
                fieldCode.Append(" " + c_JMY + "f ");
                fieldCode.Append(field.TextAfter);
            }
            // The date format is wrapped in c_KMY on both sides.
            if (!string.IsNullOrEmpty(field.DateFormat))
            {
                fieldCode.Append(" " + c_JMY + "@ ");
                fieldCode.Append(c_KMY + field.DateFormat + c_KMY);
            }
            if (field.TextFormat != TextFormat.None)
            {
                fieldCode.Append(" " + c_JMY + "* ");
                fieldCode.Append(GetTextFormatString(field.TextFormat));
            }
            // Unknown switches are appended after all the known ones, exactly as they are stored.
            fieldCode.Append(field.m_UnknownMergeFieldSwitchs);
            c_VGR.WriteAttributeString("instr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fieldCode.ToString());
        }

        /// <summary>
        /// Gets the TextFormatString enum.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        private string GetTextFormatString(TextFormat r)
        {
            // Maps the four case formats to switch names; any other value yields an empty string.
            string textFormat = "";
            switch (r)
            {
                case TextFormat.Uppercase:
                    textFormat = "Upper";
                    break;
                case TextFormat.Lowercase:
                    textFormat = "Lower";
                    break;
                case TextFormat.Titlecase:
                    textFormat = "Caps";
                    break;
                case TextFormat.FirstCapital:
                    textFormat = "FirstCap";
                    break;
            }
            return textFormat;
        }

        /// <summary>
        /// Writes the merge field text.
        /// </summary>
        /// <param name="field"></param>
        private void WriteMergeFieldText(MergeField field)
        {
            // Empty or null text writes nothing at all, not even TextBefore or TextAfter.
            if (string.IsNullOrEmpty(field.Text))
            {
                return;
            }
            c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            WriteRunProperties(field.CharacterFormat);
            // TextBefore and TextAfter each get their own w:t with xml:space set to preserve, so
            // leading and trailing spaces survive.
            if (!string.IsNullOrEmpty(field.TextBefore))
            {
                c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                c_VGR.WriteString(field.TextBefore);
                c_VGR.WriteEndElement();
            }
            // Only one format is applied: a number format takes precedence, and a date format is
            // used only when the number format is empty.
            try
            {
                if (field.NumberFormat != string.Empty)
                {
                    // Commas become points before parsing with the invariant culture, so "1,5"
                    // parses as 1.5; commas that group thousands in a number with no point, as in
                    // "1,000", are read as thousands separators. If parsing fails, the text is
                    // written as it was.
                    string numberText = field.Text;
                    if (numberText.IndexOf('.') >= 0 || !System.Text.RegularExpressions.Regex.IsMatch(numberText, @"^[-+]?\d{1,3}(,\d{3})+$"))
                        numberText = numberText.Replace(",", ".");
                    double temp = double.Parse(numberText, CultureInfo.InvariantCulture);
                    // A format containing % makes ToString multiply by 100, so the value is
                    // divided first: text "50" with format "0%" gives 0.5, which is written as
                    // "50%".
                    if (field.NumberFormat.Contains("%"))
                    {
                        temp /= 100;
                    }
                    string str = temp.ToString(field.NumberFormat, CultureInfo.InvariantCulture);
                    // field.Text keeps the formatted string, so the field stays changed after it
                    // is written.
                    field.Text = str;
                }
                else if (field.DateFormat != string.Empty)
                {
                    // Dates are parsed and formatted with the current culture, unlike numbers,
                    // which use the invariant culture.
                    DateTime dt = DateTime.Parse(field.Text);
                    string str = dt.ToString(field.DateFormat, DateTimeFormatInfo.CurrentInfo);
                    field.Text = str;
                }
            }
            catch
            {
            }
            c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            c_VGR.WriteString(field.Text);
            c_VGR.WriteEndElement();
            if (!string.IsNullOrEmpty(field.TextAfter))
            {
                c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
                c_VGR.WriteString(field.TextAfter);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Writes the field mark in the Open Xml format.
        /// </summary>
        /// <param name="m"></param>
        private void WriteFieldMark(FieldMark m)
        {
            // Writes a w:r with a w:fldChar for a field's separator or end, unless the owning
            // field has one of the listed types; a mark with no owning field is still written.
            WordField field = GetFieldOfFieldMark(m) as WordField;
            if (field == null || field != null && field.FieldType != FieldType.FieldCompare &&
                field.FieldType != FieldType.FieldDatabase && field.FieldType != FieldType.FieldMergeRec && field.FieldType != FieldType.FieldMergeSeq &&
                field.FieldType != FieldType.FieldNext && field.FieldType != FieldType.FieldNextIf && field.FieldType != FieldType.FieldSkipIf &&
                field.FieldType != FieldType.FieldShape && field.FieldType != FieldType.FieldHyperlink && field.FieldType != FieldType.FieldFileName && 
                field.FieldType != FieldType.FieldIncludePicture)
            {
                c_VGR.WriteStartElement("w", "r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteStartElement("w", "fldChar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // Any mark that is not a separator is written as end.
                string j = m.Type == FieldMarkType.FieldSeparator ? "separate" : "end";
                c_VGR.WriteAttributeString("w", "fldCharType", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", j);
                c_VGR.WriteEndElement();
                c_VGR.WriteEndElement();
                
                // For a text form field, the separator is followed by the field's text.
                if (field != null && field.FieldType == FieldType.FieldFormTextInput && 
                    (m.Type == FieldMarkType.FieldSeparator))
                {
                    TextFormField tff = field as TextFormField;
                    if (tff != null)
                    {
                        WriteTextFieldText(tff);
                    }
                }
            }
            // A field end pops c_LLY even when nothing was written, which keeps the stack in step
            // with the fields.
            if (m.Type == FieldMarkType.FieldEnd && c_LLY != null && c_LLY.Count > 0)
            {
                c_LLY.Pop();
            }
        }

        /// <summary>
        /// Returns true if the ole object is a Shape.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool IsShape(ParagraphItem item)
        {
            // Hyperlink fields count as shapes at once; other fields are judged by the IsShape
            // overload that takes the field, and an item with no owning field is not a shape.
            WordField field = GetFieldOfFieldMark(item) as WordField;
            if (field != null)
            {
                if (field.FieldType == FieldType.FieldHyperlink)
                    return true;
                return IsShape(field);
            }
            return false;
        }

        /// <summary>
        /// Writes the picture in the Open Xml format.
        /// </summary>
        /// <param name="pic"></param>
        private void WritePicture(Picture pic)
        {
            // Nothing is written for a picture marked as a bullet, one in a paragraph with a
            // _PictureBullets bookmark, or one with zero or negative width or height.
            if (pic.IsPictureBullet)
            {
                return;
            }
            bool isPictureBullet = IsPictureBullet(pic);
            if (!isPictureBullet && pic.Width > 0 && pic.Height > 0)
            {
                c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                WriteRunProperties(pic.CharacterFormat);
                // IsVMLPicture selects VML output; otherwise the picture is written as DrawingML.
                if (pic.IsVMLPicture)
                {
                    WritePictureVml(pic);
                }
                else
                {
                    WritePictureDrawingML(pic);
                }
                c_VGR.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns true if the specified picture belongs to bullet.
        /// </summary>
        /// <param name="pic"></param>
        /// <returns></returns>
        private bool IsPictureBullet(Picture pic)
        {
            // Scans every item of the owning paragraph; the bookmark name must match exactly, case
            // included.
            foreach (ParagraphItem item in pic.OwnerParagraph.Items)
            {
                BookmarkStart bs = item as BookmarkStart;
                if (bs != null && bs.Name == "_PictureBullets")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the picture in the drawingML format.
        /// </summary>
        /// <param name="pic"></param>
        private void WritePictureDrawingML(Picture pic)
        {
            // With no image bytes nothing is added, which leaves the run opened by WritePicture
            // holding only its properties.
            if (pic.ImageBytes == null)
                return;

            c_VGR.WriteStartElement("drawing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Behind also sets IsBelowText, which WriteAnchor then reads for behindDoc, so this
            // must come before the anchor is written.
            if (pic.TextWrappingStyle == TextWrappingStyle.Behind)
                pic.IsBelowText = true;
            // Every wrapping style other than Inline is written as an anchor.
            if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
                WriteAnchor(pic);
            else
                WriteInline(pic);
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the inline.
        /// </summary>
        /// <param name="graphic"></param>
        private void WriteInline(Picture graphic)
        {
            // The size factor is 12689 unless the picture is not associated with Word and is a
            // header/footer ortf image, which uses 16910; WriteAnchor makes the same choice.
            int denormalize;
            if (graphic.IsAssociatedWithWord)
            {
                denormalize = 12689;
            }
            else
            {
                denormalize = graphic.IsHeaderFooterOrtfImage ? 16910 : 12689;
            }

            c_VGR.WriteStartElement("inline", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            c_VGR.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // Width is scaled by its percentage and by the factor: Width 100, WidthScale 50 and
            // factor 12689 give 50 × 12689 = 634450.
            int cx = (int)Math.Round(graphic.Width * graphic.WidthScale / 100 * denormalize);
            c_VGR.WriteAttributeString("cx", cx.ToString());
            int cy = (int)Math.Round(graphic.Height * graphic.HeightScale / 100 * denormalize);
            c_VGR.WriteAttributeString("cy", cy.ToString());
            c_VGR.WriteEndElement();
            // Children follow the inline schema order: extent, then effectExtent, then docPr.
            WriteEffectExtent(graphic);
            WriteDocPr(graphic, denormalize);
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the anchor.
        /// </summary>
        /// <param name="graphic"></param>
        private void WriteAnchor(Picture graphic)
        {
            int denormalize;
            if (graphic.IsAssociatedWithWord)
            {
                denormalize = 12689;
            }
            else
            {
                denormalize = graphic.IsHeaderFooterOrtfImage ? 16910 : 12689;
            }

            c_VGR.WriteStartElement("anchor", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // Distances, simplePos and relativeHeight are fixed at 0 for every anchor, and overlap
            // is always allowed.
            c_VGR.WriteAttributeString("distT", "0");
            c_VGR.WriteAttributeString("distB", "0");
            c_VGR.WriteAttributeString("distL", "0");
            c_VGR.WriteAttributeString("distR", "0");
            c_VGR.WriteAttributeString("simplePos", "0");
            c_VGR.WriteAttributeString("relativeHeight", "0");
            // behindDoc follows IsBelowText, which WritePictureDrawingML sets for the Behind
            // style.
            string behindText = graphic.IsBelowText ? "1" : "0";
            c_VGR.WriteAttributeString("behindDoc", behindText);
            c_VGR.WriteAttributeString("locked", "0");
            if (graphic.LayoutInTableCell)
            {
                c_VGR.WriteAttributeString("layoutInCell", "1");
            }
            else
            {
                c_VGR.WriteAttributeString("layoutInCell", "0");
            }

            c_VGR.WriteAttributeString("allowOverlap", "1");
            c_VGR.WriteStartElement("simplePos", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            c_VGR.WriteAttributeString("x", "0");
            c_VGR.WriteAttributeString("y", "0");
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("positionH", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // The origin's enum name is lower-cased for relativeFrom, so a name Page would become
            // "page".
            c_VGR.WriteAttributeString("relativeFrom", graphic.HorizontalOrigin.ToString().ToLower());
            // Position offsets use their own factor, 16891 for header/footer ortf images and 12700
            // otherwise, whatever IsAssociatedWithWord says: HorizontalPosition 10 gives 127000.
            int value = graphic.IsHeaderFooterOrtfImage ? 16891 : 12700;
            // With no alignment an absolute posOffset is written; otherwise the lower-cased
            // alignment name goes into align.
            if (graphic.HorizontalAlignment == WordHorizontalAlignment.None)
            {
                c_VGR.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                int horizontalPosition = (int)Math.Round(graphic.HorizontalPosition * value);
                c_VGR.WriteString(horizontalPosition.ToString());
                c_VGR.WriteEndElement();
            }
            else
            {
                c_VGR.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                string hAlign = graphic.HorizontalAlignment.ToString().ToLower();
                c_VGR.WriteString(hAlign);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("positionV", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            c_VGR.WriteAttributeString("relativeFrom", graphic.VerticalOrigin.ToString().ToLower());
            if (graphic.VerticalAlignment == WordVerticalAlignment.None)
            {
                c_VGR.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                int verticalPosition = (int)Math.Round(graphic.VerticalPosition * value);
                c_VGR.WriteString(verticalPosition.ToString());
                c_VGR.WriteEndElement();
            }
            else
            {
                c_VGR.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                string vAlign = graphic.VerticalAlignment.ToString().ToLower();
                c_VGR.WriteString(vAlign);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
            c_VGR.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // Extent uses the size factor chosen above, not the position factor.
            int cx = (int)Math.Round(graphic.Width * graphic.WidthScale / 100 * denormalize);
            c_VGR.WriteAttributeString("cx", cx.ToString());
            int cy = (int)Math.Round(graphic.Height * graphic.HeightScale / 100 * denormalize);
            c_VGR.WriteAttributeString("cy", cy.ToString());
            c_VGR.WriteEndElement();
            WriteEffectExtent(graphic);
            // Square, Tight and Through all become wrapSquare with the wrapping type; TopAndBottom
            // gets wrapTopAndBottom; any other style, Behind included, gets wrapNone.
            switch (graphic.TextWrappingStyle)
            {
                case TextWrappingStyle.Square:
                case TextWrappingStyle.Tight:
                case TextWrappingStyle.Through:
                    c_VGR.WriteStartElement("wrapSquare", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                    c_VGR.WriteAttributeString("wrapText", GetTextWrappingType(graphic.TextWrappingType));
                    c_VGR.WriteEndElement();
                    break;
                case TextWrappingStyle.TopAndBottom:
                    c_VGR.WriteStartElement("wrapTopAndBottom", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                    c_VGR.WriteEndElement();
                    break;
                default:
                    c_VGR.WriteStartElement("wrapNone", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
                    c_VGR.WriteEndElement();
                    break;
            }
            // docPr comes last, after the wrap element, which follows the child order of the
            // DrawingML anchor schema.
            WriteDocPr(graphic, denormalize);
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Writes the effect extent.
        /// </summary>
        /// <param name="graphic"></param>
        private void WriteEffectExtent(Picture graphic)
        {
            // Stored effectExtent fragments are copied verbatim in list order; an empty list
            // writes none.
            if (graphic.EffectExtentList.Count > 0)
            {
                XmlReader xmlReader;
                foreach (Stream str in graphic.EffectExtentList)
                {
                    xmlReader = GetXmlReader(str);
                    c_VGR.WriteNode(xmlReader, false);
                }
            }
        }
        #endregion
    }
}
