/*
 * Turns WordprocessingML and VML markup into document-model objects: text-box bodies and their
 * shape styles, DrawingML drawings (sorted into pictures or drawing shapes), picture placement,
 * and inline breaks and symbols. Most readers walk a forward-only XmlReader, handle the element
 * under the cursor, then advance and call SkipUnkown before testing the loop's stop condition
 * again. Drawings are first copied whole into a MemoryStream and then re-read, sometimes twice, by
 * opening a new reader on the rewound stream. Several methods share the fields c_URX (a pending
 * character format applied to new items), c_LRX (a dictionary keyed by relationship id) and c_JRX
 * (a string tested for a "header"/"footer" prefix and used to choose a relationship container).
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using System.Globalization;

namespace ComponentPro.Word
{
	/// <summary>
	/// partial class DocumentReader.　The part is used to Microsoft Word document (DOCX).
	/// </summary>
	internal partial class DocumentReader
	{
		/// <summary>
		/// Read content from text box.
		/// </summary>
		/// <param name="reader">The XmlReader stream.</param>
		/// <param name="node">The text box.</param>
		private void ReadTextBoxContent(XmlReader reader, INode node)
		{
			// Child paragraphs and tables are appended to this box's Body in the order they appear
			// in the XML.
			TextBox textBox = node as TextBox;

			// A self-closing element has no children, and reading past it would consume the next
			// sibling.
			if (reader.IsEmptyElement)
			{
				return;
			}

			string elName = reader.LocalName;
			reader.Read();
			// The loop ends when the reader reaches any end element, or any node whose local name
			// equals the starting element's name.
			while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != elName)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "p":
							Paragraph para = textBox.Body.AddParagraph();
							{
								ReadParagraphContent(reader, para);
							}
							break;
						case "table":
							Table table = textBox.Body.AddTable();
							ReadTableContent(reader, table);
							break;
						default:
							break;
					}
					// After the child reader returns, one Read moves off the node it left the
					// cursor on before the next element is examined.
					reader.Read();
				}
				else
				{
					reader.Read();
				}
				SkipUnkown(reader);
			}
		}
		/// <summary>
		/// Read textbox's content style.
		/// </summary>
		/// <param name="reader">The xml reader stream.</param>
		/// <param name="box">The text box to read.</param>
		private void ReadMarginStyle(XmlReader reader, TextBox box)
		{
			string attribute = reader.GetAttribute("style");

			if (attribute == null)
				return;

			// Only an exact match on the whole attribute sets the flag; a style holding this entry
			// beside others, or with spacing, leaves FitShapeToText unchanged.
			if (attribute == "mso-fit-shape-to-text:t")
			{
				box.TextBoxFormat.FitShapeToText = true;
			}
		}

		/// <summary>
		/// Read shape text internal margin.
		/// </summary>
		/// <param name="reader">The xml reader stream.</param>
		/// <param name="box">The text box to read.</param>
		private void ReadShapeInternalMargin(XmlReader reader, TextBox box)
		{
			string value = reader.GetAttribute("inset");
			if (value == null)
				return;
			// Every "mm" is removed, so each comma-separated entry is either a bare number taken
			// as millimetres or a number ending in "pt".
			value = value.Replace("mm", string.Empty);

			string[] insets = value.Split(',');
			// Entries map by position to left, top, right, bottom; entries past the fourth are
			// ignored. For "2.54mm,,2.54mm" the entries are "2.54", "" and "2.54": left and right
			// are set and top keeps its previous value.
			for (int i = 0, n = insets.Length; i < n; ++i)
			{
				if (insets[i] == string.Empty)
					continue;
				float inset = ConvertInchToPoint(insets[i]);
				if (i == 0)
					box.TextBoxFormat.InternalMargin.Left = inset;
				else if (i == 1)
					box.TextBoxFormat.InternalMargin.Top = inset;
				else if (i == 2)
					box.TextBoxFormat.InternalMargin.Right = inset;
				else if (i == 3)
					box.TextBoxFormat.InternalMargin.Bottom = inset;
			}
		}

		/// <summary>
		/// Returns a point value: "12pt" is parsed as 12 points directly, while a bare number goes
		/// through UnitsConvertor from millimetres to points. Any other suffix makes float.Parse
		/// throw FormatException; the invariant culture means the decimal separator must be a dot.
		/// </summary>
		private float ConvertInchToPoint(string value)
		{
			if (value == string.Empty)
				return 0.0f;

			float result = float.MaxValue;
			if (value.EndsWith("pt"))
			{
				value = value.Replace("pt", string.Empty);
				result = float.Parse(value, NumberStyles.Float,
					CultureInfo.InvariantCulture);
			}
			else
			{
				float view = float.Parse(value, NumberStyles.Float,
					CultureInfo.InvariantCulture);
				result = (float)UnitsConvertor.Instance.ConvertUnits(view, PrintUnits.Millimeter, PrintUnits.Point);
			}

			return result;
		}
		/// <summary>
		/// Read shape line style.
		/// </summary>
		/// <param name="reader">The xml reader stream.</param>
		/// <param name="box">The text box.</param>
		private void ReadShapeDash(XmlReader reader, TextBox box)
		{
			// Each attribute is optional and is applied only when present, so an absent one leaves
			// the box's current value.
			string attribute = reader.GetAttribute("dashstyle");
			if (attribute != null)
				box.TextBoxFormat.LineDashing = ParseDashStyle(attribute);
			attribute = reader.GetAttribute("linestyle");
			if (attribute != null)
				box.TextBoxFormat.LineStyle = ParseLineStyle9(attribute);
		}

		private DashStyle ParseDashStyle(string value)
		{
			switch (value)
			{
				// "dot" and "1 1" are both read as a dotted line; any value not listed, such as
				// "solid", falls through to Solid.
				case "dot":
				case "1 1":
					return DashStyle.Dot;
				case "dash":
					return DashStyle.DashGEL;
				case "dashDot":
					return DashStyle.DashDot;
				case "longDash":
					return DashStyle.LongDashGEL;
				case "longDashDot":
					return DashStyle.LongDashDotGEL;
				case "longDashDotDot":
					return DashStyle.LongDashDotDotGEL;
				default:
					return DashStyle.Solid;
			}
		}

		private TextBoxLineStyle ParseLineStyle9(string value)
		{
			switch (value)
			{
				// Values not listed here, including a missing match, give Simple.
				case "thinThin":
					return TextBoxLineStyle.Double;
				case "thinThick":
					return TextBoxLineStyle.ThinThick;
				case "thickThin":
					return TextBoxLineStyle.ThickThin;
				case "thickBetweenThin":
					return TextBoxLineStyle.Triple;
				default:
					return TextBoxLineStyle.Simple;
			}
		}
		/// <summary>
		/// Read text box content and style.
		/// </summary>
		/// <param name="reader">The xmlreader stream.</param>
		/// <param name="node">The box to read.</param>
		private void ReadShapeContentAndStyle(XmlReader reader, INode node)
		{
			TextBox box = node as TextBox;
			string style = reader.GetAttribute("style");
			// With no style attribute the method returns before ReadBoxStyle, so stroke, fill and
			// allowincell attributes on this element are not read either.
			if (style == null)
				return;
			style = style.Trim();

			char[] spiltChars = new char[1] { ';' };

			// For "margin-left:10pt;width:100pt;" the split gives three pieces; the empty last
			// piece yields no key/value pair and is skipped.
			string[] container = style.Split(spiltChars);
			string[] keyvalue = new string[2];
			for (int i = 0, n = container.Length; i < n; ++i)
			{
				keyvalue = GetKeyValue(container[i]);
				if (keyvalue == null)
					continue;
				ReadShapeStyle(box, keyvalue[0], keyvalue[1]);
			}
			ReadBoxStyle(reader, box);
		}
		/// <summary>
		/// Read shape format.
		/// </summary>
		/// <param name="reader">The xml reader stream.</param>
		/// <param name="box">The BOX to read.</param>
		private void ReadBoxStyle(XmlReader reader, TextBox box)
		{
			// Every attribute below is optional; a missing one leaves the matching TextBoxFormat
			// property untouched.
			string color = reader.GetAttribute("strokecolor");
			if (color != null)
			{
				box.TextBoxFormat.LineColor = ParseColor(color);
			}
			string width = reader.GetAttribute("strokeweight");
			if (width != null)
			{
				// "0.75pt" becomes 0.75; a weight in another unit leaves a suffix and float.Parse
				// throws FormatException.
				width = width.Replace("pt", string.Empty);
				box.TextBoxFormat.LineWidth = float.Parse(width, NumberStyles.Float,
						CultureInfo.InvariantCulture);
			}

			string filled = reader.GetAttribute("filled");
			// When filled is "f" the fillcolor attribute is not read at all, even if present.
			if (filled != null && filled == "f")
			{
				box.TextBoxFormat.FillColor = Color.Empty;
			}
			else
			{
				string fillcolor = reader.GetAttribute("fillcolor");
				if (fillcolor != null)
				{
					box.TextBoxFormat.FillEfects.Color = ParseColor(fillcolor);
					box.TextBoxFormat.FillEfects.Type = BackgroundType.Color;
				}
			}
			string stroked = reader.GetAttribute("stroked");
			if (stroked != null)
			{
				// Only "f" turns the outline off; any other value, such as "t", sets NoLine to
				// false.
				box.TextBoxFormat.NoLine = stroked == "f" ? true : false;
			}

			string allowincell = reader.GetAttribute("allowincell", "urn:schemas-microsoft-com:office:office");
			if (allowincell != null)
			{
				// The attribute is read from the office namespace; every value other than "f"
				// allows the box in a table.
				box.TextBoxFormat.AllowInTable = allowincell == "f" ? false : true;
			}
		}
		/// <summary>
		/// Read shape style.
		/// </summary>
		/// <param name="box">The BOX to read.</param>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		/// <remarks>
		/// Shape type for txbxContent.
		/// mso-wrap-distance-left is text left wrap distance between the str and shape.
		/// mso-wrap-distance-right is text right wrap distance between the str and shape.
		/// mso-wrap-style is the wrap style.
		/// mso-next-textbox#_x0000_v-texttospeech is link text box identify.
		/// </remarks>
		private void ReadShapeStyle(TextBox box, string key, string value)
		{
			// Values arrive with every "pt" already removed by GetKeyValue, so lengths reach
			// ParseShapeLength as bare numbers such as "26.1".
			switch (key)
			{
				case "margin-left":
					box.TextBoxFormat.HorizontalPosition = ParseShapeLength(value);
					break;
				case "margin-top":
					box.TextBoxFormat.VerticalPosition = ParseShapeLength(value);
					break;
				case "width":
					box.TextBoxFormat.Width = ParseShapeLength(value);
					break;
				case "height":
					box.TextBoxFormat.Height = ParseShapeLength(value);
					break;
				case "z-index":
					// int.Parse throws on a non-integer z-index. A value of -251658240 or 0 puts
					// the box behind text; 3 puts it in front of text.
					int index = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
					box.TextBoxFormat.ZIndexInternal = index;
					box.TextBoxFormat.IsBehindText = index <= 0 ? true : false;
					if (box.TextBoxFormat.IsBehindText)
						box.TextBoxFormat.TextWrappingStyle = TextWrappingStyle.Behind;
					else
						box.TextBoxFormat.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
					break;
				case "mso-position-horizontal":
					box.TextBoxFormat.HorizontalAlignment = ParseHorizontalAlignment(value);
					break;
				case "mso-position-vertical":
					box.TextBoxFormat.VerticalAlignment = ParseVerticalAlignment(value);
					break;
				case "mso-position-vertical-relative":
					box.TextBoxFormat.VerticalOrigin = ParseVerticalOrigin(value);
					break;
				case "mso-position-horizontal-relative":
					box.TextBoxFormat.HorizontalOrigin = ParseHorizontalOrigin(value);
					break;
				default:
					// Unhandled keys are kept as "key:value" strings in everyItemStyles, in the
					// order they appeared in the style attribute.
					box.TextBoxFormat.everyItemStyles.Add(key + ":" + value);
					break;
			}
		}
		/// <summary>
		/// Get shape key and value.
		/// </summary>
		/// <param name="container">Container to read.</param>
		/// <returns>The key value in the container.</returns>
		/// <remarks><para>The container is e.g:
		/// width:26.1pt;height:33.95pt.
		/// The container can be get by Split action with ';'.
		/// The return value is { width, 26.1 } or { height, 33.95 }. </para></remarks>
		private string[] GetKeyValue(string container)
		{
			// Replace removes every occurrence of "pt" in the piece, not only a trailing unit.
			container = container.Replace("pt", string.Empty);

			char[] spiltChars = new char[1] { ':' };

			string[] keyvalue = container.Split(spiltChars);
			// A piece with no colon, or with more than one (for example a value holding a URL),
			// does not give exactly two parts and yields null.
			if (keyvalue.Length == 2)
			{
				return keyvalue;
			}

			return null;
		}
		/// <summary>
		/// Read textbox or text drawing.
		/// </summary>
		/// <param name="stream">The xml stream.</param>
		/// <returns>Returns if the stream is textbox or text drawing.</returns>
		private DrawingType CheckShapeWithText(MemoryStream stream)
		{
			// The reader must already be positioned on the pict element; otherwise an XmlException
			// is thrown.
			XmlReader reader = Utility.OpenXmlReader(stream);
			if (reader.LocalName != "pict")
				throw new XmlException("picture shape element");

			string id = null;
			string type = null;
			string typeId = null;
			string imageId = null;
			string imageRefId = null;
			bool isImage = false;
			bool isTextBox = false;

			// The whole stream is scanned; if several shape elements occur, the last one's type
			// and id are used.
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
					continue;

				switch (reader.LocalName)
				{
					// A group or OLE object anywhere in the pict wins at once, before any of the
					// later checks.
					case "group":
						return DrawingType.Group;
					case "OLEObject":
						return DrawingType.OLE;
					case "shape":
						type = reader.GetAttribute("type");
						id = reader.GetAttribute("id");
						break;
					case "textbox":
						isTextBox = true;
						break;
					case "shapetype":
						typeId = reader.GetAttribute("id");
						break;
					case "imagedata":
						isImage = true;
						imageRefId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						imageId = reader.GetAttribute("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						break;
				}
			}

			// The checks below run in a fixed order, so a watermark id takes precedence over the
			// text-box and picture tests.
			if (id != null)
			{
				// Check if watermark.
				if (id.StartsWith("PowerPlusWaterMarkObject") || id.StartsWith("WordPictureWatermark"))
				{
					return DrawingType.WaterMark;
				}
			}

			if (isTextBox && type == "#_x0000_t202")
			{
				return DrawingType.Text;
			}

			if (typeId != null && type != null)
			{
				if (typeId == "_x0000_t75" && type == "#_x0000_t75")
				{
					if (isImage && !isTextBox)
					{
						return DrawingType.Picture;
					}
				}
			}

			if (typeId == null && type == "#_x0000_t75" && !isTextBox)
			{
				return DrawingType.Picture;
			}

			// && binds tighter than ||: this is true when imageId is non-empty, or when imageRefId
			// is present and is a key of c_LRX.
			if (imageId != null && imageId != string.Empty || imageRefId != null && c_LRX.ContainsKey(imageRefId))
			{
				return DrawingType.Picture;
			}

			return DrawingType.Unknown;
		}

		/// <summary>
		/// Read shape, textbox, group shape.
		/// </summary>
		/// <param name="reader">The xml stream.</param>
		/// <param name="node">The drawing node.</param>
		/// <returns>Return the drawing: shape, textbox, or group shape.</returns>
		ParagraphItem ReadDrawingContent(XmlReader reader, INode node)
		{
			// Requires the caller's reader to sit on the drawing element; the whole element is
			// copied into memory so it can be read more than once.
			if (reader.LocalName != "drawing")
				throw new XmlException("Drawing element");

			//to read the extent and posH and posV
			MemoryStream dest = ReadElementsToMemory(reader);

			//to read the Wdp:extend element to decide the image is whether a image or textbox
			XmlReader readElement = Utility.OpenXmlReader(dest);
			// Skips the declaration and whitespace so ReadExtend starts from the first element.
			while (readElement.NodeType != XmlNodeType.Element)
			{
				readElement.Read();
			}
			// ReadExtend moves this reader forward to graphicData, past the anchor's extent,
			// position and docPr children.
			bool isPict = ReadExtend(readElement);

			if (isPict)
			{
				Picture pic = new Picture(c_U7Q);
				readElement.ReadToFollowing("blip", "http://schemas.openxmlformats.org/drawingml/2006/main");
				string id = readElement.GetAttribute("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
				// Images for header and footer parts are looked up with the header flag set,
				// decided from the prefix of c_JRX.
				bool headerReading = (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer"))
					? true : false;
				// A picture drawing without a blip embed id produces no item: the method returns
				// null.
				if (id != null)
				{
					pic.LoadImage(GetStreamFromRelationShip(id, headerReading, false));
				}
				else
					return null;
				//to read the other elements in the memory.
				readElement.Close();
				// The stream is rewound and reopened because the first reader has already passed
				// the elements ReadDrawingPicture needs.
				dest.Position = 0;
				readElement = Utility.OpenXmlReader(dest);
				return ReadDrawingPicture(readElement, pic);
			}

			// Anything whose graphicData uri is not the picture uri, or which has no graphicData,
			// is built as a DrawingShape from the full copied element.
			dest.Position = 0;
			return ReadShapeTextBox(dest);
		}

		private DrawingShape ReadShapeTextBox(Stream stream)
		{
			// The pending character format c_URX is applied here but, unlike in
			// ReadDrawingPicture, not cleared.
			DrawingShape box = new DrawingShape(stream, c_U7Q);
			box.ApplyCharacterFormat(c_URX);
			List<string> ids = GetRelationshipsIDs(stream);
			// Relationship entries are copied onto the shape only when the drawing references at
			// least one id and c_LRX exists.
			if (ids.Count > 0 && c_LRX != null)
			{
				this.DrawingDictionaryRelationships(box, ids);
				for (int i = 0, n = ids.Count; i < n; i++)
				{
					string key = ids[i];
					DictionaryEntry entry = new DictionaryEntry();
					// When c_JRX is set, the entry comes from that part's container; the
					// Dictionary indexer throws KeyNotFoundException if the id is absent there.
					if (c_JRX != null && c_JRX != string.Empty)
					{
						Dictionary<string, DictionaryEntry> container = GetRelationshipContainer(c_JRX);
						if (container != null)
							entry = container[key];
					}
					else if (c_LRX.ContainsKey(key))
					{
						entry = c_LRX[key];
					}
					// An id listed twice is stored once; ids found in neither source are stored
					// with an empty DictionaryEntry.
					if (!box.shapeRelations.ContainsKey(key))
						box.shapeRelations.Add(key, entry);
				}
			}
			return box;
		}

		/// <summary>
		/// Get the drawing's all relationship ids.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		/// <remarks>
		/// The method is designed to pass the drawing's all relationships to the shape's container,
		/// Then the child shape can be read the parent shape's relationships.
		/// </remarks>
		private List<string> GetRelationshipsIDs(Stream stream)
		{
			// The stream is rewound here, so the caller's earlier reads of it do not matter.
			stream.Position = 0;
			XmlReader reader = Utility.OpenXmlReader(stream);
			List<string> ids = new List<string>();
			bool isRelIds = false;
			do
			{
				isRelIds = false;
				reader.Read();
				string id = string.Empty;
				string url = string.Empty;
				// Both start and end nodes are examined; end nodes carry no attributes, so
				// GetAttribute returns null and nothing is added for them.
				switch (reader.LocalName)
				{
					case "fill":
					case "chart":
					case "imagedata":
					case "stroke":
					case "control":
					case "OLEObject":
					case "hyperlink":
						id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						url = reader.GetAttribute("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						break;
					case "blip":
						// For an element like <a:blip r:embed="rId5"/> the list gains "rId5".
						id = reader.GetAttribute("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						break;
					case "relIds":
						id = reader.GetAttribute("dm", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						if (!string.IsNullOrEmpty(id))
							ids.Add(id);
						id = reader.GetAttribute("lo", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						if (!string.IsNullOrEmpty(id))
							ids.Add(id);
						id = reader.GetAttribute("qs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						if (!string.IsNullOrEmpty(id))
							ids.Add(id);
						id = reader.GetAttribute("cs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						if (!string.IsNullOrEmpty(id))
							ids.Add(id);
						// Marking relIds stops the shared check below from adding the last "cs" id
						// a second time.
						isRelIds = true;
						break;
				}
				// Ids are collected in document order and duplicates are kept; ReadShapeTextBox
				// skips repeats when storing.
				if (id != null && id != string.Empty && !isRelIds)
					ids.Add(id);
				if (url != null && url != string.Empty)
					ids.Add(url);
			} while (!reader.EOF);
			return ids;

		}

		/// <summary>
		/// Mark the shape's own relationship among the given ids.
		/// </summary>
		/// <param name="picture">The shape to operate.</param>
		/// <param name="ids">The all ids ought to be checked.</param>
		/// <remarks>The <c>id</c> in shape's stream is as like r:id.
		/// And the container key is a string as: rId1.
		/// </remarks>
		void DrawingDictionaryRelationships(DrawingShape picture, List<string> ids)
		{
			// Every id present in c_USX is tested, so the last matching id in the list becomes
			// thisRelationship; with no match the property is left unchanged.
			for (int i = 0, n = ids.Count; i < n; i++)
			{
				string key = ids[i];
				if (c_USX.ContainsKey(key))
					picture.thisRelationship = key;
			}
		}

		/// <summary>
		/// Read picture in drawing.
		/// </summary>
		/// <param name="reader">xml stream.</param>
		/// <param name="picture">The picture shape.</param>
		/// <returns>The picture.</returns>
		private ParagraphItem ReadDrawingPicture(XmlReader reader, Picture picture)
		{
			// The pending format is copied to the picture and then cleared, so the next item read
			// sees no pending format from this drawing.
			if (this.c_URX != null)
				picture.CharacterFormat.CloneFrom(this.c_URX);

			this.c_URX = null;
			ReadPictureElement(reader, picture);

			return picture;
		}

		private void ReadPictureElement(XmlReader reader, Picture pic)
		{
			// The fresh reader starts on the declaration; non-element nodes are skipped to reach
			// drawing.
			while (reader.NodeType != XmlNodeType.Element)
				reader.Read();
			if (reader.LocalName != "drawing")
				throw new XmlException("Unexpected xml tag " + reader.LocalName);

			if (reader.IsEmptyElement)
				return;

			bool skip = false;

			// The divisor depends on whether the picture's ShapeContainer is a ShapeContainer and
			// turns extent values into the units compared with Width and Height below.
			int conver = pic.ShapeContainer is ShapeContainer ? 16910 : 12689;

			reader.Read();
			SkipUnkown(reader);

			while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != "drawing")
			{
				skip = false;
				if (reader.NodeType == XmlNodeType.Element)
				{
					string attribute;
					switch (reader.LocalName)
					{
						// ReadElementsToMemory consumes the whole element, so skip stops the loop
						// from reading one node too far.
						case "effectExtent":
							pic.EffectExtent.Add(ReadElementsToMemory(reader));
							skip = true;
							break;
						case "extent":
							attribute = reader.GetAttribute("cx");
							if (attribute != null)
							{
								// The scale is a percentage of the picture's size: with cx 1268900
								// and divisor 12689 the extent is 100, and with Width 50
								// WidthScale becomes 200.
								pic.WidthScale = ((float.Parse(attribute) / conver) * 100) / pic.Width;
							}
							attribute = reader.GetAttribute("cy");
							if (attribute != null)
							{
								pic.HeightScale = ((float.Parse(attribute) / conver) * 100) / pic.Height;
							}
							break;
						case "positionH":
							ReadHorizontalPosition(reader, pic);
							break;
						case "positionV":
							ReadVerticalPosition(reader, pic);
							break;
						case "docPr":
							pic.Title = reader.GetAttribute("title");
							pic.AlternativeText = reader.GetAttribute("descr");
							break;
						case "wrapSquare":
							pic.TextWrappingStyle = TextWrappingStyle.Square;
							ReadTextWrappingStyle(reader, pic);
							break;
						case "wrapTight":
							pic.TextWrappingStyle = TextWrappingStyle.Tight;
							ReadTextWrappingStyle(reader, pic);
							break;
						case "wrapThrough":
							pic.TextWrappingStyle = TextWrappingStyle.Through;
							ReadTextWrappingStyle(reader, pic);
							break;
						case "wrapTopAndBottom":
							pic.TextWrappingStyle = TextWrappingStyle.TopAndBottom;
							break;
						case "wrapNone":
							// IsBelowText was already set from the enclosing anchor's behindDoc
							// attribute, because anchor is visited before its wrap children.
							if (pic.IsBelowText)
								pic.TextWrappingStyle = TextWrappingStyle.Behind;
							else
								pic.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
							break;
						case "anchor":
							if (reader.AttributeCount != 0)
							{
								attribute = reader.GetAttribute("behindDoc");
								// Only "1" or "true" count as set; a missing attribute or "0"
								// gives false.
								pic.IsBelowText = (attribute == "1" || attribute == "true") ? true : false;
								attribute = reader.GetAttribute("layoutInCell");
								pic.AllowInTable = (attribute == "1" || attribute == "true") ? true : false;
							}
							break;
						default:
							break;
					}
				}
				if (!skip)
					reader.Read();
				SkipUnkown(reader);
			}
		}

		private void ReadTextWrappingStyle(XmlReader reader, Picture pic)
		{
			// A missing or unlisted wrapText value leaves TextWrappingType unchanged.
			string style = reader.GetAttribute("wrapText");
			if (style == null)
				return;
			switch (style)
			{
				case "bothSides":
					pic.TextWrappingType = TextWrappingType.Both;
					break;
				case "left":
					pic.TextWrappingType = TextWrappingType.Left;
					break;
				case "right":
					pic.TextWrappingType = TextWrappingType.Right;
					break;
				case "largest":
					pic.TextWrappingType = TextWrappingType.Largest;
					break;
			}
		}

		private void ReadHorizontalPosition(XmlReader reader, Picture pic)
		{
			if (reader.LocalName != "positionH")
				throw new XmlException("positionH");
			// An empty positionH returns before relativeFrom is read, so its origin is not
			// applied.
			if (reader.IsEmptyElement)
				return;
			bool skip = false;
			string value;
			string relation = reader.GetAttribute("relativeFrom");
			if (relation != null)
			{
				pic.HorizontalOrigin = ParseHorizontalOrigin(relation);
			}
			reader.Read();
			SkipUnkown(reader);

			while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != "positionH")
			{
				skip = false;
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "align":
							// ReadInnerXml moves the reader past align's end tag, which is why
							// skip is set.
							value = reader.ReadInnerXml();
							skip = true;
							if (value != null)
							{
								pic.HorizontalAlignment = ParseHorizontalAlignment(value);
							}
							break;
						case "posOffset":
							float horizontal = float.MaxValue;
							// A posOffset of 127000 with divisor 12700 gives a HorizontalPosition
							// of 10; the divisor is 16891 when IsEmu is set.
							horizontal = float.Parse(reader.ReadInnerXml());
							skip = true;
							int horicOver = pic.IsEmu ? 16891 : 12700;
							if (horizontal != float.MaxValue)
							{
								pic.HorizontalPosition = (int)(Math.Round(horizontal / horicOver));
							}
							break;
						default:
							break;
					}
				}
				if (!skip)
					reader.Read();
				SkipUnkown(reader);
			}
		}

		private WordHorizontalAlignment ParseHorizontalAlignment(string value)
		{
			switch (value)
			{
				case "center":
					return WordHorizontalAlignment.Center;
				case "left":
					return WordHorizontalAlignment.Left;
				case "right":
					return WordHorizontalAlignment.Right;
				case "inside":
					return WordHorizontalAlignment.Inside;
				case "outside":
					return WordHorizontalAlignment.Outside;
				default:
					return WordHorizontalAlignment.None;
			}
		}

		/// <summary>
		/// "char" and "character" both map to Character; any unlisted value gives Margin.
		/// </summary>
		private HorizontalOrigin ParseHorizontalOrigin(string value)
		{
			switch (value)
			{
				case "page":
					return HorizontalOrigin.Page;
				case "column":
					return HorizontalOrigin.Column;
				case "char":
				case "character":
					return HorizontalOrigin.Character;
				default:
					return HorizontalOrigin.Margin;
			}
		}

		private void ReadVerticalPosition(XmlReader reader, Picture pic)
		{
			if (reader.LocalName != "positionV")
				throw new XmlException("PositionV");
			if (reader.IsEmptyElement)
				return;
			bool skip = false;
			string value;
			// relativeFrom is applied even when missing: the switch on a null string takes the
			// default branch and the origin becomes Margin.
			string relative = reader.GetAttribute("relativeFrom");
			pic.VerticalOrigin = ParseVerticalOrigin(relative);
			reader.Read();
			SkipUnkown(reader);

			while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != "positionV")
			{
				skip = false;
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "align":
							value = reader.ReadInnerXml();
							skip = true;
							if (value != null)
							{
								pic.VerticalAlignment = ParseVerticalAlignment(value);
							}
							break;
						case "posOffset":
							float vertical = float.MaxValue;
							// Parsed from the element's inner text and rounded after division, as
							// with the horizontal offset.
							vertical = float.Parse(reader.ReadInnerXml());
							skip = true;
							int vertiOver = pic.IsEmu ? 16891 : 12700;
							if (vertical != float.MaxValue)
							{
								pic.VerticalPosition = (int)(Math.Round(vertical / vertiOver));
							}
							break;
						default:
							break;
					}
				}
				if (!skip)
					reader.Read();
				SkipUnkown(reader);
			}
		}

		private WordVerticalAlignment ParseVerticalAlignment(string value)
		{
			switch (value)
			{
				case "top":
					return WordVerticalAlignment.Top;
				case "bottom":
					return WordVerticalAlignment.Bottom;
				case "center":
					return WordVerticalAlignment.Center;
				case "inside":
					return WordVerticalAlignment.Inside;
				case "inline":
					return WordVerticalAlignment.Inline;
				case "outside":
					return WordVerticalAlignment.Outside;
				default:
					return WordVerticalAlignment.None;
			}
		}

		private VerticalOrigin ParseVerticalOrigin(string value)
		{
			switch (value)
			{
				case "page":
					return VerticalOrigin.Page;
				case "paragraph":
					return VerticalOrigin.Paragraph;
				// "text" and "line" both map to Line; unlisted or null values give Margin.
				case "text":
				case "line":
					return VerticalOrigin.Line;
				default:
					return VerticalOrigin.Margin;
			}
		}

		/// <summary>
		/// Read  is or can be a image.
		/// </summary>
		/// <param name="reader">xml stream.</param>
		/// <returns>Whether it is a image.</returns>
		private bool ReadExtend(XmlReader reader)
		{
			// If graphicData is not found the reader ends at EOF, LocalName is empty, and the
			// method returns false.
			reader.ReadToFollowing("graphicData", "http://schemas.openxmlformats.org/drawingml/2006/main");

			if (reader.LocalName != "graphicData")
				return false;

			string uri = reader.GetAttribute("uri");
			// Only the exact picture uri counts; charts, groups and other graphic types return
			// false.
			if (uri != null && uri == "http://schemas.openxmlformats.org/drawingml/2006/picture")
				return true;
			return false;
		}

		private void ReadParagraphBreakItem(XmlReader reader, Paragraph para)
		{
			Break breakBase = null;
			if (reader.LocalName != "br" && reader.LocalName != "cr")
				throw new XmlException("break item");

			// The type attribute is read in the wordprocessingml namespace; a cr element or a br
			// with no type becomes a line break.
			string type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (type == "column")
			{
				breakBase = new Break(c_U7Q, BreakType.ColumnBreak);
			}
			else if (type == "page")
			{
				breakBase = new Break(c_U7Q, BreakType.PageBreak);
			}
			else
			{
				breakBase = new Break(c_U7Q, BreakType.LineBreak);
				// Only line breaks receive text and the pending character format; page and column
				// breaks are added without either.
				breakBase.range.Text = "\v";
				if (c_URX != null)
				{
					breakBase.range.ApplyCharacterFormat(c_URX);
				}
			}
			para.Items.Add(breakBase);
		}

		private ParagraphItem ReadParagraphSymblol(XmlReader reader, Paragraph para)
		{
			if (reader.LocalName != "sym")
				throw new XmlException("Excepting Symbol element");

			// An element with any attribute count other than two produces no symbol, even if font
			// and char are present.
			if (reader.AttributeCount != 2)
				return null;

			string font = reader.GetAttribute("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			string value = reader.GetAttribute("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (font == null || value == null)
				return null;

			// A leading "F0" is removed before parsing, so "F0A5" becomes "A5" and "F0F0" becomes
			// "F0". The remainder must fit in a byte, or byte.Parse throws.
			if (value.Length > 2 && value.StartsWith("F0", StringComparison.OrdinalIgnoreCase))
				value = value.Substring(2);
			byte code = byte.Parse(value, NumberStyles.HexNumber
				| NumberStyles.AllowLeadingWhite
				| NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture);

			// The symbol receives a copy of c_URX when one is pending; c_URX itself is not cleared
			// here.
			Symbol symbolItem = new Symbol(c_U7Q);
			symbolItem.CharacterCode = code;
			symbolItem.FontName = font;
			if (c_URX != null)
			{
				symbolItem.CharacterFormat.CloneFrom(c_URX);
			}

			return symbolItem;
		}

		/// <summary>
		/// Read text item.
		/// </summary>
		/// <param name="wrt">The write range to store text.</param>
		/// <param name="strText">THe text to read.</param>
		/// <param name="paraCharFormat">The character format to read.</param>
		private void ReadTextItem(TextRange wrt, string strText, CharacterFormat paraCharFormat)
		{
			// The format is applied to the range before its text is set.
			wrt.ApplyCharacterFormat(paraCharFormat);
			wrt.Text = strText;
		}
	}
}
