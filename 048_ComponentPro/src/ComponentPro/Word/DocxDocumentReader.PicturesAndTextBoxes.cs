using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

namespace ComponentPro.Word
{
		internal partial class DocxDocumentReader // a part of the DOCX reader DocxDocumentReader (it was nested in WordDocument as DOCXDocumentReader): DocxDocumentReader calls its members
		{
			private void ReadBookmarkStart(XmlReader reader, INode parent)
			{
				string name = reader.GetAttribute("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

				BookmarkStart start = new BookmarkStart(c_U7Q, name);
				string tmp = reader.GetAttribute("colFirst", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				if (!string.IsNullOrEmpty(tmp))
				{
					start.c_LRW = int.Parse(tmp);
				}

				tmp = reader.GetAttribute("colLast", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				if (!string.IsNullOrEmpty(tmp))
				{
					start.c_NRW = int.Parse(tmp);
				}

				// Keep correspondence between id and name.

				c_VSX.Add(id, name);

				// Append bookmark.

				Paragraph pg = null;
				if (parent is Paragraph)
				{
					pg = parent as Paragraph;
				}

				if (pg != null)
				{
					pg.Items.Add(start);
				}
				else
				{
					this.c_CSX = start;
				}
			}

			private void ReadBookmarkEnd(XmlReader reader, INode parent)
			{
				string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

				if (this.c_VSX.ContainsKey(id) == true)
				{
					Paragraph pg = null;
					if (parent is Paragraph)
					{
						pg = parent as Paragraph;
					}
					else if (parent == null)
					{
						pg = c_U7Q.LastParagraph;
					}
					else if (parent is Table && (parent as Table).OwnerBody != null)
					{
						// When close bookmark in table must append to last paragraph in last table row.
						TableRow row = (parent as Table).LastRow;
						if (row != null)
						{
							pg = this.c_U3Z(row);
						}
						else
						{
							pg = (parent as Table).OwnerBody.AddParagraph();
						}
					}
					else if (parent is TableCell)
					{
						pg = this.c_U3Z(parent as TableCell);
					}
					else if (parent is TableRow)
					{
						pg = this.c_U3Z(parent as TableRow);
					}

					if (pg != null)
						pg.AppendBookmarkEnd(this.c_VSX[id]);
				}
			}

			private Paragraph c_U3Z(TableCell cell)
			{
				Paragraph pg = null;
				if (cell.c_FTD != null && cell.c_FTD.Count > 0)
				{
					pg = cell.c_FTD[cell.c_FTD.Count - 1] as Paragraph;
				}
				if (pg == null)
				{
					pg = cell.AddParagraph();
				}

				return pg;
			}

			private Paragraph c_U3Z(TableRow row)
			{
				Paragraph pg = null;
				if (row.Cells.Count > 0)
				{
					pg = this.c_U3Z(row.Cells[row.Cells.Count - 1]);
				}

				return pg;
			}

			private ParagraphItem ReadDrawingPicture(XmlNode drawingNode)
			{
				// a:p>a:r>a:drawing
				XmlAttribute embed = DocxXmlHelper.FindElementAttribute(drawingNode, "blip", "embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
				Picture pictureContent = new Picture(this.c_U7Q);
				Image image;

				// Get image.

				if (embed == null)
				{
					// Get alt attribute of pic:cNvPr.

					embed = DocxXmlHelper.FindElementAttribute(drawingNode, "docPr", "descr", null);

					// Alt text is descriptive only and is not used as an image location.
					image = null;
					if (image != null)
					{
						pictureContent.LoadImage(image);
					}
					else
					{
						return null;
					}
				}
				else
				{
					pictureContent.LoadImage(this.c_F2X(embed.Value,
														(this.c_JRX.StartsWith("header") || this.c_JRX.StartsWith("footer")) ? true : false,
														false));
				}

				// Set attributes.

				if (this.c_OYZ != null)
				{
					pictureContent.c_BWW.c_MMW(this.c_OYZ);
				}
				this.c_OYZ = null;

				string outerXml = drawingNode.OuterXml;
				XmlTextReader xr = new XmlTextReader(outerXml, XmlNodeType.Element, null);
				xr.Read();
				this.c_J0Z(xr, ReadDrawingElement, pictureContent);

				this.c_VYZ = true;

				return pictureContent;
			}

			private Image c_L7X(string path)
			{
				if (string.IsNullOrEmpty(path) == true)
				{
					return null;
				}

				Image img = null;
				try
				{
					if (path.StartsWith("http") || path.StartsWith("www"))
					{
						HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(path);

						req.AllowWriteStreamBuffering = true;

						WebResponse res = req.GetResponse();
						Stream str = res.GetResponseStream();

						img = Image.FromStream(str);
						res.Close();
					}
					else
					{
						img = Image.FromFile(path);
					}
				}
				catch
				{
					// If error happen in reading images, do nothing.
					new FileLoadException("Can't load image, on this url: " + path);
				}
				return img;
			}

			private void ReadDrawingElement(XmlReader reader, INode parent)
			{
				Picture pc = parent as Picture;
				string tmp;
				int emuPerUnit = pc.Image is Metafile?16910:12689;
				float width;
				float height;
				switch(reader.LocalName)
				{
					case "extent":
						width = int.Parse(reader.GetAttribute("cx"));
						pc.WidthScale = width/emuPerUnit*100/pc.Width;
						height = int.Parse(reader.GetAttribute("cy"));
						pc.HeightScale = height/emuPerUnit*100/pc.Height;
						break;
					case "effectExtent":
						pc.c_W5Y.Add(this.ReadElementNode(reader));
						break;
					case "positionH":
						// Parse horizontal relative.
						this.ReadPicturePosition(pc, reader);
						break;
					case "positionV":
						// Parse vertical relative.
						this.ReadPicturePosition(pc, reader);
						break;
					case "wrapSquare":
						pc.TextWrappingStyle = TextWrappingStyle.Square;
						this.ReadPictureWrapText(pc, reader);
						break;
					case "wrapTight":
						pc.TextWrappingStyle = TextWrappingStyle.Tight;
						this.ReadPictureWrapText(pc, reader);
						break;
					case "wrapThrough":
						pc.TextWrappingStyle = TextWrappingStyle.Through;
						this.ReadPictureWrapText(pc, reader);
						break;
					case "wrapTopAndBottom":
						pc.TextWrappingStyle = TextWrappingStyle.TopAndBottom;
						break;
					case "wrapNone":
						if (pc.IsBelowText == true)
						{
							pc.TextWrappingStyle = TextWrappingStyle.Behind;
						}
						else
						{
							pc.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
						}

						break;
					case "anchor":
						if (reader.AttributeCount > 0)
						{
							// Parse surround style.

							tmp = reader.GetAttribute("behindDoc");
							pc.IsBelowText = (tmp == "1" || tmp == "true") ? true : false;
							tmp = reader.GetAttribute("layoutInCell");
							pc.c_SDX = (tmp == "1" || tmp == "true") ? true : false;
						}
						break;
					case "docPr":
						pc.AlternativeText = reader.GetAttribute("descr");
						break;
				}
			}

			private void ReadPictureWrapText(Picture picture, XmlReader reader)
			{
				string tmp = reader.GetAttribute("wrapText");
				if (tmp == null)
					return;

				// Set wrap style.

				switch (tmp)
				{
					case "bothSides":
						picture.TextWrappingType = TextWrappingType.Both;
						break;
					case "left":
						picture.TextWrappingType = TextWrappingType.Left;
						break;
					case "right":
						picture.TextWrappingType = TextWrappingType.Right;
						break;
					case "largest":
						picture.TextWrappingType = TextWrappingType.Largest;
						break;
					default:
						break;
				}
			}

			private void ReadPicturePosition(Picture picture, XmlReader reader)
			{
				// Read element name.

				string name = reader.LocalName;

				// Set position.

				if (name == "positionH")
				{
					this.ReadPictureHorizontalOrigin(reader, picture);
				}
				else
				{
					this.ReadPictureVerticalOrigin(reader, picture);
				}

				reader.Read();

				// Read absolute position value first.

				if (reader.LocalName == "posOffset")
				{
					// Read emu(English measurement unit, 360000EMU = 1cm).

					float emu = float.MaxValue;
					emu = int.Parse(reader.ReadString());

					// Conversion rate from EMUs to other units.
					int emuPerUnit = picture.c_XYW ? 16891 : 12700;
					if (emu != float.MaxValue && name == "positionH")
					{
						picture.HorizontalPosition = (int)Math.Round(emu / emuPerUnit);
					}
					else if (emu != float.MaxValue && name == "positionV")
					{
						picture.VerticalPosition = (int)Math.Round(emu / emuPerUnit);
					}
				}
				else if (reader.LocalName == "align")
				{
					// Read alignment.

					if (name == "positionV")
					{
						this.ReadPictureVerticalAlignment(reader, picture);
					}
					else if (name == "positionH")
					{
						this.ReadPictureHorizontalAlignment(reader, picture);
					}
				}

				this.ReadToElement(reader, name);
			}

			private void ReadPictureVerticalAlignment(XmlReader reader, Picture picture)
			{
				string align = reader.ReadString();
				if (align == null)
					return;

				picture.VerticalAlignment = this.ParseVerticalAlignment(align);
			}

			private void ReadPictureHorizontalAlignment(XmlReader reader, Picture picture)
			{
				string align = reader.ReadString();
				if (align == null)
					return;

				picture.HorizontalAlignment = this.ParseHorizontalAlignment(align);
			}

			private void ReadPictureVerticalOrigin(XmlReader reader, Node parent)
			{
				string tmp = reader.GetAttribute("relativeFrom");
				if (tmp == null)
					return;

				Picture pg = parent as Picture;

				pg.VerticalOrigin = this.ParseVerticalOrigin(tmp);
			}

			private void ReadPictureHorizontalOrigin(XmlReader reader, Node parent)
			{
				string tmp = reader.GetAttribute("relativeFrom");
				if (tmp == null)
					return;

				Picture pg = parent as Picture;

				pg.HorizontalOrigin = this.ParseHorizontalOrigin(tmp);
			}

			private void ReadPictureStyle(Picture picture, string style)
			{
				style = style.Replace("pt", string.Empty);

				string[] arr = style.Split(';');
				for (int i = 0, len = arr.Length; i < len; i++)
				{
					string each = arr[i];
					if (each.StartsWith("width:"))
					{
						each = each.Replace("width:", string.Empty);
						picture.Width = this.c_U3X(each);
					}
					else if (each.StartsWith("height:"))
					{
						each = each.Replace("height:", string.Empty);
						picture.Height = this.c_U3X(each);
					}
				}
			}

			private Picture c_H3X(XmlNode shapeNode)
			{
				// Generate XmlTextReader from the node's xml.

				string outerXml = shapeNode.OuterXml;
				XmlTextReader xr = new XmlTextReader(outerXml, XmlNodeType.Element, null);
				xr.MoveToContent();

				Picture pg = new Picture(this.c_U7Q);
				if (this.c_OYZ != null)
				{
					pg.c_BWW.c_MMW(this.c_OYZ);
				}

				this.c_OYZ = null;

				this.c_J0Z(xr, c_H3X, pg);

				this.c_VYZ = true;

				return pg;
			}

#if WORD_DUPLICATE // the same member stands in DocxDocumentReader's other part (048's DocxDocumentReader.cs), which is kept
			private void c_H3X(XmlReader reader, INode parent)
			{
				switch (reader.LocalName)
				{
					case "shape":
						this.c_H4Z(reader, parent);
						Picture ma = parent as Picture;
						ma.c_YYW = true;
						this.c_J0Z(reader, ReadImageData, parent);

						break;
				}
			}
#endif

			private void ReadImageData(XmlReader reader, INode parent)
			{
				Picture pc = parent as Picture;

				string embed;
				switch (reader.LocalName)
				{
					case "imagedata":
						// Parse resource id.

						embed = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
						if (string.IsNullOrEmpty(embed))
							break;

						// Get image form resource.

						bool sss = (this.c_JRX.StartsWith("header") || this.c_JRX.StartsWith("footer")) ? true : false;
						float brt = pc.Width;
						float high = pc.Height;
						pc.LoadImage(this.c_F2X(embed, sss, false));
						pc.Width = brt;
						pc.Height = high;
						break;
					case "wrap":
						// Parse text wrap style.

						string type = reader.GetAttribute("type");
						if (type != null)
						{
							pc.TextWrappingStyle = this.ParseWrappingStyle(type);
						}

						string sd = reader.GetAttribute("side");
						if (sd == null)
							break;

						pc.TextWrappingType = this.ParseWrappingType(sd);
						break;
					case "bordertop":
						this.c_L4X(reader, pc.c_N4X.Top);
						break;
					case "borderleft":
						this.c_L4X(reader, pc.c_N4X.Left);
						break;
					case "borderbottom":
						this.c_L4X(reader, pc.c_N4X.Bottom);
						break;
					case "borderright":
						this.c_L4X(reader, pc.c_N4X.Right);
						break;
				}
			}

			private void c_H4Z(XmlReader reader, INode parent)
			{
				// a:pict>v:shape
				Picture pc = parent as Picture;
				string style = reader.GetAttribute("style");
				if (style != null)
				{
					style = style.Trim();
					string[] arr = style.Split(';');
					string[] each = new string[2];
					for (int i = 0, len = arr.Length; i < len; i++)
					{
						each = this.c_L4Z(arr[i]);
						if (each != null)
							this.c_H4Z(pc, each[0], each[1]);
					}
				}

				pc.AlternativeText = reader.GetAttribute("alt");
			}

			private void c_H4Z(Picture picture, string key, string value)
			{
				switch (key)
				{
					case "margin-left":
						picture.HorizontalPosition = this.c_U4X(value);
						break;
					case "margin-top":
						picture.VerticalPosition = this.c_U4X(value);
						break;
					case "width":
						picture.Width = this.c_U4X(value);
						break;
					case "height":
						picture.Height = this.c_U4X(value);
						break;
					case "z-index":
						int index;
						NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
						index = int.Parse(value, NumberStyles.Integer, provider);
						picture.c_V4X = index;
						picture.IsBelowText = index <= 0;

						if (picture.IsBelowText)
						{
							picture.TextWrappingStyle = TextWrappingStyle.Behind;
						}
						else
						{
							picture.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
						}

						break;
					case "mso-position-horizontal":
						picture.HorizontalAlignment = this.ParseHorizontalAlignment(value);
						break;
					case "mso-position-vertical":
						picture.VerticalAlignment = this.ParseVerticalAlignment(value);
						break;
					case "mso-position-vertical-relative":
						picture.VerticalOrigin = this.ParseVerticalOrigin(value);
						break;
					case "mso-position-horizontal-relative":
						picture.HorizontalOrigin = this.ParseHorizontalOrigin(value);
						break;
					case "position":
						// Positon absolute, employ other values.

						if (string.IsNullOrEmpty(value) == false &&
							value == "absolute")
						{
							picture.HorizontalOrigin = HorizontalOrigin.Column;
							picture.VerticalOrigin = VerticalOrigin.Paragraph;
						}
						break;
				}
			}

			private TextBox c_B5X(XmlNode shapeNode)
			{
				// Generate XmlTextReader from the node's xml.

				string outerXml = shapeNode.OuterXml;
				XmlTextReader xr = new XmlTextReader(outerXml, XmlNodeType.Element, null);
				xr.MoveToContent();

				TextBox tb = new TextBox(this.c_U7Q);

				this.c_J0Z(xr, c_P4Z, tb);

				this.c_VYZ = true;

				return tb;
			}

			private void c_P4Z(XmlReader reader, INode parent)
			{
				switch (reader.LocalName)
				{
					case "shape":
						this.ReadTextBoxStyle(reader, parent);
						this.c_J0Z(reader, c_B5X, parent);
						break;
				}
			}

#if WORD_DUPLICATE // the same member stands in DocxDocumentReader's other part (048's DocxDocumentReader.cs), which is kept
			private void c_B5X(XmlReader reader, INode parent)
			{
				switch (reader.LocalName)
				{
					case "stroke":
						this.ReadTextBoxStroke(reader, parent as TextBox);
						break;
					case "textbox":
						this.ReadTextBoxInset(reader, parent as TextBox);
						this.c_E5X(reader, parent as TextBox);

						this.c_OYZ = null;
						this.c_J0Z(reader, c_S4Z, parent);
						break;
					case "wrap":
						string type = reader.GetAttribute("type");
						if (type == null)
							break;

						(parent as TextBox).TextBoxFormat.TextWrappingStyle = this.ParseWrappingStyle(type);
						break;
					case "fill":
						this.ReadTextBoxFillType(reader, parent as TextBox);
						break;
				}
			}
#endif

			private void ReadTextBoxInset(XmlReader reader, TextBox textBox)
			{
				string tmp = reader.GetAttribute("inset");
				if (tmp == null)
					return;

				// 3.01mm,3.01mm,3.01mm,3.01mm

				tmp = tmp.Replace("mm", string.Empty);

				string[] arr = tmp.Split(',');

				for (int i = 0, len = arr.Length; i < len; i++)
				{
					if (arr[i] == string.Empty)
						continue;

					float used = this.ParsePoints(arr[i]);
					if (i == 0)
					{
						textBox.TextBoxFormat.InternalMargin.Left = used;
					}
					else if (i == 1)
					{
						textBox.TextBoxFormat.InternalMargin.Top = used;
					}
					else if (i == 2)
					{
						textBox.TextBoxFormat.InternalMargin.Right = used;
					}
					else if (i == 3)
					{
						textBox.TextBoxFormat.InternalMargin.Bottom = used;
					}
				}
			}

			private float ParsePoints(string text)
			{
				if (text == string.Empty)
				{
					return 0;
				}

				float mount = float.MaxValue;

				if (text.EndsWith("pt"))
				{
					text = text.Replace("pt", string.Empty);
					mount = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
				}
				else
				{
					float tmp = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
					mount = (float)UnitsConvertor.Instance.ConvertUnits(tmp, PrintUnits.Millimeter, PrintUnits.Point);
				}

				return mount;
			}

			private void c_S4Z(XmlReader reader, INode parent)
			{
				TextBox tb = parent as TextBox;

				// w:txbxContent>w:p

				switch (reader.LocalName)
				{
					case "p":
						Paragraph pg = tb.Body.AddParagraph();
						this.ReadParagraphContent(reader, pg);
						break;
					case c_FZZ:
						Table tbl = tb.Body.AddTable();
						this.ReadTable(reader, tbl);
						break;
					default:
						break;
				}
			}

			private void ReadTextBoxStyle(XmlReader reader, INode parent)
			{
				// w:pict>v:shape>v:textbox
				TextBox tb = parent as TextBox;
				string style = reader.GetAttribute("style");
				if (style == null)
					return;

				style = style.Trim();
				string[] arr = style.Split(';');
				string[] each = new string[2];
				for (int i = 0, len = arr.Length; i < len; i++)
				{
					each = this.c_L4Z(arr[i]);
					if (each != null)
						this.ReadTextBoxStyle(tb, each[0], each[1]);
				}

				this.c_V4Z(reader, tb);
			}

			private void ReadTextBoxStyle(TextBox textBox, string key, string value)
			{
				switch (key)
				{
					case "margin-left":
						textBox.TextBoxFormat.HorizontalPosition = this.c_U4X(value);
						break;
					case "margin-top":
						textBox.TextBoxFormat.VerticalPosition = this.c_U4X(value);
						break;
					case "width":
						textBox.TextBoxFormat.Width = this.c_U4X(value);
						break;
					case "height":
						textBox.TextBoxFormat.Height = this.c_U4X(value);
						break;
					case "z-index":
						int index;
						NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
						index = int.Parse(value, NumberStyles.Integer, provider);
						textBox.TextBoxFormat.c_V4X = index;
						textBox.TextBoxFormat.c_NZW = index <= 0;
						if (textBox.TextBoxFormat.c_NZW)
						{
							textBox.TextBoxFormat.TextWrappingStyle = TextWrappingStyle.Behind;
						}
						else
						{
							textBox.TextBoxFormat.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
						}
						break;
					case "mso-position-horizontal":
						textBox.TextBoxFormat.HorizontalAlignment = this.ParseHorizontalAlignment(value);
						break;
					case "mso-position-vertical":
						textBox.TextBoxFormat.VerticalAlignment = this.ParseVerticalAlignment(value);
						break;
					case "mso-position-vertical-relative":
						textBox.TextBoxFormat.VerticalOrigin = this.ParseVerticalOrigin(value);
						break;
					case "mso-position-horizontal-relative":
						textBox.TextBoxFormat.HorizontalOrigin = this.ParseHorizontalOrigin(value);
						break;
					default:
						textBox.TextBoxFormat.CssStyle.Add(key + ":" + value);
						break;
				}
			}

			private void c_V4Z(XmlReader reader, TextBox textBox)
			{
				// Parse shape line color.

				string tmp = reader.GetAttribute("strokecolor");
				if (tmp != null)
				{
					textBox.TextBoxFormat.LineColor = this.ParseColor(tmp);
				}

				// Parse shape line weight.

				string lt = reader.GetAttribute("strokeweight");
				if (lt != null)
				{
					lt = lt.Replace("pt", string.Empty);
					textBox.TextBoxFormat.LineWidth =
						float.Parse(lt, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat);
				}

				// If filled is f, indicate shape will no fill.

				tmp = reader.GetAttribute("filled");
				if (tmp != null && tmp == "f")
				{
					textBox.TextBoxFormat.FillColor = Color.Empty;
				}
				// Parse shape fill color.
				else
				{
					string bp = reader.GetAttribute("fillcolor");
					if (bp != null)
					{
						textBox.TextBoxFormat.FillEfects.Color = this.ParseColor(bp);
						textBox.TextBoxFormat.FillEfects.Type = BackgroundType.Color;
						// The writers and the renderer take a box's solid fill from FillColor.
						textBox.TextBoxFormat.FillColor = textBox.TextBoxFormat.FillEfects.Color;
					}
				}

				// Parse stroked, indicate whether line show.

				string tt = reader.GetAttribute("stroked");
				if (tt != null)
				{
					textBox.TextBoxFormat.NoLine = tt == "f" ? true : false;
				}

				// Parse allowincell that Specifies whether or not the inserted frame can be nested in table cells.

				tt = reader.GetAttribute("allowincell", "urn:schemas-microsoft-com:office:office");
				if (tt != null)
				{
					textBox.TextBoxFormat.c_T6X = tt != "f" ? true : false;
				}
			}

			private void ReadTextBoxFillType(XmlReader reader, TextBox textBox)
			{
				// Parse fill type.

				string type = reader.GetAttribute("type");
				if (type != null)
				{
					switch (type)
					{
						case "tile":
						case "frame":
							this.ReadTextBoxFillImage(reader, textBox, type);
							break;
						case "gradient":
						case "gradientRadial":
							this.c_K5X(reader, textBox.TextBoxFormat.FillEfects);
							break;
						case "pattern":
							this.c_M5X(reader, textBox.TextBoxFormat.FillEfects);
							break;
					}
				}

				string dg = reader.GetAttribute("opacity");
				if (dg == "0")
				{
					// Not set fill color.

					textBox.TextBoxFormat.FillColor = Color.Empty;
				}
			}

			private void c_M5X(XmlReader reader, Background background)
			{
				// a1:p>a:r>a:pict>v:shape>v:fill

				// External resources.

				string relationshipId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
				background.c_R1Y = this.ReadElementNode(reader);
				// Get image form resource.
				if (relationshipId != null)
				{
					background.c_X5X = this.c_F2X(relationshipId,
											 (this.c_JRX.StartsWith("header") || this.c_JRX.StartsWith("footer")) ? true : false,
											 false);
				}
			}

			private void ReadTextBoxFillImage(XmlReader reader, TextBox textBox, string fillType)
			{
				// Parse resource id.

				string relationshipId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
				if (relationshipId == null)
					return;

				if (fillType == "frame")
				{
					textBox.TextBoxFormat.FillEfects.Type = BackgroundType.Picture;
				}
				else
				{
					textBox.TextBoxFormat.FillEfects.Type = BackgroundType.Texture;
				}

				// Get image form resource.
				textBox.TextBoxFormat.FillEfects.c_T0W = this.c_F2X(relationshipId,
																  (this.c_JRX.StartsWith("header") || this.c_JRX.StartsWith("footer")) ? true : false,
																  false);
			}

			private void ReadTextBoxStroke(XmlReader reader, TextBox textBox)
			{
				// Parse dashstyle.

				string tmp = reader.GetAttribute("dashstyle");
				if (tmp != null)
				{
					textBox.TextBoxFormat.LineDashing = this.ParseDashStyle(tmp);
				}

				// Parse linestyle.

				tmp = reader.GetAttribute("linestyle");
				if (tmp != null)
				{
					textBox.TextBoxFormat.LineStyle = this.ParseLineStyle(tmp);
				}
			}

			private string[] c_L4Z(string pair)
			{
				pair = pair.Replace("pt", string.Empty);

				string[] arr = pair.Split(new char[] { ':' });
				if (arr.Length == 2)
					return arr;

				return null;
			}

			private void c_E5X(XmlReader reader, TextBox textBox)
			{
				// Get parameter style.
				string style = reader.GetAttribute("style");
				if (style == null)
					return;

				// Get convert mode.
				if (style == "mso-fit-shape-to-text:t")
				{
					textBox.TextBoxFormat.FitShapeToText = true;
				}
			}
		}
}
