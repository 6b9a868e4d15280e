/*
 * Writes pictures, picture bullets, VML shape styling, bookmarks and OLE object runs as
 * WordprocessingML to the XmlWriter c_VGR. WritePicture picks an anchor or an inline drawing from
 * the wrapping style. WritePictureContent then either reuses the relationship ID of a matching
 * body picture or gets a new one from GetPictureId. GetPictureId registers the picture in the
 * collection for its part and sets a part flag through MarkPicturePart. ArrangeParagraphs and its
 * helpers split a paragraph at the first carriage return found in a text range. Bookmark starts
 * record name-to-ID pairs in c_JLY, which bookmark ends look up, so a start must be written before
 * its end.
 */
using System;
using System.Text;
using System.Xml;
using ComponentPro.Word;
using BorderType = ComponentPro.Word.BorderStyle;

namespace ComponentPro.Word
{
	internal partial class DocxPartWriter
	{
		/// <summary>
		/// A picture with no image bytes writes nothing at all. Otherwise the output is a w:drawing
		/// holding wp:anchor for floating wrapping styles or wp:inline for Inline. Both branches
		/// size the extent the same way and end with WritePictureContent using the same zoomScale.
		/// </summary>
		private void WritePicture(Picture pic)
		{
			if (pic.ImageBytes == null)
				return;

			// zoomScale turns the scaled size into extent units. It is 12689 for footnote and body
			// pictures and 16910 for header/footer pictures. The footnote test comes first, so it
			// wins if both flags are set. Example: Width 100 and WidthScale 50 give
			// 100*50/100*12689 = 634450.
			Int32 zoomScale;
			if (pic.IsFootnotePicture)
				zoomScale = 12689;
			else
				zoomScale = pic.IsHeaderFooterPicture ? 16910 : 12689;

			c_VGR.WriteStartElement("drawing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Behind wrapping sets IsBelowText on the picture object itself, so behindDoc below
			// becomes "1"; this change stays on pic after writing.
			if (pic.TextWrappingStyle == TextWrappingStyle.Behind)
				pic.IsBelowText = true;
			if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
			{    // Out of line shapes are defined in "anchor" element
				c_VGR.WriteStartElement("anchor", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				// The anchor attributes are fixed values, except behindDoc and layoutInCell, which
				// come from the picture.
				c_VGR.WriteAttributeString("distT", "0");
				c_VGR.WriteAttributeString("distB", "0");
				c_VGR.WriteAttributeString("distL", "0");
				c_VGR.WriteAttributeString("distR", "0");
				c_VGR.WriteAttributeString("simplePos", "0");
				c_VGR.WriteAttributeString("relativeHeight", "0");
				string behindDoc = pic.IsBelowText ? "1" : "0";
				c_VGR.WriteAttributeString("behindDoc", behindDoc);
				c_VGR.WriteAttributeString("locked", "0");
				if (pic.CanMoveInTables)
					c_VGR.WriteAttributeString("layoutInCell", "1");
				else
					c_VGR.WriteAttributeString("layoutInCell", "0");
				c_VGR.WriteAttributeString("allowOverlap", "1");

				// simplePos is written as 0,0 and the simplePos attribute as "0", so the placement
				// comes from positionH and positionV rather than from this point.
				c_VGR.WriteStartElement("simplePos", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				c_VGR.WriteAttributeString("x", "0");
				c_VGR.WriteAttributeString("y", "0");
				c_VGR.WriteEndElement();	// simplePos

				c_VGR.WriteStartElement("positionH", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				// relativeFrom is the enum member name lowercased, so renaming a HorizontalOrigin
				// member changes the XML value written.
				c_VGR.WriteAttributeString("relativeFrom", pic.HorizontalOrigin.ToString().ToLower());

				// Word 2007 writes value in English Metric Units.
				int emuFactor = pic.IsHeaderFooterPicture ? 16891 : 12700;
				// With no alignment, an absolute offset is written: the position times emuFactor,
				// rounded. For example, 72 × 12700 = 914400 for a body picture.
				if (pic.HorizontalAlignment == WordHorizontalAlignment.None)
				{
					c_VGR.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
					int offsetHor = (int)Math.Round(pic.HorizontalPosition * emuFactor);
					c_VGR.WriteString(offsetHor.ToString());
					c_VGR.WriteEndElement();	// posOffset
				}
				else
				{
					// With an alignment, its lowercased enum name is written instead, and
					// HorizontalPosition is not used at all.
					c_VGR.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
					string alignment = pic.HorizontalAlignment.ToString().ToLower();
					c_VGR.WriteString(alignment);
					c_VGR.WriteEndElement();	// align
				}
				c_VGR.WriteEndElement();	// positionH

				// The vertical position follows the same rules as the horizontal one, with the
				// same emuFactor.
				c_VGR.WriteStartElement("positionV", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				c_VGR.WriteAttributeString("relativeFrom", pic.VerticalOrigin.ToString().ToLower());

				if (pic.VerticalAlignment == WordVerticalAlignment.None)
				{
					c_VGR.WriteStartElement("posOffset", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
					int offsetVer = (int)Math.Round(pic.VerticalPosition * emuFactor);
					c_VGR.WriteString(offsetVer.ToString());
					c_VGR.WriteEndElement();	// posOffset
				}
				else
				{
					c_VGR.WriteStartElement("align", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
					string alignment = pic.VerticalAlignment.ToString().ToLower();
					c_VGR.WriteString(alignment);
					c_VGR.WriteEndElement();	// align
				}
				c_VGR.WriteEndElement();	// positionV

				// This uses the same size formula as the ext element in WritePictureContent, so
				// the anchor extent and the picture's own transform agree.
				c_VGR.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				int width = (int)Math.Round(pic.Width * pic.WidthScale / 100 * zoomScale);
				c_VGR.WriteAttributeString("cx", width.ToString());
				int height = (int)Math.Round(pic.Height * pic.HeightScale / 100 * zoomScale);
				c_VGR.WriteAttributeString("cy", height.ToString());
				c_VGR.WriteEndElement();	// extent

				// Write 3D effect info.
				Write3DEffect(pic);

				// Square, Tight and Through all become wrapSquare. A TextWrappingType outside the
				// four listed cases writes no wrapText attribute. TopAndBottom has its own
				// element. Every other style reaching here, such as Behind or InFrontOfText, gets
				// wrapNone. Inline never reaches this switch.
				switch (pic.TextWrappingStyle)
				{
					case TextWrappingStyle.Square:
					case TextWrappingStyle.Tight:
					case TextWrappingStyle.Through:
						c_VGR.WriteStartElement("wrapSquare", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
						switch (pic.TextWrappingType)
						{
							case TextWrappingType.Both:
								c_VGR.WriteAttributeString("wrapText", "bothSides");
								break;
							case TextWrappingType.Left:
								c_VGR.WriteAttributeString("wrapText", "left");
								break;
							case TextWrappingType.Right:
								c_VGR.WriteAttributeString("wrapText", "right");
								break;
							case TextWrappingType.Largest:
								c_VGR.WriteAttributeString("wrapText", "largest");
								break;
						}
						c_VGR.WriteEndElement();	// wrapSquare
						break;
					case TextWrappingStyle.TopAndBottom:
						c_VGR.WriteStartElement("wrapTopAndBottom", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
						c_VGR.WriteEndElement();
						break;
					default:
						c_VGR.WriteStartElement("wrapNone", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
						c_VGR.WriteEndElement();	// wrapNone
						break;
				}

				// docPr and the graphic come after the wrap element inside the anchor.
				WritePictureContent(pic, zoomScale);

				c_VGR.WriteEndElement();	// anchor
			}
			else
			{	// Inline shapes appears within text flow

				// An inline drawing has no position or wrap elements, only the extent, the stored
				// layout XML and the picture content.
				c_VGR.WriteStartElement("inline", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

				c_VGR.WriteStartElement("extent", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
				int width = (int)Math.Round(pic.Width * pic.WidthScale / 100 * zoomScale);
				c_VGR.WriteAttributeString("cx", width.ToString());
				int height = (int)Math.Round(pic.Height * pic.HeightScale / 100 * zoomScale);
				c_VGR.WriteAttributeString("cy", height.ToString());
				c_VGR.WriteEndElement();

				Write3DEffect(pic);
				WritePictureContent(pic, zoomScale);
				c_VGR.WriteEndElement();	// inline
			}
			c_VGR.WriteEndElement();	// drawing
		}

		/// <summary>
		/// When the picture's root node is not a HeaderFooter, it searches BodyPictures for an
		/// entry that IsMatching the picture. On a hit it reuses that entry's key as the
		/// relationship ID and copies its ShapeIndex. Otherwise it gets a new ID from GetPictureId
		/// and a new ShapeIndex from GetNextShapeId. The ID ends up in a:blip r:embed.
		/// </summary>
		private void WritePictureContent(Picture pic, int zoomScale)
		{
			bool updated = false;
			string pictureID = string.Empty;

			// The keys are copied to an array first, because GetPictureId below may add to BodyPictures.
			string[] pictures = new string[BodyPictures.Count];
			BodyPictures.Keys.CopyTo(pictures, 0);
			// The root node from GetRootNode decides whether matching is tried at all.
			// GetPictureId instead routes by the direct parent from GetParentNode.
			INode parentNode = GetRootNode(pic);
			if (!(parentNode is HeaderFooter))
			{
				// examine pictures and find if something changed!
				for (int i = 0; i < pictures.Length; i++)
				{
					// The first match wins; the loop stops at the first key whose picture matches.
					if (pic.IsMatching(BodyPictures[pictures[i]]))
					{
						pic.ShapeIndex = BodyPictures[pictures[i]].ShapeIndex;
						updated = true;
						pictureID = pictures[i];
						break;
					}
				}
			}
			if (!updated)
			{
				pictureID = GetPictureId(pic);
				pic.ShapeIndex = GetNextShapeId();
			}

			// docPr carries the shape index as its id. The descr attribute is written only when
			// AlternativeText is non-null. Any hyperlink is written as a child of docPr before it
			// closes.
			c_VGR.WriteStartElement("wp", "docPr", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			c_VGR.WriteAttributeString("id", pic.ShapeIndex.ToString());
			c_VGR.WriteAttributeString("name", "");
			if (pic.AlternativeText != null)
				c_VGR.WriteAttributeString("descr", pic.AlternativeText);
			WriteHyperlink(pic);
			c_VGR.WriteEndElement();   // wp:docPr

			c_VGR.WriteStartElement("graphic", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteStartElement("graphicData", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteAttributeString("uri", "http://schemas.openxmlformats.org/drawingml/2006/picture");

			c_VGR.WriteStartElement("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");

			c_VGR.WriteStartElement("nvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			// cNvPr is written with id 0 and empty name and descr for every picture; the
			// identifying shape id is the one in docPr.
			c_VGR.WriteStartElement("cNvPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			c_VGR.WriteAttributeString("id", "0");
			c_VGR.WriteAttributeString("name", "");
			c_VGR.WriteAttributeString("descr", "");
			c_VGR.WriteEndElement();	// cNvPr
			c_VGR.WriteStartElement("cNvPicPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			// picLocks sets noChangeAspect and noChangeArrowheads to "1" for every picture.
			c_VGR.WriteStartElement("picLocks", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteAttributeString("noChangeAspect", "1");
			c_VGR.WriteAttributeString("noChangeArrowheads", "1");
			c_VGR.WriteEndElement();	// picLocks
			c_VGR.WriteEndElement();	// cNvPicPr
			c_VGR.WriteEndElement();	// nvPicPr

			c_VGR.WriteStartElement("blipFill", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			c_VGR.WriteStartElement("blip", "http://schemas.openxmlformats.org/drawingml/2006/main");
			// r:embed holds the relationship ID, either the reused key or the one just registered
			// by GetPictureId.
			c_VGR.WriteAttributeString("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", pictureID);
			c_VGR.WriteEndElement();	// blip
			c_VGR.WriteStartElement("stretch", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteStartElement("fillRect", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteEndElement();		// fillRect
			c_VGR.WriteEndElement();   // stretch
			c_VGR.WriteEndElement();  // blipFill

			c_VGR.WriteStartElement("spPr", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			c_VGR.WriteAttributeString("bwMode", "auto");
			c_VGR.WriteStartElement("xfrm", "http://schemas.openxmlformats.org/drawingml/2006/main");

			// The transform offset is always 0,0, and its size repeats the extent formula with the
			// same zoomScale.
			c_VGR.WriteStartElement("off", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteAttributeString("x", "0");
			c_VGR.WriteAttributeString("y", "0");
			c_VGR.WriteEndElement();	// off

			c_VGR.WriteStartElement("ext", "http://schemas.openxmlformats.org/drawingml/2006/main");
			int width = (int)Math.Round(pic.Width * pic.WidthScale / 100 * zoomScale);
			c_VGR.WriteAttributeString("cx", width.ToString());
			int height = (int)Math.Round(pic.Height * pic.HeightScale / 100 * zoomScale);
			c_VGR.WriteAttributeString("cy", height.ToString());
			c_VGR.WriteEndElement();	// ext
			c_VGR.WriteEndElement();	// xfrm
			// The geometry is a preset rectangle with an empty adjustment list.
			c_VGR.WriteStartElement("prstGeom", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteAttributeString("prst", "rect");
			c_VGR.WriteStartElement("avLst", "http://schemas.openxmlformats.org/drawingml/2006/main");
			c_VGR.WriteEndElement();	// avLst
			c_VGR.WriteEndElement();	// prstGeom
			c_VGR.WriteEndElement();	// spPr

			c_VGR.WriteEndElement();	// pic
			c_VGR.WriteEndElement();	// graphicData
			c_VGR.WriteEndElement();	// graphic
		}

		/// <summary>
		/// Unlike WritePictureContent, this path calls GetPictureId every time, so each call
		/// registers the picture again under a new ID. It writes w:pict containing a v:shape whose
		/// style comes from GetStyleForVmlPicture. The shape holds v:imagedata pointing at the ID,
		/// followed by the wrap and border children.
		/// </summary>
		private void WritePictureContentVML(Picture pic)
		{
			string pictureId = GetPictureId(pic);

			c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
			c_VGR.WriteAttributeString("type", "#_x0000_t75");

			string style = GetStyleForVmlPicture(pic);
			c_VGR.WriteAttributeString("style", style);

			c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
			c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", pictureId);
			c_VGR.WriteEndElement();	// imagedata

			// The wrap and border elements are written inside the shape, after imagedata.
			WriteWrap(pic.TextWrappingStyle, pic.TextWrappingType);
			WriteBounds(pic.Borders);
			c_VGR.WriteEndElement();	// shape
			c_VGR.WriteEndElement();	// pict
		}

		/// <summary>
		/// Each call sets exactly one flag: c_YMY for header/footer pictures, c_RMY for all others.
		/// Neither flag is cleared here.
		/// </summary>
		private void MarkPicturePart(Picture pic)
		{
			if (pic.IsHeaderFooterPicture)
			{
				c_YMY = true;
				return;
			}
			c_RMY = true;
		}

		/// <summary>
		/// Replays the XmlNodes stored in pic.XmlLayout into c_VGR as they are; an empty list
		/// writes nothing.
		/// </summary>
		private void Write3DEffect(Picture pic)
		{
			if (pic.XmlLayout.Count > 0)
			{
				foreach (XmlNode node in pic.XmlLayout)
					node.WriteTo(c_VGR);
			}
		}

		/// <summary>
		/// Registers the level's picture in BulletPictures under a fresh relationship ID and sets
		/// c_RMY. It then assigns a new numeric ID to lvl.PictureID. That same number becomes
		/// numPicBulletId, so the level and the bullet element refer to each other.
		/// </summary>
		private void ExecutePictureLevel(ListLevel lvl)
		{
			Picture lvlPic = lvl.Picture;
			string pumpkinPicId = GetNextRelationshipId();
			BulletPictures.Add(pumpkinPicId, lvlPic);

			c_RMY = true;
			int pumpkinIndex = GetNextId();
			lvl.PictureID = (Int16)pumpkinIndex;

			// The style has the form "width:Wpt;height:Hpt". Commas become dots because ToString
			// follows the current culture. For example, a width of 12,5 under a comma-decimal
			// culture is written as "width:12.5pt".
			StringBuilder sb = new StringBuilder("width:");
			sb.Append(lvlPic.Width.ToString());
			sb.Append("pt;height:");
			sb.Append(lvlPic.Height.ToString());
			sb.Append("pt");
			sb.Replace(",", ".");

			c_VGR.WriteStartElement("numPicBullet", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("numPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pumpkinIndex.ToString());
			c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
			c_VGR.WriteAttributeString("type", "#_x0000_t75");
			c_VGR.WriteAttributeString("style", sb.ToString());
			c_VGR.WriteAttributeString("bullet", "urn:schemas-microsoft-com:office:office", "t");

			// For legal numbering no imagedata is written. The picture is still added to
			// BulletPictures and c_RMY is still set.
			if (!lvl.IsLegalNumbering)
			{
				c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
				c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", pumpkinPicId);
				c_VGR.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", String.Empty);
				c_VGR.WriteEndElement();	//imagedata
			}

			c_VGR.WriteEndElement();	// shape
			c_VGR.WriteEndElement();	// pict
			c_VGR.WriteEndElement();	// numPicBullet
		}

		/// <summary>
		/// Gets a new relationship ID for the picture and registers the picture
		/// in the collection of the document part that holds it.
		/// </summary>
		private string GetPictureId(Picture pic)
		{	
			// MarkPicturePart runs for every picture before routing. The direct parent then picks
			// the collection. A HeaderFooter parent, or a parent owned by one, goes to
			// InitializeHeaderFooterPictureId. Section, TextBox, TableRow and Paragraph parents go
			// to BodyPictures, and Footnote and Comment parents go to their own collections. A
			// parent of none of these types still gets an ID but is stored nowhere.
			string id = GetNextRelationshipId();

			INode parentNode = GetParentNode(pic);
			MarkPicturePart(pic);
			if (parentNode is HeaderFooter)
				InitializeHeaderFooterPictureId(id, (HeaderFooter)parentNode, pic);
			else
			{
				// A picture whose parent is owned by a header/footer is registered with that
				// header/footer. It returns here without entering BodyPictures, so the matching in
				// WritePictureContent never sees it.
				if (parentNode.Owner != null && parentNode.Owner is HeaderFooter)
				{
					HeaderFooter headerFooter = (HeaderFooter)parentNode.Owner;
					InitializeHeaderFooterPictureId(id, headerFooter, pic);
					return id;
				}
				
				if (parentNode is Section || parentNode is TextBox || parentNode is TableRow || parentNode is Paragraph)
					BodyPictures.Add(id, pic);

				if (parentNode is Footnote)
				{
					// FootnoteType.Footnote goes to c_ZOY, and any other FootnoteType value goes
					// to c_APY.
					if (((Footnote)parentNode).FootnoteType == FootnoteType.Footnote)
						c_ZOY.Add(id, pic);
					else
						c_APY.Add(id, pic);
				}

				if (parentNode is Comment)
					c_BPY.Add(id, pic);				
			}
			return id;
		}

		/// <summary>
		/// Builds a semicolon-separated style. Margins keep their decimals, while sizes are rounded
		/// to whole points. Example: a floating picture at 10.5,20 with Width 100 at 50% and Height
		/// 80 at 100%, Column/Paragraph origins, no alignment and ZOrder Int32.MaxValue gives
		/// "position:absolute;margin-left:10.5pt;margin-top:20pt;width:50pt;height:80pt;visibility:visible".
		/// </summary>
		private string GetStyleForVmlPicture(Picture pic)
		{
			StringBuilder sb = new StringBuilder();
			if (pic.TextWrappingStyle != TextWrappingStyle.Inline)
				sb.Append("position:absolute;");
			sb.Append("margin-left:");
			sb.Append(pic.HorizontalPosition.ToString().Replace(",", "."));
			sb.Append("pt;margin-top:");
			sb.Append(pic.VerticalPosition.ToString().Replace(",", "."));

			sb.Append("pt;width:");
			int width = (int)Math.Round(pic.Width * pic.WidthScale / 100);
			sb.Append(width);
			sb.Append("pt;height:");
			int height = (int)Math.Round(pic.Height * pic.HeightScale / 100);
			sb.Append(height);
			sb.Append("pt");

			// A Column horizontal origin and a Paragraph vertical origin are left out of the
			// style. Any other origin is written as its lowercased enum name.
			if (pic.HorizontalOrigin != HorizontalOrigin.Column)
			{
				sb.Append(";mso-position-horizontal-relative:");
				sb.Append(pic.HorizontalOrigin.ToString().ToLower());
			}
			if (pic.VerticalOrigin != VerticalOrigin.Paragraph)
			{
				sb.Append(";mso-position-vertical-relative:");
				sb.Append(pic.VerticalOrigin.ToString().ToLower());
			}
			if (pic.HorizontalAlignment != WordHorizontalAlignment.None)
			{
				sb.Append(";mso-position-horizontal:");
				sb.Append(pic.HorizontalAlignment.ToString().ToLower());
			}
			if (pic.VerticalAlignment != WordVerticalAlignment.None)
			{
				sb.Append(";mso-position-vertical:");
				sb.Append(pic.VerticalAlignment.ToString().ToLower());
			}
			// Int32.MaxValue in ZOrder means no z-index is written.
			if (pic.ZOrder != Int32.MaxValue)
				sb.Append(";z-index:" + pic.ZOrder.ToString());
			sb.Append(";visibility:visible");
			return sb.ToString();
		}

		/// <summary>
		/// InFrontOfText writes no wrap element at all. Inline maps to "none", and the remaining
		/// listed styles map to their schema names.
		/// </summary>
		private void WriteWrap(TextWrappingStyle textWrapping, TextWrappingType textWrappingType)
		{
			if (textWrapping == TextWrappingStyle.InFrontOfText)
				return;
			string textWrappingStyle = null;
			switch (textWrapping)
			{
				case TextWrappingStyle.Square:
					textWrappingStyle = "square";
					break;
				case TextWrappingStyle.Tight:
					textWrappingStyle = "tight";
					break;
				case TextWrappingStyle.Through:
					textWrappingStyle = "through";
					break;
				case TextWrappingStyle.TopAndBottom:
					textWrappingStyle = "topAndBottom";
					break;
				case TextWrappingStyle.Inline:
					textWrappingStyle = "none";
					break;
			}
			c_VGR.WriteStartElement("wrap", "urn:schemas-microsoft-com:office:word");
			c_VGR.WriteAttributeString("type", textWrappingStyle);
			WriteSide(textWrappingType);
			c_VGR.WriteEndElement();	// wrap
		}

		/// <summary>
		/// Only Left and Right produce a side attribute. Both returns early, and any other value,
		/// such as Largest, leaves side null, so nothing is written.
		/// </summary>
		private void WriteSide(TextWrappingType textWrappingType)
		{
			if (textWrappingType == TextWrappingType.Both)
				return;
			string side = null;
			switch (textWrappingType)
			{
				case TextWrappingType.Left:
					side = "left";
					break;
				case TextWrappingType.Right:
					side = "right";
					break;
			}
			if (side != null)
				c_VGR.WriteAttributeString("side", side);
		}

		/// <summary>
		/// Sides are written in the order top, bottom, right, left, and any side whose BorderType
		/// is None is skipped.
		/// </summary>
		private void WriteBounds(BorderCollection borders)
		{
			if (borders.Top.BorderType != BorderType.None)
				WriteBound(borders.Top, "bordertop");
			if (borders.Bottom.BorderType != BorderType.None)
				WriteBound(borders.Bottom, "borderbottom");
			if (borders.Right.BorderType != BorderType.None)
				WriteBound(borders.Right, "borderright");
			if (borders.Left.BorderType != BorderType.None)
				WriteBound(borders.Left, "borderleft");

		}

		/// <summary>
		/// Writes one element named by side. The width is LineWidth × 20, rounded; for example,
		/// 0.75 becomes 15.
		/// </summary>
		private void WriteBound(Border border, string side)
		{
			c_VGR.WriteStartElement(side, "urn:schemas-microsoft-com:office:word");
			WriteAttr("type", border.BorderType);
			int width = (int)Math.Round(border.LineWidth * 20);
			c_VGR.WriteAttributeString("width", width.ToString());
			c_VGR.WriteEndElement();
		}


		/// <summary>
		/// Single and Hairline both map to "single". A BorderStyle not listed in the switch writes
		/// no attribute.
		/// </summary>
		private void WriteAttr(string attrName, BorderStyle borderStyle)
		{
			switch (borderStyle)
			{
				case BorderStyle.TwistedLines1:
					c_VGR.WriteAttributeString(attrName, "twistedLines1");
					break;
				case BorderStyle.Triple:
					c_VGR.WriteAttributeString(attrName, "triple");
					break;
				case BorderStyle.DashSmallGap:
					c_VGR.WriteAttributeString(attrName, "dashSmallGap");
					break;
				case BorderStyle.Single:
				case BorderStyle.Hairline:
					c_VGR.WriteAttributeString(attrName, "single");
					break;
				case BorderStyle.Dot:
					c_VGR.WriteAttributeString(attrName, "dotted");
					break;
				case BorderStyle.DotDash:
					c_VGR.WriteAttributeString(attrName, "dotDash");
					break;
				case BorderStyle.DashLargeGap:
					c_VGR.WriteAttributeString(attrName, "dashed");
					break;
				case BorderStyle.DotDotDash:
					c_VGR.WriteAttributeString(attrName, "dotDotDash");
					break;
				case BorderStyle.Double:
					c_VGR.WriteAttributeString(attrName, "double");
					break;
				case BorderStyle.ThinThinSmallGap:
					c_VGR.WriteAttributeString(attrName, "thickThinSmallGap");
					break;
				case BorderStyle.ThinThickSmallGap:
					c_VGR.WriteAttributeString(attrName, "thinThickSmallGap");
					break;
				case BorderStyle.ThinThickThinSmallGap:
					c_VGR.WriteAttributeString(attrName, "thinThickThinSmallGap");
					break;
				case BorderStyle.ThickThinMediumGap:
					c_VGR.WriteAttributeString(attrName, "thickThinMediumGap");
					break;
				case BorderStyle.ThinThickMediumGap:
					c_VGR.WriteAttributeString(attrName, "thinThickMediumGap");
					break;
				case BorderStyle.ThickThickThinMediumGap:
					c_VGR.WriteAttributeString(attrName, "thinThickThinMediumGap");
					break;
				case BorderStyle.ThickThinLargeGap:
					c_VGR.WriteAttributeString(attrName, "thickThinLargeGap");
					break;
				case BorderStyle.ThinThickLargeGap:
					c_VGR.WriteAttributeString(attrName, "thinThickLargeGap");
					break;
				case BorderStyle.ThinThickThinLargeGap:
					c_VGR.WriteAttributeString(attrName, "thinThickThinLargeGap");
					break;
				case BorderStyle.Thick:
					c_VGR.WriteAttributeString(attrName, "thick");
					break;
				case BorderStyle.Wave:
					c_VGR.WriteAttributeString(attrName, "wave");
					break;
				case BorderStyle.DoubleWave:
					c_VGR.WriteAttributeString(attrName, "doubleWave");
					break;
				case BorderStyle.DashDotStroker:
					c_VGR.WriteAttributeString(attrName, "dashDotStroked");
					break;
				case BorderStyle.Engrave3D:
					c_VGR.WriteAttributeString(attrName, "threeDEngrave");
					break;
				case BorderStyle.Emboss3D:
					c_VGR.WriteAttributeString(attrName, "threeDEmboss");
					break;
				case BorderStyle.Outset:
					c_VGR.WriteAttributeString(attrName, "outset");
					break;
				case BorderStyle.Inset:
					c_VGR.WriteAttributeString(attrName, "inset");
					break;
				case BorderStyle.Cleared:
					c_VGR.WriteAttributeString(attrName, "nil");
					break;
				case BorderStyle.None:
					c_VGR.WriteAttributeString(attrName, "none");
					break;
			}
		}

		/// <summary>
		/// Find page breaks inside non-breaked paragraphs and break there.
		/// </summary>
		private void ArrangeParagraphs(Paragraph para)
		{
			// Only the first text range whose corrected text holds a carriage return is split, and
			// the loop stops after that one split. ArrangeTextRangeParagraph first moves any items
			// after the range into a cloned paragraph that becomes the next sibling. The remainder
			// text then lands at the start of that clone, ahead of the moved items.
			TextRange currentTextRange;

			string controlledTextRangeText;
			int controlCharater;
			TextRange newTextRange;
			Paragraph newParagraph;
			int currentIndex;

			foreach (ParagraphItem pItem in para.Items)
			{
				if (pItem is TextRange)
				{
					currentTextRange = pItem as TextRange;
					controlledTextRangeText = c_BZX(currentTextRange.Text);
					// The marker is the one character carriageReturn ("\r", which c_BZX makes of every line
					// break), searched in the corrected text rather than the raw text.
					controlCharater = controlledTextRangeText.IndexOf(carriageReturn);
					if (controlCharater != -1)
					{
						ArrangeTextRangeParagraph(currentTextRange);
						// split the textrange
						newTextRange = currentTextRange.Clone() as TextRange;
						// The text before the marker stays in the range. For example, "ab\rcd"
						// keeps "ab" and sends "cd" to the clone, "\rcd" keeps "", and "ab\r"
						// sends "".
						if (controlCharater != 0)
							currentTextRange.Text = controlledTextRangeText.Substring(0, controlCharater);
						else
							currentTextRange.Text = string.Empty;

						if (controlledTextRangeText.Length > controlCharater + 1)
							newTextRange.Text = controlledTextRangeText.Substring(controlCharater + 1);
						else
							newTextRange.Text = string.Empty;
						// Create paragraph after current and Add modified paragraph
						newParagraph = null;
						// For the last paragraph, or one followed by a non-paragraph node, a new one
						// is created with the same paragraph and break formatting and inserted right
						// after it. Otherwise the remainder is put at the start of the existing next
						// sibling.
						if (!(para.NextSibling is Paragraph))
						{
							// The new paragraph copies both the paragraph format and the break
							// format. It is inserted directly after para in OwnerBody's child
							// nodes.
							newParagraph = new Paragraph(para.Document);
							newParagraph.ParagraphFormat.c_KZX(para.ParagraphFormat);
							newParagraph.ParagraphBreakFormat.c_KZX(para.ParagraphBreakFormat);
							newParagraph.Items.Add(newTextRange);
							currentIndex = para.IndexOfSelf() + 1;
							para.OwnerBody.ChildNodes.Insert(currentIndex, newParagraph);
						}
						else
						{
							newParagraph = para.NextSibling as Paragraph;
							newParagraph.Items.Insert(0, newTextRange);
						}
						// The loop stops here, so a second carriage return, now in the remainder,
						// needs another call.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Splits the range's paragraph right after the range. It returns true when nothing follows
		/// the range or after inserting the clone. It returns false when the paragraph has no owner
		/// or the owner is not an ICompositeNode. Example: items [A,R,B,C] with R at index 1 leave
		/// [A,R] in place and insert a clone holding [B,C] after it.
		/// </summary>
		private bool ArrangeTextRangeParagraph(TextRange currentTextRange)
		{
			Paragraph currentPara;
			int currentIndex;
			int nextIndex;
			int limit;
			Paragraph newPara;
			ICompositeNode parentNode;
			currentPara = currentTextRange.OwnerParagraph;
			if (currentPara.Items.Count == 1)
				return true; // Break already done

			if (currentPara.Owner == null)
				return false;

			currentIndex = currentTextRange.IndexOfSelf();

			if ((currentIndex == currentPara.Items.Count - 1))
				return true;

			parentNode = currentPara.Owner as ICompositeNode;
			if (parentNode == null)
				return false;
			// The clone is taken before any deletion so that it still holds every item.
			newPara = currentPara.Clone() as Paragraph;

			nextIndex = currentPara.IndexOfSelf() + 1;

			// After the increment, currentIndex is the first item to move. The original drops
			// items currentIndex..last, and the clone drops items 0..currentIndex-1.
			currentIndex++;
			limit = currentPara.Items.Count - 1;
			DeleteRangeItems(currentPara, currentIndex, limit);
			DeleteRangeItems(newPara, 0, currentIndex - 1);

			// Page breaks before and after are cleared on the clone, so it does not repeat the
			// original's breaks.
			newPara.ParagraphFormat.PageBreakAfter = false;
			newPara.ParagraphFormat.PageBreakBefore = false; ;
			parentNode.ChildNodes.Insert(nextIndex, newPara);
			return true;
		}

		/// <summary>
		/// Removes endIndex-startIndex+1 items, always at startIndex, since each removal shifts
		/// later items down. When one RemoveAt drops more than one item, the counter skips the
		/// extra ones. Example: removing 3 from index 2 where the first removal also takes one more
		/// item gives i += 1, so only one further removal follows.
		/// </summary>
		private void DeleteRangeItems(Paragraph currentPara, int startIndex, int endIndex)
		{
			int dcount = 0;
			for (int i = 0, limit = endIndex - startIndex; i <= limit; i++)
			{
				dcount = currentPara.Items.Count;
				currentPara.Items.RemoveAt(startIndex);
				if (dcount - currentPara.Items.Count > 1) // Some fields are deleted too
					i += dcount - currentPara.Items.Count - 1;
			}
		}

		/// <summary>
		/// Gives the bookmark a fresh ID from GetNextId and records the name-to-ID pair in c_JLY,
		/// so WriteBookmarkEnd writes the same ID. colFirst and colLast are written only when
		/// non-negative.
		/// </summary>
		private void WriteBookmarkStart(BookmarkStart bookmarkStart)
		{
			string bookmarkName = bookmarkStart.Name;
			int bookmarkId = GetNextId();
			c_JLY.Add(bookmarkName, bookmarkId);
			c_VGR.WriteStartElement("bookmarkStart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", bookmarkName);
			c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", bookmarkId.ToString());
			if (bookmarkStart.FirstCol >= 0)
				c_VGR.WriteAttributeString("colFirst", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", bookmarkStart.FirstCol.ToString());
			if (bookmarkStart.LastCol >= 0)
				c_VGR.WriteAttributeString("colLast", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", bookmarkStart.LastCol.ToString());
			c_VGR.WriteEndElement();		// bookmarkStart
		}

		private void WriteBookmarkEnd(BookmarkEnd bookmarkEnd)
		{
			// An end whose name was never started writes nothing. The entry is not removed, so a
			// later end with the same name reuses the ID.
			if (c_JLY.ContainsKey(bookmarkEnd.Name))
			{
				c_VGR.WriteStartElement("bookmarkEnd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				int id = c_JLY[bookmarkEnd.Name];
				c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());
				c_VGR.WriteEndElement();	// bookmarkEnd
			}
		}

		private void WriteField(OleObject oleObject)
		{
			// If there is an Excel generated field then write it and exit this method immediately.
			if (oleObject.XmlItem != null)
			{
				// The XmlItem's owner is set to the OLE object's owner before c_FC0 writes it, and
				// nothing else is written for this object.
				oleObject.XmlItem.SetOwner(oleObject.Owner);

				c_FC0(oleObject.XmlItem);
				return;
			}

			// An embedded object without its data writes nothing and pushes no field.
			if (oleObject.Container == null && oleObject.LinkType == OleLinkType.Embed)
				return;

			WordField field = new WordField(c_U7Q);
			field.FieldType = FieldType.FieldEmbed;
			// A FieldEmbed field is pushed on c_DPY before any XML is written, and this method
			// does not pop it.
			c_DPY.Push(field);

			c_ZMY = true;

			c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteStartElement("object", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
			// The shape id is an underscore followed by a new number, such as "_42". The same
			// string is passed to WriteFieldOleObject.
			string shapeId = "_" + GetNextId().ToString();
			c_VGR.WriteAttributeString("id", shapeId); 
			c_VGR.WriteAttributeString("type", "#_x0000_t75");
			string style = GetStyleForOlePicture(oleObject.OlePicture);
			c_VGR.WriteAttributeString("style", style);
			c_VGR.WriteAttributeString("ole", "urn:schemas-microsoft-com:office:office", "");
			WriteWrap(oleObject.OlePicture);
			c_VGR.WriteEndElement();	// shape

			// WriteFieldOleObject writes inside w:object after the shape closes, before the object
			// and run elements end.
			WriteFieldOleObject(oleObject, shapeId);

			c_VGR.WriteEndElement();	// object
			c_VGR.WriteEndElement();	// r
		}
	}
}
