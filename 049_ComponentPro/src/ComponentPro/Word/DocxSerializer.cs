/*
 * Writes the OOXML markup for pictures, bookmarks, breaks and comments while the document body is
 * serialized. It also records what later parts of the package need. Pictures are written either as
 * DrawingML through WritePicture or as VML through WritePictForPicture. In both cases
 * WritePictureData gives each new image a relationship id and files it in the dictionary for where
 * the picture lives: the main body, a header/footer, a footnote, an endnote or a comment. Bookmark
 * and comment-range ends find their start's id through name-to-id maps, so each start must be
 * written before its end. Comments are collected in dicComments as their references are written,
 * and WriteComments later writes them into word\comments.xml, so it must run after every comment
 * reference has been written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.DocCommon;
using System.Windows;


namespace ComponentPro.Word
{
    /// <summary>
    /// OOXML serializer.
    /// </summary>
	internal partial class DocxSerializer
    {
        /// <summary>
        /// Save the picture.
        /// </summary>
        /// <param name="sgPicture"></param>
        /// <param name="resolution"></param>
        private void WritePicture(Picture sgPicture, int resolution)
        {
            /*
             * One docPr referred many pictures, so we need to handle this situation.
             * When picture is different, the docPR's id need to be different as well while same pictures have same id.
             */
            bool isFind = false;
            // keyPic ends up as one of two values: the key of an earlier identical body picture,
            // or a fresh relationship id from WritePictureData. Either way it is written below as
            // the blip's r:embed.
            string keyPic = string.Empty;
            // The keys are copied into an array so the loop indexes a fixed snapshot of
            // m_dicMainDocPicItems. With no body pictures recorded yet the array is empty, and the
            // picture is treated as new.
            string[] picKeys = new string[m_dicMainDocPicItems.Count];
            this.m_dicMainDocPicItems.Keys.CopyTo(picKeys, 0);
            
            // Pictures in a header or footer skip the comparison and always get their own data
            // entry. Such pictures are filed per header/footer, not in m_dicMainDocPicItems.
            if (!(this.GetOwnerHeaderFooter(sgPicture) is HeaderFooter))
            {
                // Compare the current picture with all pictures in the document to check if this is same as some.
                for (var i = 0; i < picKeys.Length; i++)
                {
                    // The first earlier picture with the same image wins. Its ImageZipID is reused
                    // so both docPr elements carry the same id, and its key makes this blip point
                    // at the stored image data instead of adding another copy.
                    if (sgPicture.HasSameImage(this.m_dicMainDocPicItems[picKeys[i]]))
                    {
                        // When a match is found, this picture is not added to any collection; only
                        // its id is borrowed from the match.
                        sgPicture.ImageZipID = this.m_dicMainDocPicItems[picKeys[i]].ImageZipID;
                        isFind = true;
                        keyPic = picKeys[i];

                        break;
                    }
                }
            }

            // The picture sent in is not a image which is same with others, so we define a new id and new guid for it.
            // And next time, when another different picture comes, we will use it's guid-id to check if the picture is same or not.
            if (!isFind)
            {
                // The new image is registered under a new relationship id in the collection that
                // fits its location, and then gets a fresh docPr id. Later pictures in the body
                // are compared against it.
                keyPic = WritePictureData(sgPicture, false);
                sgPicture.ImageZipID = GeneratePictureID();
            }

            this.mXmlWriterHelper.WriteStartElement("wp", "docPr", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            // Identical images share this id, so the id marks the image rather than the individual
            // drawing.
            this.mXmlWriterHelper.WriteAttributeString("id", sgPicture.ImageZipID.ToString());
            this.mXmlWriterHelper.WriteAttributeString("name", "");

            // The descr attribute is written only when alternative text is set; with null it is
            // left out, and an empty string still writes descr="".
            if (sgPicture.AlternativeText != null)
            {
                this.mXmlWriterHelper.WriteAttributeString("descr", sgPicture.AlternativeText);

            }
            // Must run while docPr is still open, because any a:hlinkClick it writes becomes a
            // child of docPr.
            WriteWordFiledHyperlink(sgPicture);

            this.mXmlWriterHelper.WriteEndElement();
            
            // a:graphic, a:graphicData and pic:pic are opened here and closed by the last three
            // WriteEndElement calls of the method. Everything opened in between must be closed
            // before them, or the nesting shifts.
            this.mXmlWriterHelper.WriteStartElement("a", "graphic", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteStartElement("a", "graphicData", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("uri", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            this.mXmlWriterHelper.WriteStartElement("pic", "pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            
            // non visual picture properties.
            this.mXmlWriterHelper.WriteStartElement("pic", "nvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            // The inner cNvPr uses a fixed id of 0 and an empty name and descr. The picture's id
            // and alternative text are carried only by docPr above.
            this.mXmlWriterHelper.WriteStartElement("pic", "cNvPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
            this.mXmlWriterHelper.WriteAttributeString("id", "0");
            this.mXmlWriterHelper.WriteAttributeString("name", "");
            this.mXmlWriterHelper.WriteAttributeString("descr", "");
            this.mXmlWriterHelper.WriteEndElement();

            // non visual picture drawing properties.
            this.mXmlWriterHelper.WriteStartElement("pic", "cNvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");

            // Locks the aspect ratio and arrowheads of the picture shape.
            this.mXmlWriterHelper.WriteStartElement("a", "picLocks", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("noChangeAspect", "1");
            this.mXmlWriterHelper.WriteAttributeString("noChangeArrowheads", "1");
            this.mXmlWriterHelper.WriteEndElement();

            // Closes cNvPicPr; the next call closes nvPicPr.
            this.mXmlWriterHelper.WriteEndElement();

            this.mXmlWriterHelper.WriteEndElement();

            // Blip fill
            this.mXmlWriterHelper.WriteStartElement("pic", "blipFill", "http://schemas.openxmlformats.org/drawingml/2006/picture");

            this.mXmlWriterHelper.WriteStartElement("a", "blip", "http://schemas.openxmlformats.org/drawingml/2006/main");
            // r:embed is keyPic, which ties the blip to the image stored under that relationship
            // id, whether new or shared.
            this.mXmlWriterHelper.WriteAttributeString("r", "embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", keyPic);
            this.mXmlWriterHelper.WriteEndElement();

            // An a:stretch with an empty a:fillRect makes the image fill the whole shape box.
            this.mXmlWriterHelper.WriteStartElement("a", "stretch", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteStartElement("a", "fillRect", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();

            this.mXmlWriterHelper.WriteEndElement();

            // Shape poperties
            this.mXmlWriterHelper.WriteStartElement("pic", "spPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");

            this.mXmlWriterHelper.WriteAttributeString("bwMode", "auto");

            this.mXmlWriterHelper.WriteStartElement("a", "xfrm", "http://schemas.openxmlformats.org/drawingml/2006/main");

            // The offset is always 0,0; size is the only transform data written.
            this.mXmlWriterHelper.WriteStartElement("a", "off", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("x", "0");
            this.mXmlWriterHelper.WriteAttributeString("y", "0");
            this.mXmlWriterHelper.WriteEndElement();

            this.mXmlWriterHelper.WriteStartElement("a", "ext", "http://schemas.openxmlformats.org/drawingml/2006/main");
            // Natural size is multiplied by the scale percentage and by resolution, then rounded.
            // For example, Width 200, WidthScale 50 and resolution 10 give 200*50/100*10 = 1000.
            int cx = (int)Math.Round(sgPicture.Width * sgPicture.WidthScale / 100f * resolution);
            this.mXmlWriterHelper.WriteAttributeString("cx", cx.ToString());
            // Height uses the same formula: Height 80, HeightScale 100 and resolution 10 give 800.
            int cy = (int)Math.Round(sgPicture.Height * sgPicture.HeightScale / 100f * resolution);
            this.mXmlWriterHelper.WriteAttributeString("cy", cy.ToString());
            this.mXmlWriterHelper.WriteEndElement();

            this.mXmlWriterHelper.WriteEndElement();

            // The shape geometry is always the preset rectangle with an empty adjust-value list.
            this.mXmlWriterHelper.WriteStartElement("a", "prstGeom", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("prst", "rect");

            this.mXmlWriterHelper.WriteStartElement("a", "avLst", "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteEndElement();

            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();

            // These three calls close pic:pic, a:graphicData and a:graphic, in that order.
            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// Write hyperlink info to OOXML.
        /// </summary>
        /// <param name="sgPicture"></param>
        private void WriteWordFiledHyperlink(Picture sgPicture)
        {
            /* 
             * If a word field is OOXML hyperlink then need to wrap a:hlinkClick, else just write normal OOXML content.
             * The hyperlink is part of the hyperlink field, so check the previous sibling of this paragraph item.
             * If there is no previous node or the owner of this item is not a field then make no difference.
             */
            INode prvSibling = sgPicture;
            // Steps back exactly two siblings, so a picture at index 5 checks the node at index 3.
            // If fewer than two earlier siblings exist, the loop stops on null and nothing is
            // written.
            for (int i = 0; i < 2; i ++)
            {
                prvSibling = prvSibling.PreviousSibling;
                if (prvSibling == null)
                {
                    break;
                }
            }

            // If the picture is after a field, and it is a hyperlink, then need to added the hyper link content to xml.
            if (prvSibling != null && prvSibling is WordField)
            {
                WordField wf = prvSibling as WordField;
                // Only a hyperlink field produces output; any other field type returns without
                // writing anything.
                if (wf.FieldType != FieldType.FieldHyperlink)
                {
                    return;
                }

                // a:hlinkClick lands inside the docPr left open by WritePicture, and the explicit
                // xmlns:a declaration binds the drawing prefix on this element.
                // WriteRelationOfHyperlink writes the field's link content before the element
                // closes.
                this.mXmlWriterHelper.WriteStartElement("hlinkClick", "http://schemas.openxmlformats.org/drawingml/2006/main");
                this.mXmlWriterHelper.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
                WriteRelationOfHyperlink(wf);
                this.mXmlWriterHelper.WriteEndElement();
            }
        }
        /// <summary>
        /// Write picture data.
        /// </summary>
        /// <param name="sgPicture"></param>
        /// <param name="isWmf"></param>
        /// <returns></returns>
		private string WritePictureData(Picture sgPicture, bool isWmf)
        {
            // Each call generates a new relationship id. Callers that want to share image data,
            // such as WritePicture, must decide that before calling.
            string keyPic = this.GenerateRelationshipID();
            var ownerNode = this.GetOwnerNode(sgPicture);

            // Removing the picture from the collections first keeps it from being recorded under
            // an old key as well as the new one.
            this.RemoveFromCollection(sgPicture);

            // A picture goes to the per-header/footer map if its resolved owner is a HeaderFooter
            // or is owned directly by one.
            if (ownerNode is HeaderFooter)
            {
                this.AddHeaderFooterPicInSection(keyPic, ownerNode as HeaderFooter, sgPicture);
            }
            else if (ownerNode.Owner != null && ownerNode.Owner is HeaderFooter)
            {
                HeaderFooter hf = ownerNode.Owner as HeaderFooter;
                this.AddHeaderFooterPicInSection(keyPic, hf, sgPicture);
            }
            else
            {
                // In document body(include text box).
                if (ownerNode is Section || ownerNode is TextBox || ownerNode is TableRow || ownerNode is Paragraph)
                {
                    // Body, text box, table row and paragraph owners all share the main-document
                    // map, which WritePicture searches for duplicates. An owner of any other type
                    // not tested here leaves the picture unrecorded, although the key is still
                    // returned.
                    this.m_dicMainDocPicItems.Add(keyPic, sgPicture);
                }

                if (ownerNode is Footnote)
                {
                    // The footnote type splits the pictures between the footnote map and the
                    // endnote map.
                    if (((ownerNode as Footnote).FootnoteType == FootnoteType.Footnote))
                    {
                        this.m_dicFootnotePicItems.Add(keyPic, sgPicture);
                    }
                    else
                    {
                        this.m_dicEndnotePicItems.Add(keyPic, sgPicture);
                    }
                }

                if (ownerNode is Comment)
                {
                    // Pictures inside comments are kept apart from body pictures, so WritePicture
                    // never matches them as duplicates.
                    this.m_dicCommentPicItems.Add(keyPic, sgPicture);
                }
            }

            return keyPic;
        }

        /// <summary>
        /// Add header footer pictures in section.
        /// </summary>
        /// <param name="id">Picture rid.</param>
        /// <param name="headerFooter">Header footer owning the picture.</param>
        /// <param name="pic">Picture information.</param>
        private void AddHeaderFooterPicInSection(string id, HeaderFooter headerFooter, Picture pic)
        {
            // Remove the picture if it already exist.
            this.RemoveFromCollection(pic);

            // guid receives a key under which headerFooter is stored in m_dicHeaderFooter; it is
            // used only inside the match.
            string guid = string.Empty;
            // Every type and every key is scanned without stopping at the first match. A
            // HeaderFooter stored under several keys gets the picture in each key's list, and one
            // stored under none gets it nowhere.
            foreach (HeaderFooterType type in this.m_dicHeaderFooter.Keys)
            {
                Dictionary<string, HeaderFooter> dicHfs = this.m_dicHeaderFooter[type];
                foreach (string g in dicHfs.Keys)
                {
                    if (dicHfs[g] == headerFooter)
                    {
                        guid = g;

                        Dictionary<string, Picture> dicPicList = null;
                        // The picture list for a key is created on first use. Dictionary.Add
                        // throws ArgumentException if the same id is already in that key's list.
                        if (this.dicPictures.ContainsKey(guid))
                        {
                            dicPicList = this.dicPictures[guid];
                            dicPicList.Add(id, pic);
                        }
                        else
                        {
                            dicPicList = new Dictionary<string, Picture>();
                            dicPicList.Add(id, pic);
                            this.dicPictures.Add(guid, dicPicList);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Get a header footer's unique id in header footer container which is container of head foot in each section.
        /// </summary>
        /// <param name="headerFooter"></param>
        /// <returns></returns>
        private string GetHeaderFooterUniqueID(HeaderFooter headerFooter)
        {
            // Linear search over every type's map. Returns the first key whose stored HeaderFooter
            // equals the argument under ==, or null when none matches.
            foreach (HeaderFooterType type in this.m_dicHeaderFooter.Keys)
            {
                Dictionary<string, HeaderFooter> dicHfs = this.m_dicHeaderFooter[type];
                foreach (string g in dicHfs.Keys)
                {
                    if (dicHfs[g] == headerFooter)
                    {
                        return g;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get picture's owner node.
        /// </summary>
        /// <param name="sgPicture"></param>
        /// <returns></returns>
        private INode GetOwnerNode(Picture sgPicture)
        {
            // Resolves the container that decides which collection a picture's data belongs in.
            Paragraph ownerParagraph = sgPicture.OwnerParagraph;
            TableCell tableCell = ownerParagraph.Owner as TableCell;    // paragraph item could in a textbox in a tablecell in a textbox
            Node ownerNode = ownerParagraph.Owner.Owner;                // textbox or body or header footer object

            INode cellNode = null;
            // In a table the walk climbs cell, row, table and then the table's body. Otherwise it
            // starts from the body that owns the paragraph.
            if (tableCell != null)
            {
                cellNode = tableCell.OwnerRow.OwnerTable.OwnerBody;     // body of the table
            }
            else
            {
                cellNode = sgPicture.OwnerParagraph.Owner;              // body or headerfooter
            }

            // ownerNode becomes the owner of that body, for example a TextBox when the body
            // belongs to a text box.
            ownerNode = cellNode.Owner;
            HeaderFooter hf = null;
            // For a text box anchored in a paragraph, the header/footer test moves to the body of
            // the anchoring paragraph. This lets a picture in a text box inside a header still be
            // traced to the header.
            if (ownerNode is TextBox && (ownerNode as TextBox).OwnerParagraph != null) // body or headerfooter
            {
                hf = (ownerNode as TextBox).OwnerParagraph.OwnerBody as HeaderFooter;
            }
            else
            {
                // With no anchoring text box, the body itself is tested as a header/footer.
                hf = cellNode as HeaderFooter;
            }

            // A HeaderFooter result takes priority. Otherwise the body's owner is returned, and
            // WritePictureData picks the collection by its type.
            if (hf != null)
            {
                return hf;
            }
            else
            {
                return ownerNode;
            }
        }
        
        /// <summary>
        /// Write pict information.
        /// </summary>
        /// <param name="sgPicture"></param>
        private void WritePictForPicture(Picture sgPicture)
        {
            // Unlike WritePicture, this VML path does not look for an identical earlier image. It
            // always registers the data under a new relationship id.
            string keyPic = this.WritePictureData(sgPicture, false);
            this.mXmlWriterHelper.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            this.mXmlWriterHelper.WriteAttributeString("type", "#_x0000_t75");
            string style = this.GetImageStyleFromPicture(sgPicture);
            // The style string carries position, size, origin, alignment and z-order; see
            // GetImageStyleFromPicture.
            this.mXmlWriterHelper.WriteAttributeString("style", style);

            this.mXmlWriterHelper.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
            // The imagedata id attribute is in the relationships namespace and holds the same key
            // used to register the image.
            this.mXmlWriterHelper.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", keyPic);
            this.mXmlWriterHelper.WriteEndElement();

            // Wrap and border elements are written as children of v:shape, before it is closed
            // below.
            this.WriteWrapXml(sgPicture.TextWrappingStyle, sgPicture.TextWrappingType);
            this.WriteBorder(sgPicture.Borders);

            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// Write wrap xml.
        /// </summary>
        /// <param name="wrap"></param>
        /// <param name="wrapType"></param>
        private void WriteWrapXml(TextWrappingStyle wrap, TextWrappingType wrapType)
        {
            // In-front-of-text pictures get no w10:wrap element at all.
            if (wrap == TextWrappingStyle.InFrontOfText)
            {
                return;
            }

            this.mXmlWriterHelper.WriteStartElement("wrap", "urn:schemas-microsoft-com:office:word");
            this.mXmlWriterHelper.WriteAttributeString("type", this.GetTextWrappingStyleString(wrap));

            // The side attribute is left out when the wrap type is NotVisible.
            if (wrapType != TextWrappingType.NotVisible)
            {
                this.mXmlWriterHelper.WriteAttributeString("side", this.GetTextWrappingTypeString(wrapType));
            }

            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// Inline and any style not listed here map to "none".
        /// </summary>
        private string GetTextWrappingStyleString(TextWrappingStyle style)
        {
            switch (style)
            {
                case TextWrappingStyle.Square:
                    return "square";
                case TextWrappingStyle.Tight:
                    return "tight";
                case TextWrappingStyle.Through:
                    return "through";
                case TextWrappingStyle.TopAndBottom:
                    return "topAndBottom";
                case TextWrappingStyle.Inline:
                default:
                    return "none";
            }
        }

        /// <summary>
        /// Any wrap type not listed maps to "both".
        /// </summary>
        private string GetTextWrappingTypeString(TextWrappingType wrapType)
        {
            switch (wrapType)
            {
                case TextWrappingType.Left:
                    return "left";
                case TextWrappingType.Right:
                    return "right";
                case TextWrappingType.Largest:
                    return "largest";
                default:
                    return "both";
            }
        }

        /// <summary>
        /// Same mapping as GetTextWrappingTypeString except the fallback, which here is "bothSides"
        /// instead of "both".
        /// </summary>
        private string GetWrapSideString(TextWrappingType wrapType)
        {
            switch (wrapType)
            {
                case TextWrappingType.Left:
                    return "left";
                case TextWrappingType.Right:
                    return "right";
                case TextWrappingType.Largest:
                    return "largest";
                case TextWrappingType.Both:
                default:
                    return "bothSides";
            }
        }

        /// <summary>
        /// Write border xml.
        /// </summary>
        /// <param name="border"></param>
        private void WriteBorder(BorderCollection border)
        {
            // Sides are written in the order top, bottom, right, left. A side whose type is None
            // produces no element.
            if (border.Top.BorderType != BorderStyle.None)
            {
                this.WriteBorder(border.Top, "bordertop");
            }

            if (border.Bottom.BorderType != BorderStyle.None)
            {
                this.WriteBorder(border.Bottom, "borderbottom");
            }

            if (border.Right.BorderType != BorderStyle.None)
            {
                this.WriteBorder(border.Right, "borderright");
            }

            if (border.Left.BorderType != BorderStyle.None)
            {
                this.WriteBorder(border.Left, "borderleft");
            }
        }

        private void WriteBorder(Border border, string borderName)
        {
            // The element name is supplied by the caller, one per side, in the Word VML namespace.
            this.mXmlWriterHelper.WriteStartElement(borderName, "urn:schemas-microsoft-com:office:word");
            this.mXmlWriterHelper.WriteAttributeString("type", this.GetBorderTypeString(border.BorderType));

            // The width is LineWidth times 20, rounded to an integer: 1.5 gives 30, and 0.75 gives
            // 15.
            int value = (int)Math.Round(border.LineWidth * 20f);
            this.mXmlWriterHelper.WriteAttributeString("width", value.ToString());
            this.mXmlWriterHelper.WriteEndElement();
        }

        private string GetBorderTypeString(BorderStyle type)
        {
            // Hairline and Single both map to "single", Cleared maps to "nil", and None or any
            // unlisted style maps to "none".
            switch (type)
            {
                case BorderStyle.TwistedLines1:
                    return "twistedLines1";
                case BorderStyle.Triple:
                    return "triple";
                case BorderStyle.DashSmallGap:
                    return "dashSmallGap";
                case BorderStyle.Hairline:
                case BorderStyle.Single:
                    return "single";
                case BorderStyle.Dot:
                    return "dotted";
                case BorderStyle.DotDash:
                    return "dotDash";
                case BorderStyle.DashLargeGap:
                    return "dashed";
                case BorderStyle.DotDotDash:
                    return "dotDotDash";
                case BorderStyle.Double:
                    return "double";
                case BorderStyle.ThinThinSmallGap:
                    return "thickThinSmallGap";
                case BorderStyle.ThinThickSmallGap:
                    return "thinThickSmallGap";
                case BorderStyle.ThinThickThinSmallGap:
                    return "thinThickThinSmallGap";
                case BorderStyle.ThickThinMediumGap:
                    return "thickThinMediumGap";
                case BorderStyle.ThinThickMediumGap:
                    return "thinThickMediumGap";
                case BorderStyle.ThickThickThinMediumGap:
                    return "thinThickThinMediumGap";
                case BorderStyle.ThickThinLargeGap:
                    return "thickThinLargeGap";
                case BorderStyle.ThinThickLargeGap:
                    return "thinThickLargeGap";
                case BorderStyle.ThinThickThinLargeGap:
                    return "thinThickThinLargeGap";
                case BorderStyle.Thick:
                    return "thick";
                case BorderStyle.Wave:
                    return "wave";
                case BorderStyle.DoubleWave:
                    return "doubleWave";
                case BorderStyle.DashDotStroker:
                    return "dashDotStroked";
                case BorderStyle.Engrave3D:
                    return "threeDEngrave";
                case BorderStyle.Emboss3D:
                    return "threeDEmboss";
                case BorderStyle.Outset:
                    return "outset";
                case BorderStyle.Inset:
                    return "inset";
                case BorderStyle.Cleared:
                    return "nil";
                case BorderStyle.None:
                default:
                    return "none";
            }
        }

        /// <summary>
        /// Get the style string for the inline shape image.
        /// </summary>
        /// <param name="sgPicture"></param>
        /// <returns></returns>
        private string GetImageStyleFromPicture(Picture sgPicture)
        {
            // For an inline picture at 0,0 sized 100 by 50 at 100% scale, with default origins and
            // alignments and ZOrder int.MaxValue, the result is
            // "margin-left:0pt;margin-top:0pt;width:100pt;height:50pt;visibility:visible".
            StringBuilder styleBuilder = new StringBuilder();
            // Only non-inline pictures are absolutely positioned.
            if (sgPicture.TextWrappingStyle != TextWrappingStyle.Inline)
            {
                styleBuilder.Append("position:absolute;");
            }
            styleBuilder.Append("margin-left:");
            // Replacing commas keeps the number CSS-style under cultures that use a decimal comma,
            // so 12,5 becomes 12.5.
            styleBuilder.Append(sgPicture.HorizontalPosition.ToString().Replace(",", "."));
            styleBuilder.Append("pt;margin-top:");
            styleBuilder.Append(sgPicture.VerticalPosition.ToString().Replace(",", "."));
            styleBuilder.Append("pt;width:");
            // Width and height are scaled and rounded to whole points: Width 200 at WidthScale 75
            // gives 150.
            int width = (int)Math.Round(sgPicture.Width * sgPicture.WidthScale / 100f);
            styleBuilder.Append(width);
            styleBuilder.Append("pt;height:");
            int height = (int)Math.Round(sgPicture.Height * sgPicture.HeightScale / 100f);
            styleBuilder.Append(height);
            styleBuilder.Append("pt");

            // The enum name is lower-cased and written only when it differs from the default
            // Column origin; Paragraph is the default for the vertical origin below.
            if (sgPicture.HorizontalOrigin != HorizontalOrigin.Column)
            {
                styleBuilder.Append(";mso-position-horizontal-relative:");
                styleBuilder.Append(sgPicture.HorizontalOrigin.ToString().ToLower());
            }

            if (sgPicture.VerticalOrigin != VerticalOrigin.Paragraph)
            {
                styleBuilder.Append(";mso-position-vertical-relative:");
                styleBuilder.Append(sgPicture.VerticalOrigin.ToString().ToLower());
            }

            // Alignments are written only when not None, again as lower-cased enum names.
            if (sgPicture.HorizontalAlignment != HorizontalPositionAlignment.None)
            {
                styleBuilder.Append(";mso-position-horizontal:");
                styleBuilder.Append(sgPicture.HorizontalAlignment.ToString().ToLower());
            }

            if (sgPicture.VerticalAlignment != VerticalPositionAlignment.None)
            {
                styleBuilder.Append(";mso-position-vertical:");
                styleBuilder.Append(sgPicture.VerticalAlignment.ToString().ToLower());
            }

            // int.MaxValue means no z-index is written.
            if (sgPicture.ZOrder != int.MaxValue)
            {
                styleBuilder.Append(";z-index:" + sgPicture.ZOrder.ToString());
            }
            // The visibility entry is always appended last, after a separator, so the string never
            // ends with a semicolon.
            styleBuilder.Append(";visibility:visible");

            return styleBuilder.ToString();
        }

        /// <summary>
        /// Nothing is written for an end whose name was never started here. The name stays in the
        /// map after its end is written.
        /// </summary>
        private void WriteEndingBookmark(BookmarkEnd endingBookmark)
        {
            // Find the bookmark id from dictionary, giving that name.
            if (this.m_dicOpenedBookmarks.ContainsKey(endingBookmark.Name))
            {
                this.mXmlWriterHelper.WriteStartElement("w", "bookmarkEnd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The end reuses the id recorded when the bookmark with the same name was started,
                // so starts and ends pair by name.
                int id = this.m_dicOpenedBookmarks[endingBookmark.Name];
                this.mXmlWriterHelper.WriteAttributeString("w", "id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());
                this.mXmlWriterHelper.WriteEndElement();
            }
        }

        private void WriteStartingBookmark(BookmarkStart startingBookmark)
        {
            string name = startingBookmark.Name;

            // Each start gets a new id recorded by name. Dictionary.Add throws ArgumentException
            // if a name is started twice.
            int id = this.GenerateBookmarkID();
            this.m_dicOpenedBookmarks.Add(name, id);

            this.mXmlWriterHelper.WriteStartElement("w", "bookmarkStart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Column bounds are written only when zero or greater; negative values leave the
            // attributes out.
            if (startingBookmark.ColumnFirst >= 0)
            {
                this.mXmlWriterHelper.WriteAttributeString("w", "colFirst", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", startingBookmark.ColumnFirst.ToString());
            }

            if (startingBookmark.ColumnLast >= 0)
            {
                this.mXmlWriterHelper.WriteAttributeString("w", "colLast", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", startingBookmark.ColumnLast.ToString());
            }

            this.mXmlWriterHelper.WriteAttributeString("w", "id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());

            this.mXmlWriterHelper.WriteAttributeString("w", "name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", name);
            this.mXmlWriterHelper.WriteEndElement();
        }

        private void WriteBreakInline(BreakType typeStyle)
        {
            // The break is wrapped in its own w:r run.
            this.mXmlWriterHelper.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteStartElement("br", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Only column and page breaks get a type attribute. Any other break type writes a
            // plain w:br.
            if (typeStyle == BreakType.ColumnBreak)
            {
                this.mXmlWriterHelper.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "column");
            }
            else if (typeStyle == BreakType.PageBreak)
            {
                this.mXmlWriterHelper.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "page");
            }
            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// Changes the document model instead of writing XML. It clears PageBreakAfter on the
        /// paragraph and puts an explicit page break at the start of whatever follows it.
        /// </summary>
        private void HanlePageBreakBefore(Paragraph owner)
        {
            // A paragraph with no owner has no siblings to receive the break, so it is left
            // unchanged.
            if (owner.Owner == null)
            {
                return;
            }

            owner.ParagraphFormat.PageBreakAfter = false;

            // Try to insert the break after current paragraph.
            Paragraph nextParagraph;
            if (owner.NextSibling is Paragraph)
            {
                // When the next sibling is a paragraph, the page break is inserted as that
                // paragraph's first item.
                nextParagraph = owner.NextSibling as Paragraph;
                nextParagraph.Items.Insert(0, new Break(owner.Document, BreakType.PageBreak));
                return;
            }

            // If failed insert page break,cteate and append a new paragraph and append break in it.
            int index = owner.GetSiblingIndex();
            Paragraph newPara = new Paragraph(owner.Document);

            newPara.AppendBreak(BreakType.PageBreak);
            newPara.AppendText(" ");
            ICompositeNode parentNode = owner.Owner as ICompositeNode;
            // Example: for a paragraph at index 3 with four siblings, Count is 4, which equals
            // 3+1, so the new paragraph is appended at the end; with more siblings it is inserted
            // at index 4.
            if (parentNode.ChildNodes.Count == index + 1)
            {
                parentNode.ChildNodes.Add(newPara);
            }
            else
            {
                parentNode.ChildNodes.Insert(index + 1, newPara);
            }
        }

        private void WriteCommentMarkInline(Comment com)
        {
            string commentID = null;
            // If a comment start mark already registered an id for this comment, that id is reused
            // so the range and the reference match. Otherwise a fresh id is generated.
            if (this.m_dicCustomBookmarkIDs != null && this.m_dicCustomBookmarkIDs.ContainsKey(com.Format.Id))
            {
                commentID = this.m_dicCustomBookmarkIDs[com.Format.Id];
            }
            else
            {
                commentID = this.GenerateID().ToString();
            }

            // Dictionary.Add throws ArgumentException if the same id is added twice. WriteComments
            // later writes every entry collected here.
            this.dicComments.Add(commentID, com);
            // Tells the package writer that a comments part is needed.
            this.m_IsCreateCommentsXml = true;
                        
            // For a markup comment the commented range is written first, so the reference run
            // follows the range end.
            if (com.IsMarkupComment)
            {
                this.WriteCommentByMarkRef(com,commentID);
            }

            // The w:commentReference run links the position in the text to the w:comment with the
            // same id.
            this.mXmlWriterHelper.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteStartElement("commentReference", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentID);
            this.mXmlWriterHelper.WriteEndElement();
            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// The body branch expects an open w:p and leaves a new w:p open, into which
        /// WriteCommentMarkInline then writes the reference run.
        /// </summary>
        private void WriteCommentByMarkRef(Comment com, string commentID)
        {
            // The commented content is made of body items, so close the current paragraph,
            // write the items inside the comment range and open a new paragraph.
            if (com.CommentedBody != null)
            {
                // Closes the current w:p so that whole body items can be written at paragraph
                // level.
                this.mXmlWriterHelper.WriteEndElement();
                this.WriteCommentRangeStart(commentID);
                this.WriteBodyItems(com.CommentedBody.BodyItems, false);
                this.WriteCommentRangeEnd(commentID);
                // Reopens a paragraph and writes the owner paragraph's format into its pPr, so the
                // text after the comment keeps its formatting.
                this.mXmlWriterHelper.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.mXmlWriterHelper.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                this.WriteParagraphFormat(com.OwnerParagraph.ParagraphFormat, com.OwnerParagraph);
                this.mXmlWriterHelper.WriteEndElement();
                return;
            }

            // Add comment start tag and end tag around the commented paragraph items.
            if (com.CommentedItems.Count > 0)
            {
                this.WriteCommentRangeStart(commentID);
                foreach (ParagraphItem item in com.CommentedItems)
                {
                    this.WriteParagraphItem(item);
                }
                this.WriteCommentRangeEnd(commentID);
            }
        }

        private void WriteCommentRangeStart(string commentID)
        {
            this.mXmlWriterHelper.WriteStartElement("commentRangeStart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentID);
            this.mXmlWriterHelper.WriteEndElement();
        }

        private void WriteCommentRangeEnd(string commentID)
        {
            this.mXmlWriterHelper.WriteStartElement("commentRangeEnd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentID);
            this.mXmlWriterHelper.WriteEndElement();
        }

        private void WriteComments()
        {
            // The shared writer field is replaced, so anything written through mXmlWriterHelper
            // after this goes to this stream until the field is reassigned.
            Stream stream = new MemoryStream();
            this.mXmlWriterHelper = InitXMLWriter(stream);
            this.mXmlWriterHelper.WriteStartElement("w", "comments", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Namespaces are declared on the root so that VML, drawing and relationship content
            // inside comment bodies can use their prefixes.
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            this.mXmlWriterHelper.WriteAttributeString("xmlns", "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

            // Comments are written in the dictionary's enumeration order, each under the id it was
            // registered with.
            foreach (string key in this.dicComments.Keys)
            {
                Comment com = this.dicComments[key];
                this.WriteComment(com, key);
            }

            this.mXmlWriterHelper.WriteEndElement();    // </w:comments>
            this.mXmlWriterHelper.Flush();
            // The buffered stream is added to the package as word\comments.xml.
            this.mPackageHelper.AddEntryStream("word\\comments.xml", stream, false, FileAttributes.Archive);

        }

        internal void WriteComment(Comment c, string commentID)
        {
            this.mXmlWriterHelper.WriteStartElement("w", "comment", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // comment properties.
            this.mXmlWriterHelper.WriteAttributeString("w", "id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", commentID);
            // Author and initials come from the comment's format.
            this.mXmlWriterHelper.WriteAttributeString("w", "author", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c.Format.User);
            this.mXmlWriterHelper.WriteAttributeString("w", "initials", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c.Format.UserInitials);

            BodyItem item = null;

            // Every body item of the comment is written with the flag set to true.
            for (int i = 0; i < c.Body.Items.Count; i ++)
            {
                item = c.Body.Items[i];
                this.WriteBodyItem(item, true);
            }

            this.mXmlWriterHelper.WriteEndElement();
        }

        /// <summary>
        /// Commentmark conrrespond with a :commentReference.
        /// And it is not close by another commentMark end tag.
        /// So commentMark can not use WriteOpenTagWithoutTips/WriteCloseTags
        /// </summary>
        /// <param name="cm"></param>
        private void WriteCommentMarkParagraphItem(CommentMark cm)
        {
            string commentID = null;
            // A start mark records its id in OOXMLPackaging.BookmarkStartIDs and maps it to a new
            // comment id. Dictionary.Add throws ArgumentException if the same mark id starts
            // twice.
            if (cm.Type == CommentMarkType.Start)
            {
                OOXMLPackaging.BookmarkStartIDs.Add(cm.Id);
                commentID = this.GenerateID().ToString();
                // This mapping lets WriteCommentMarkInline and the matching end mark reuse the
                // same comment id.
                this.m_dicCustomBookmarkIDs.Add(cm.Id, commentID);
                this.WriteCommentRangeStart(commentID);
                return;
            }

            // An end mark writes its range end only if its start was registered. Otherwise nothing
            // is written.
            if (this.m_dicCustomBookmarkIDs != null && this.m_dicCustomBookmarkIDs.ContainsKey(cm.Id))
            {
                commentID = this.m_dicCustomBookmarkIDs[cm.Id];
                this.WriteCommentRangeEnd(commentID);
            }
        }
    }
}
