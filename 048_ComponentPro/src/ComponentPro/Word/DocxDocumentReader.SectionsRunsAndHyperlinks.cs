using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ComponentPro;
using ComponentPro.Word;
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word {
	internal partial class DocxDocumentReader {

		private void ReadSectionProperty(XmlReader reader, INode node) {
			switch(reader.LocalName) {
				case "headerReference":
				case "footerReference": {
						var relation = c_LRX[reader.GetAttribute("r:id")];
						string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						bool isHeader = (string)relation.Key == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
						PackageFile part = c_ZUX("word/", relation.Value.ToString());
						c_JRX = relation.Value.ToString() + ".rels";
						ReadHeaderFooter((node as Section).HeadersFooters, part, type, isHeader);
						c_JRX = "";
						break;
					}
				case "type": {
						string breakType = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						SetSectionBreakType(node as Section, breakType);
						break;
					}
				case "pgSz":
					ReadPageSize(reader, node as Section);
					break;
				case "pgMar":
					ReadPageMargins(reader, node as Section);
					break;
				case "cols":
					ReadColumns(reader, node as Section);
					break;
				case "titlePg":
					(node as Section).PageSetup.DifferentFirstPage = true;
					break;
				case "pgBorders":
					ReadPageBorders(reader, node as Section);
					break;
				case "docGrid":
					ReadDocGrid(reader, node as Section);
					break;
				case "vAlign":
					ReadVerticalAlignment(reader, node as Section);
					break;
				case "lnNumType":
					ReadLineNumbering(reader, node as Section);
					break;
				case "footnotePr":
					c_MHY(reader, true);
					break;
				case "endnotePr":
					c_MHY(reader, false);
					break;
				case "textDirection":
					ReadTextDirection(reader, node);
					break;
				case "rtlGutter":
					if(ReadOnOff(reader))
						(node as Section).PageSetup.Margins.Right += c_HRX;
					break;
				case "pgNumType":
					ReadPageNumberType(node as Section, reader);
					break;
				case "bidi":
					(node as Section).PageSetup.Bidi = ReadOnOff(reader);
					break;
				case "formProt":
					(node as Section).ProtectedForForms = ReadOnOff(reader);
					break;
				default:
					break;
			}
		}

		private void ReadPageNumberType(Section section, XmlReader reader) {
			string format = reader.GetAttribute("fmt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			if (format != null && format != string.Empty) {
				switch (format) {
					case "decimal":
						section.PageSetup.PageNumberStyle = PageNumberStyle.Arabic;
						break;
					case "lowerRoman":
						section.PageSetup.PageNumberStyle = PageNumberStyle.LowercaseRoman;
						break;
					case "upperRoman":
						section.PageSetup.PageNumberStyle = PageNumberStyle.UppercaseRoman;
						break;
					case "lowerLetter":
						section.PageSetup.PageNumberStyle = PageNumberStyle.LowercaseLetter;
						break;
					case "upperLetter":
						section.PageSetup.PageNumberStyle = PageNumberStyle.UppercaseLetter;
						break;
				}
			}

			string start = reader.GetAttribute("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (start != null && start != string.Empty) {
				section.PageSetup.RestartPageNumbering = true;
				section.PageSetup.PageStartingNumber = int.Parse(start);
			}
		}

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadTextDirection(XmlReader reader, INode node) {
			string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			if (value == null) return;
			switch (value) {
				case "btLr":
					(node as Section).c_XHY = DocTextDirection.LeftToRight;
					break;
				case "lrTb":
					(node as Section).c_XHY = DocTextDirection.TopToBottom;
					break;
				case "lrTbV":
					(node as Section).c_XHY = DocTextDirection.TopToBottomRotated;
					break;
				case "tbLrV":
					(node as Section).c_XHY = DocTextDirection.LeftToRightRotated;
					break;
				case "tbRl":
					(node as Section).c_XHY = DocTextDirection.RightToLeft;
					break;
				case "tbRlV":
					(node as Section).c_XHY = DocTextDirection.RightToLeftRotated;
					break;
			}
		}
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadColumns(XmlReader reader, Section section) {
			string separator = reader.GetAttribute("sep", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (separator != null && separator == "1") {
				section.PageSetup.c_HJY = true;
			}

			if(IsEqualWidth(reader) == false) {
				section.Columns.OwnerSection.PageSetup.c_KJY = false;
				c_J0Z(reader, new c_VXA(ReadColumn), section);
			} else {
				section.Columns.OwnerSection.PageSetup.c_KJY = true;
				ReadEqualColumns(reader, section);
			}
		}
#endif

		private bool IsEqualWidth(XmlReader reader) {
			if(reader.GetAttribute("equalWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") == "0") {
				return false;
			}
			return true;
		}

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadEqualColumns(XmlReader reader, Section section) {
			float pageWidth = section.PageSetup.PageSize.Width * 20f;
			float leftMargin = section.PageSetup.Margins.Left * 20f;
			float rightMargin = section.PageSetup.Margins.Right * 20f;
			float space = 0, width = 0;
			int count = 1;

			if (reader.GetAttribute("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null) {
				count = int.Parse(reader.GetAttribute("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			}
			if (reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null) {
				space = float.Parse(reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			}

			width = (pageWidth - leftMargin - rightMargin - space * count - 1f) / count;
			for(int i = 0; i < count; i++) {
				var column = new Column(c_U7Q);
				column.Space = space / 20f;
				column.Width = width / 20f;
				section.Columns.Add(column);
			}
		}
#endif

		private void ReadColumn(XmlReader reader, INode node) {
			Section section = node as Section;
			float space = float.MaxValue, width = float.MaxValue;
			if (reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null) {
				space = int.Parse(reader.GetAttribute("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			}
			if (reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null) {
				width = int.Parse(reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
			}
			Column column = new Column(c_U7Q);
			if (space != float.MaxValue) {
				column.Space = space / 20f;
			}

			if(width != float.MaxValue) {
				column.Width = width / 20f;
			}
			section.Columns.Add(column);

		}

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void SetSectionBreakType(Section section, string type) {
			switch (type) {
				case "nextColumn":
					section.BreakType = SectionBreakType.NewColumn;
					break;
				case "nextPage":
					section.BreakType = SectionBreakType.NewPage;
					break;
				case "evenPage":
					section.BreakType = SectionBreakType.EvenPage;
					break;
				case "oddPage":
					section.BreakType = SectionBreakType.Oddpage;
					break;
				default:
					section.BreakType = SectionBreakType.NoBreak;
					break;
			}
		}
#endif
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadPageSize(XmlReader reader, Section section) {
			float height = float.Parse(reader.GetAttribute("h", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 20f;
			float width = float.Parse(reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main")) / 20f;

			section.PageSetup.PageSize = new System.Drawing.SizeF(width, height);
			string orientation = reader.GetAttribute("orient", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (orientation != null) {
				section.PageSetup.Orientation = (orientation == "landscape") ? PageOrientation.Landscape : PageOrientation.Portrait;
			}
		}
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadPageBorders(XmlReader reader, Section section) {
			string offsetFrom = reader.GetAttribute("offsetFrom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (offsetFrom != null) {
				section.PageSetup.PageBorderDistanceFrom = (offsetFrom == "page") ? PageBorderDistanceFrom.Page : PageBorderDistanceFrom.Text;
			}
			string display = reader.GetAttribute("display", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (display != null) {
				if(display == "firstPage") {
					section.PageSetup.PageBordersApplyType = PageBorderAppliesTo.FirstPage;
				}
			}
			c_J0Z(reader, new c_VXA(c_WVX), section);
		}
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadPageMargins(XmlReader reader, Section section) {
			float top = ReadMargin(reader, "top"), right = ReadMargin(reader, "right"), bottom = ReadMargin(reader, "bottom"), left = ReadMargin(reader, "left");
			float footer = ReadMargin(reader, "footer"), header = ReadMargin(reader, "header"), gutter = ReadMargin(reader, "gutter");
			section.PageSetup.Margins = new MarginsF(left, top, right, bottom);
			section.PageSetup.Margins.c_RJY = gutter;
			
			if(footer != -1f) {
				section.PageSetup.FooterDistance = footer;
			}
			if(header != -1f) {
				section.PageSetup.HeaderDistance = header;
			}
			c_HRX = gutter;
		}
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private float ReadMargin(XmlReader reader, string name) {
			float value = (name == "footer" || name == "header") ? (-1) : 0;
			string attribute = reader.GetAttribute(name, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (attribute != null) {
				value = float.Parse(attribute) / 20f;
			}
			return value;
		}
#endif

		private void ReadDocGrid(XmlReader reader, Section section) {
			float linePitch = ReadTwipsAttribute(reader, "linePitch", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (linePitch == float.MaxValue) return;
			section.PageSetup.c_CJY = linePitch;
			string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (type != null) {
				switch (type) {
					case "lines":
						section.PageSetup.c_DJY = GridPitchType.LinesOnly;
						break;
					case "linesAndChars":
						section.PageSetup.c_DJY = GridPitchType.CharsAndLine;
						break;
					case "snapToChars":
						section.PageSetup.c_DJY = GridPitchType.SnapToChars;
						break;
				}
			}
		}

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadVerticalAlignment(XmlReader reader, Section section) {
			string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (value != null) {
				switch (value) {
					case "top":
						section.PageSetup.VerticalAlignment = PageAlignment.Top;
						break;
					case "center":
						section.PageSetup.VerticalAlignment = PageAlignment.Middle;
						break;
					case "both":
						section.PageSetup.VerticalAlignment = PageAlignment.Justified;
						break;
					case "bottom":
						section.PageSetup.VerticalAlignment = PageAlignment.Bottom;
						break;
				}
			}
		}
#endif

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadLineNumbering(XmlReader reader, Section section) {
			PageSetup pageSetup = section.PageSetup;
			pageSetup.c_ZHY = true;
			string value = reader.GetAttribute("countBy", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (value != null) {
				pageSetup.LineNumberingStep = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			value = reader.GetAttribute("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (value != null) {
				pageSetup.LineNumberingStartValue = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) + 1;
			}

			float distance = ReadTwipsAttribute(reader, "distance", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (distance != float.MaxValue) {
				pageSetup.LineNumberingDistanceFromText = distance;
			}

			value = reader.GetAttribute("restart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (value != null) {
				switch (value) {
					case "newPage":
						pageSetup.LineNumberingMode = LineNumberRestartMode.RestartPage;
						break;
					case "newSection":
						pageSetup.LineNumberingMode = LineNumberRestartMode.RestartSection;
						break;
					case "continuous":
						pageSetup.LineNumberingMode = LineNumberRestartMode.Continuous;
						break;
				}
			}
		}
#endif
		#region DocumentObject

		private void ReadRunChild(XmlReader reader, INode node) {
			Paragraph paragraph = node as Paragraph;
			ParagraphItem item = null;
			switch (reader.LocalName) {
				case "rPr":
					c_OYZ = new CharacterFormat(c_U7Q);
					if(paragraph.c_JZX != null)
						c_OYZ.c_KZX(paragraph.c_JZX.CharacterFormat);
					XmlNode propertiesNode = null;
					propertiesNode = c_P2Z(reader);
					if(propertiesNode != null) {
						XmlTextReader propertiesReader = new XmlTextReader(propertiesNode.OuterXml, XmlNodeType.Element, null);
						c_J0Z(propertiesReader, new c_WXA(ReadCharacterProperty), c_OYZ);
						RegisterUsedFont(c_OYZ);
						c_VYZ = true;
					}
					break;
				case "delText": //Deleted text
				case "t":
					item = ReadText(reader, paragraph);
					c_VYZ = true;
					break;
				case c_KZZ:
					item = ReadDrawing(reader);
					break;
				case "object":
					item = ReadObjectOrControl(reader);
					break;
				case "pict":
					item = c_OZX(reader, paragraph);
					if(item != null && c_OYZ != null && item is KeptXmlItem) {
						(item as KeptXmlItem).c_S7X(c_OYZ);
					}
					break;
				case "br":
				case "cr":
					ReadBreak(reader, node);
					break;
				case "fldChar":
					ReadFieldChar(reader, node);
					break;
				case "delInstrText": //Deleted field code
				case "instrText":
					ReadInstructionText(reader, node);
					c_YRX = false;
					break;
				case "footnoteReference":
				case "endnoteReference":
					CharacterFormat markerFormat = null;
					if (c_OYZ != null) markerFormat = c_OYZ;
					item = c_SZX(reader);
					(item as Footnote).MarkerCharacterFormat.c_MMW(markerFormat);
					break;
				case "footnoteRef":
				case "endnoteRef":
					item = c_TZX();
					break;
				case "tab":
					item = new TextRange(c_U7Q);
					(item as TextRange).ApplyCharacterFormat(c_OYZ);
					(item as TextRange).Text = "\t";
					break;
				case "sym":
					ReadSymbol(reader, node);
					break;
				case c_RZZ:
					#region feature comment
					string commentId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					if(c_B6G.ContainsKey(commentId)) {
						item = c_B6G[commentId];
					}
					#endregion
					break;
				case "noBreakHyphen":
					item = new TextRange(c_U7Q);
					(item as TextRange).ApplyCharacterFormat(c_OYZ);
					(item as TextRange).Text = Convert.ToChar(30).ToString();
					break;
				case "softHyphen":
					item = new TextRange(c_U7Q);
					(item as TextRange).ApplyCharacterFormat(c_OYZ);
					(item as TextRange).Text = Convert.ToChar(31).ToString();
					break;
				default:
					break;
			}
			
			if(paragraph != null && item != null) {
				c_RYX(item, paragraph);
				c_XZX(item);
			}
		}
		
		private TextRange ReadText(XmlReader reader, INode node) {
			if(c_XSW is MergeField || c_XSW is TextFormField) {
				TextRange target;
				if (c_XSW is TextFormField)
					target = (c_XSW as TextFormField).TextRange;
				else
					target = c_XSW as TextRange;

				string text = UnescapeXml(reader.ReadInnerXml());
				if(c_OYZ != null && c_OYZ.Bidi && text != null) {
					text = ReverseString(text);
					c_OYZ.Bidi = false;
				}

				if (target.Text == string.Empty) {
					target.Text = text; 
					target.ApplyCharacterFormat(c_OYZ);
				}
				else if (target.Text == "\xFFFD") {
					target.ApplyCharacterFormat(c_OYZ);
					target.Text += text;
				} 
				else {
					target.Text += text;
				}

				return null;
			}

			if(c_YRX) {				
				ReadSimpleField(reader, node);
				c_YRX = false;
				return null;
			}

			TextRange textRange = new TextRange(c_U7Q);
			if (c_OYZ != null) {
				textRange.ApplyCharacterFormat(c_OYZ);
			}
			textRange.Text = UnescapeXml(reader.ReadInnerXml());
			return textRange;
		}

		private void ReadSymbol(XmlReader reader, INode node) {
			string fontName = reader.GetAttribute("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			string charCode = reader.GetAttribute("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (fontName == null || charCode == null) { return; }
			if (charCode.Length > 2 && charCode.StartsWith("F0", StringComparison.OrdinalIgnoreCase))
				charCode = charCode.Substring(2);
			byte code = byte.Parse(charCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			Paragraph paragraph = node as Paragraph;
			Symbol symbol = paragraph.AppendSymbol(code);
			symbol.FontName = fontName;
			if (c_OYZ != null) {
				symbol.CharacterFormat.c_MMW(c_OYZ);
			}
			c_N3Z(symbol);
		}

		private ParagraphItem ReadDrawing(XmlReader reader) {
			// Its callers (DocxDocumentReader's paragraph and run readers) keep their place themselves: ReadElementNode's flag would skip a Read
			// of the next Advance loop, e.g. the sectPr's, which then read its headerReference again.
			var drawingNode = c_XWT.ReadNode(reader);
			var isPicture = IsPictureGraphic(drawingNode);
			if(isPicture == true) {
				return ReadDrawingPicture(drawingNode);
			}else {
				return CreateShape(drawingNode);
			}
		}
		private void ReadBreak(XmlReader reader, INode node) {
			Paragraph paragraph = node as Paragraph;
			Break breakItem = null;
			//<w:br w:type="line"/> or <w:cr/>
			if (reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") == "column") {
				breakItem = new Break(c_U7Q, BreakType.ColumnBreak);
			}
			else if (reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") == "page") {
				breakItem = new Break(c_U7Q, BreakType.PageBreak);
			}
			else {
				breakItem = new Break(c_U7Q, BreakType.LineBreak);
				breakItem.c_C1W.Text = "\v";
				if (c_OYZ != null) { breakItem.c_C1W.ApplyCharacterFormat(c_OYZ); }
			}
			paragraph.Items.Add(breakItem);
		}
		#endregion
		
		#region Header/Footer

		/// <param name="isHeader">If true, the part is read into a header; otherwise into a footer.</param>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
		private void ReadHeaderFooter(HeaderFooterManager headersFooters, PackageFile part, string type, bool isHeader) {
			HeaderFooter headerFooter = null;
			XmlTextReader reader = new XmlTextReader(part.c_ZCG);
			reader.XmlResolver = null;
			switch (type) {
				case "default":
					if (isHeader)
						headerFooter = headersFooters.OddHeader;
					else
						headerFooter = headersFooters.OddFooter;
					break;
				case "first":
					if (isHeader)
						headerFooter = headersFooters.FirstPageHeader;
					else
						headerFooter = headersFooters.FirstPageFooter;
					break;
				case "even":
					if (isHeader)
						headerFooter = headersFooters.EvenHeader;
					else
						headerFooter = headersFooters.EvenFooter;
					break;
			}

			if (headerFooter != null) {
				reader.MoveToContent();
				c_J0Z(reader, new c_VXA(ReadBody), headerFooter);
			}
		}
#endif
		
		#endregion

		private void ReadHyperlink(XmlReader reader, INode node) {
			string relationId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			string anchor = reader.GetAttribute("anchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (relationId == null && anchor == null) return;

			WordField field = new WordField(c_U7Q);
			field.FieldType = FieldType.FieldHyperlink;
			
			Hyperlink hyperlink = new Hyperlink(field);
			Paragraph paragraph = node as Paragraph;

			System.Collections.DictionaryEntry relation = new System.Collections.DictionaryEntry();
			if (relationId == null) {
				hyperlink.Type = HyperlinkType.Bookmark;
				hyperlink.BookmarkName = anchor;
				
				c_RYX(field, paragraph);
			} else {
				if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer") || c_VRX) {
					string relsName = string.Empty;
					if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer")) {
						relsName = c_JRX;
					} else {
						relsName = (c_VRX) ? "footnotes.xml.rels" : "endnotes.xml.rels";
					}

					Dictionary<string, System.Collections.DictionaryEntry> relations = c_ZYX(relsName);
					if (relations == null || relations.ContainsKey(relationId) == false) return;
					relation = relations[relationId];
				} else {
					if (c_LRX.ContainsKey(relationId))
						relation = c_LRX[relationId];
				}

				if (relation.Key == null || relation.Key.ToString() != "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink") {
					return;
				}

				c_RYX(field, paragraph);
				string target = (string)relation.Value;
				if (target.StartsWith("#")) {
					hyperlink.Type = HyperlinkType.Bookmark;
					hyperlink.BookmarkName = target.Replace("#", string.Empty);
				} else {
					field.c_P2W = "\"" + target.Replace("\\", "\\\\") + "\"";

					if (c_NRX != null && c_LRX.ContainsKey(relationId)) {
						bool isExternal = c_USX[relationId];
						if (isExternal == false)
							field.c_CMV = true;
					}
				}
			}
			
			FieldMark separator = new FieldMark(c_U7Q, FieldMarkType.FieldSeparator);
			c_RYX(separator, paragraph);
			ReadHyperlinkContent(reader, paragraph);
			FieldMark fieldEnd = new FieldMark(c_U7Q, FieldMarkType.FieldEnd);
			c_RYX(fieldEnd, paragraph);
		}
		
		private void ReadHyperlinkContent(XmlReader reader, Paragraph paragraph) {
			XmlNode hyperlinkNode = ReadElementNode(reader);
			if (hyperlinkNode.ChildNodes.Count != 0) {
				XmlTextReader contentReader = new XmlTextReader(hyperlinkNode.OuterXml, XmlNodeType.Element, null);
				c_V0Z(contentReader, c_MZZ);
				while (contentReader.LocalName != c_MZZ) {
					ReadRunChild(contentReader, paragraph);
					Advance(contentReader);
				}
			}
			c_VYZ = true;
			c_OYZ = null;
		}
		
		private KeptXmlItem CreateShape(XmlNode xmlNode) {
			KeptXmlItem shape = new KeptXmlItem(xmlNode, c_U7Q);
			shape.c_S7X(c_OYZ);

			var relationIds = DocxXmlHelper.GetRelationshipIds(xmlNode);
			if(relationIds.Count != 0 && c_LRX != null) {
				SetHyperlinkRelation(shape, relationIds);

				for(int i = 0, count = relationIds.Count; i < count; i++) {
					string relationId = relationIds[i];
					System.Collections.DictionaryEntry relation = new System.Collections.DictionaryEntry(); //ID, Path

					#region FeatureVML
					if (c_JRX != null && c_JRX != string.Empty) {
						Dictionary<string, System.Collections.DictionaryEntry> relations = c_ZYX(c_JRX);
						if (relations != null)
							relation = relations[relationId];
					}else if (c_LRX.ContainsKey(relationId)) {
						relation = c_LRX[relationId];
					}
					#endregion
					if (!shape.c_WYA.ContainsKey(relationId))
						shape.c_WYA.Add(relationId, relation);
				}
			}

			return shape;
		}
		private void SetHyperlinkRelation(KeptXmlItem shape, List<string> relationIds) {
			for (int i = 0, count = relationIds.Count; i < count; i++) {
				string relationId = relationIds[i];
				bool isHyperlink = c_USX.ContainsKey(relationId);
				if (isHyperlink == true)
					shape.c_Y7X = relationId;
			}
		}
	}
}
