/*
 * Writes the WordprocessingML markup for list levels, picture bullets, style definitions and
 * table-style properties, all through the shared `_writer` field. SaveStyles points `_writer` at a
 * new writer over a MemoryStream. It writes the w:styles root with its namespace declarations and
 * the document defaults, then every style through MakeStyleNamesUnique, and stores the stream in
 * the package as word\styles.xml. SavePictureBullet stores a bullet id on each level (`c_JAZ`),
 * which SaveListLevel later reads, so picture bullets must be saved before the levels. The
 * `numberingStyle` field is set only for the length of one SaveParagraphProperties call on a
 * paragraph style.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
namespace ComponentPro.Word
{
	internal partial class DocxDocumentWriter
	{
		/// <summary>
		/// Writes one w:lvl in a fixed child order: start, numFmt, optional lvlRestart, pStyle and
		/// isLgl, then suff, lvlText, the optional lvlPicBulletId and lvlJc, then pPr and the run
		/// properties. `levelIndex` is zero-based and is written as ilvl. SaveLevelText receives
		/// levelIndex + 1 as its placeholder number, so ilvl 0 yields "%1".
		/// </summary>
		private void SaveListLevel(ListLevel level, int levelIndex)
		{
			string s = string.Empty;
			string s2 = string.Empty;
			_writer.WriteStartElement("lvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", levelIndex.ToString());
			_writer.WriteStartElement("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.StartAt.ToString());
			_writer.WriteEndElement();
			_writer.WriteStartElement("numFmt", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetNumberFormatValue(level));
			_writer.WriteEndElement();
			// lvlRestart with val 0 is written only for levels flagged NoRestartByHigher;
			// otherwise the element is left out.
			if (level.NoRestartByHigher)
			{
				_writer.WriteStartElement("lvlRestart", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
				_writer.WriteEndElement();
			}
			if (level.c_UHX != null)
			{
				// Upper-cases only the first character and keeps the rest, so "heading1" becomes
				// "Heading1". An empty string makes Substring(0, 1) throw, so a non-null value
				// here needs at least one character.
				s2 = level.c_UHX.Substring(0, 1).ToUpper() + level.c_UHX.Remove(0, 1);
				_writer.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", s2);
				_writer.WriteEndElement();
			}
			if (level.IsLegalStyleNumbering)
			{
				_writer.WriteStartElement("isLgl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			SaveLevelSuffix(level);
			SaveLevelText(level, levelIndex + 1);
			// A positive value is a picture bullet id, assigned by SavePictureBullet. SavePictureBullets must therefore run
			// before the levels are written, or lvlPicBulletId is never emitted.
			if (level.c_JAZ > 0)
			{
				_writer.WriteStartElement("lvlPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.c_JAZ.ToString());
				_writer.WriteEndElement();
			}
			// Left is the one alignment that writes no lvlJc. Right maps to "right", and every
			// other value falls to "center".
			if (level.NumberAlignment != ListNumberAlignment.Left)
			{
				_writer.WriteStartElement("lvlJc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				s = string.Empty;
				if (level.NumberAlignment == ListNumberAlignment.Right)
					s = "right";
				else
					s = "center";
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", s);
				_writer.WriteEndElement();
			}
			// Paragraph properties are wrapped in pPr here, while SaveRunProperties is called with
			// no wrapper around it.
			_writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			SaveParagraphProperties(level.ParagraphFormat, null);
			_writer.WriteEndElement();
			SaveRunProperties(level.CharacterFormat);
			// Closes the w:lvl opened at the top of the method.
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Always writes a suff element, even for a tab. Space and Tab map to their names, and any
		/// other FollowCharacter value is written as "nothing".
		/// </summary>
		private void SaveLevelSuffix(ListLevel level)
		{
			string value = string.Empty;

			if (level.FollowCharacter == FollowCharacterType.Space)
				value = "space";
			else if (level.FollowCharacter == FollowCharacterType.Tab)
				value = "tab";
			else
				value = "nothing";

			_writer.WriteStartElement("suff", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Bullet levels write the bullet character as the lvlText value. Numbered levels build the
		/// text from the prefix and, when allowed, a "%n" placeholder plus the suffix. Example:
		/// levelNumber 2 with suffix "." gives the prefix text followed by "%2.".
		/// </summary>
		private void SaveLevelText(ListLevel level, int levelNumber)
		{
			_writer.WriteStartElement("lvlText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			if (level.PatternType == ListNumberType.Bullet)
			{
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.BulletCharacter);
			}
			else
			{
				string s = string.Empty;
				// An empty or null prefix leaves the text empty, so the value then starts directly
				// with the placeholder.
				if (level.NumberPrefix != null && level.NumberPrefix.Length > 0)
					s = c_NAZ(level.NumberPrefix);

				string s2 = s;
				// When `c_OAZ` is set or the suffix is null, no placeholder is added and the value
				// is the prefix text alone.
				if (!level.c_OAZ && level.NumberSufix != null)
				{
					char c = c_QAZ(level.c_ZAY);
					string str = c.ToString();
					// The removal is stored back on the level, so the character returned by c_QAZ
					// stays removed from NumberSufix after this call.
					level.NumberSufix = level.NumberSufix.Replace(str, string.Empty);
					// A one-element char array holds '\0', so Trim strips only leading and
					// trailing null characters from the suffix.
					char[] charsToTrim = new char[1];
					s2 = s2 + "%" + levelNumber.ToString() + level.NumberSufix.Trim(charsToTrim);
				}

				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", s2);
			}

			_writer.WriteEndElement();
		}

		/// <summary>
		/// Visits every level of every list style in index order and writes a numPicBullet for each
		/// level that has a picture (`c_S2W`). Levels without a picture keep their existing `c_JAZ`
		/// value.
		/// </summary>
		private void SavePictureBullets(ListStyleCollection listStyles)
		{
			foreach (ListStyle current in listStyles)
			{
				int num = 0;
				int count = current.Levels.Count;
				while (num < count)
				{
					ListLevel listLevel = current.Levels[num];
					if (listLevel.c_S2W != null)
					{
						SavePictureBullet(listLevel);
					}
					num++;
				}
			}
		}

		/// <summary>
		/// Registers the picture in BulletPictures under a fresh relationship id, sets `c_RMY`, and
		/// takes the next part number as the bullet id. It stores that id on the level as `c_JAZ`,
		/// which SaveListLevel later emits. It then writes numPicBullet, holding a VML shape sized
		/// in points.
		/// </summary>
		private void SavePictureBullet(ListLevel level)
		{
			Picture picture = level.c_S2W;
			string text = NextRelationshipId();
			this.BulletPictures.Add(text, picture);
			this.c_RMY = true;
			int num = NextPartNumber();
			// The part number is narrowed to short. A number above 32767 would wrap to a negative
			// value, and SaveListLevel only writes lvlPicBulletId for positive ids.
			level.c_JAZ = (short)num;
			StringBuilder stringBuilder = new StringBuilder("width:");
			stringBuilder.Append(picture.Width.ToString());
			stringBuilder.Append("pt;height:");
			stringBuilder.Append(picture.Height.ToString());
			stringBuilder.Append("pt");
			// float.ToString follows the current culture, so a width of 10.5 can appear as "10,5".
			// The replacement turns every comma in the style string into a dot.
			stringBuilder.Replace(",", "."); // Invariant culture
			_writer.WriteStartElement("numPicBullet", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("numPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", num.ToString());
			_writer.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
			_writer.WriteAttributeString("type", "#_x0000_t75");
			_writer.WriteAttributeString("style", stringBuilder.ToString());
			_writer.WriteAttributeString("bullet", "urn:schemas-microsoft-com:office:office", "t");
			// When `c_KKX` is set, the shape is written without imagedata, but the relationship id
			// and the BulletPictures entry have already been added above.
			if (!level.c_KKX)
			{
				_writer.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
				_writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", text);
				_writer.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", string.Empty);
				_writer.WriteEndElement();
			}
			// These three closes end shape, pict and numPicBullet, in that order.
			_writer.WriteEndElement();
			_writer.WriteEndElement();
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Replaces `_writer` with a new writer over a fresh MemoryStream, so everything written
		/// until the next reassignment goes into styles.xml.
		/// </summary>
		private void SaveStyles()
		{
			var ms = new MemoryStream();
			_writer = c_CMY(ms);
			_writer.WriteStartElement("w", "styles", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "mc", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
			_writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			_writer.WriteAttributeString("xmlns", "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("xmlns", "w14", null, "http://schemas.microsoft.com/office/word/2010/wordml");
			// mc:Ignorable lists the w14 prefix so that consumers which do not know that namespace
			// may skip its markup.
			_writer.WriteAttributeString("mc", "Ignorable", null, "w14");
			SaveDocDefaults();
			// Each style is written from inside MakeStyleNamesUnique as soon as its name is
			// settled, after the document defaults.
			MakeStyleNamesUnique();
			_writer.WriteEndElement();
			// Flush pushes any buffered XML into the MemoryStream before the stream is handed to
			// the package.
			_writer.Flush();
			
			this._package.AddEntry("word\\styles.xml", ms, false, FileAttributes.Archive);
        }

		/// <summary>
		/// Writes every style of the document in collection order and renames duplicates on the
		/// document itself. Trace: "Heading", "Heading", "Heading" are written as "Heading",
		/// "Heading_0" and "Heading_1". If an earlier style is already named "Heading_0", the while
		/// loop raises the counter to 1, so the duplicate becomes "Heading_1".
		/// </summary>
		private void MakeStyleNamesUnique()
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			foreach (Style current in this._document.Styles)
			{
				if (dictionary.ContainsKey(current.Name))
				{
					// A renamed style is flagged `c_YAZ`, which SaveStyle writes as
					// customStyle="1" in place of any default flag.
					current.c_YAZ = true;
					string text = current.Name;
					while (dictionary.ContainsKey(text + "_" + dictionary[text]))
						dictionary[text]++;
					current.Name = current.Name + "_" + dictionary[current.Name];
					string text2 = text;
					// Increments the counter for the base name so the next duplicate tries the
					// following suffix.
					dictionary[text] = dictionary[text2] + 1;
				}
				this.SaveStyle(current, this._document);
				// The renamed name is added here as well; a generated name skips any name already
				// taken, such as an earlier style's own "Heading_0".
				dictionary.Add(current.Name, 0);
			}
		}

		/// <summary>
		/// The style type comes from `c_GYE`, and for other kinds from the runtime class, with a
		/// c_A1A test before the ParagraphStyle test. A kind-C style whose name is one of the four
		/// "Table Normal" spellings returns before anything is written.
		/// </summary>
		private void SaveStyle(Style style, WordDocument document)
		{
			string name = style.Name;
			string empty = string.Empty;
			string value = string.Empty;
			switch (style.c_GYE)
			{
				case StyleKind.C:
					if (name == "TableNormal" || name == "Table Normal" || name == "NormalTable" || name == "Normal Table")
					{
						return;
					}
					value = "table";
					break;
				case StyleKind.D:
					value = "numbering";
					break;
				default:
					value = ((style is c_A1A) ? "table" : ((style is ParagraphStyle) ? "paragraph" : "character"));
					break;
			}
			_writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
			string s = name;
			// NameMap is read as styleId to name. The first key, in enumeration order, whose value
			// equals the style name becomes the styleId.
			Dictionary<string, string> styleIds = document.NameMap;
			if (styleIds.ContainsValue(name))
			{
				foreach (string current in styleIds.Keys)
				{
					if (styleIds[current] == name)
					{
						_writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", current);
						break;
					}
				}
			}
			else
			{
				// Names missing from NameMap become ids by mapping "Normal Table" to "TableNormal"
				// and then removing every space, so "Heading 1" becomes "Heading1".
				if (s == "Normal Table")
				{
					s = "TableNormal";
				}
				_writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", s.Replace(" ", string.Empty));
			}
			if (style.c_YAZ)
			{
				_writer.WriteAttributeString("customStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
			else if (IsDefaultStyle(style))
			{
				_writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
			_writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The name element keeps the full name, spaces included, while the styleId above may
			// differ from it.
			_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", name);
			_writer.WriteEndElement();
			// basedOn resolves the parent's name through the same NameMap lookup and fallback as
			// the styleId, so a parent reference matches the id that style was written with.
			if (style.c_P4W != null)
			{
				empty = style.c_P4W.Name;
				_writer.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				Dictionary<string, string> baseStyleIds = document.NameMap;
				if (baseStyleIds.ContainsValue(empty))
				{
					foreach (string current2 in baseStyleIds.Keys)
					{
						if (baseStyleIds[current2] == empty)
						{
							_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", current2);
							break;
						}
					}
				}
				else
				{
					if (empty == "Normal Table")
					{
						empty = "TableNormal";
					}
					_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", empty.Replace(" ", string.Empty));
				}
				_writer.WriteEndElement();
			}
			if (!string.IsNullOrEmpty(style.c_V4W))
			{
				_writer.WriteStartElement("link", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// The link value only has its spaces removed; unlike basedOn, it is not looked up
				// in NameMap.
				_writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style.c_V4W.Replace(" ", string.Empty));
				_writer.WriteEndElement();
			}
			if (style.c_L4W)
			{
				_writer.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (style.c_N4W)
			{
				_writer.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (style.c_M4W)
			{
				_writer.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (style is ParagraphStyle)
			{
				ParagraphStyle paragraphStyle = style as ParagraphStyle;
				_writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

				// The style's numbering is written by SaveParagraphProperties at its place among the properties.
				numberingStyle = paragraphStyle;
				SaveParagraphProperties(paragraphStyle.ParagraphFormat, null);
				// Cleared straight after the call, so the field refers to this style only while
				// its own paragraph properties are written.
				numberingStyle = null;
				_writer.WriteEndElement();
				// A paragraph style gets its run properties after the closed pPr, as a sibling
				// element.
				SaveRunProperties(style.CharacterFormat);
			}
            else if (style is c_A1A)
            {
					// Table styles get no pPr wrapper here, because SaveTableStyleProperties
					// writes its own groups.
					SaveTableStyleProperties(style as c_A1A);
            }
			else
			{
				SaveRunProperties(style.CharacterFormat);
			}
			_writer.WriteEndElement();
		}

		/// <summary>
		/// A paragraph style's numbering (w:numPr), which SaveParagraphProperties writes at its place among the style's paragraph
		/// properties.
		/// </summary>
		private void saveStyleNumbering(ParagraphStyle paragraphStyle)
		{
			// A non-negative `c_CBZ` means stored numbering values, passed to c_O8W unchanged
			// together with `c_DBZ`.
			if (paragraphStyle.c_CBZ >= 0)
			{
				c_O8W(paragraphStyle.c_CBZ, paragraphStyle.c_DBZ);
			}
			else
			{
				// When `c_Y7W` is set, the call passes 0 and -1 instead of an id from c_FBZ and
				// the level number.
				if (paragraphStyle.ListFormat.CurrentListStyle != null || paragraphStyle.ListFormat.c_Y7W)
				{
					int listId = 0;
					int ilvl = -1;
					if (!paragraphStyle.ListFormat.c_Y7W)
					{
						listId = c_FBZ(paragraphStyle.ListFormat);
						ilvl = paragraphStyle.ListFormat.ListLevelNumber;
					}
					c_O8W(listId, ilvl);
				}
				else if (paragraphStyle.ListFormat.ListLevelNumber > 0)
				{
					c_O8W(-1, paragraphStyle.ListFormat.ListLevelNumber);
				}
			}
		}

		/// <summary>
		/// Writes the base groups in the order pPr, run properties, tblPr, trPr, tcPr, then one
		/// tblStylePr for each conditional style. Any group whose `c_LVX` flag is true is left out.
		/// </summary>
		private void SaveTableStyleProperties(c_A1A tableStyle)
		{
			if (!tableStyle.c_VCY.c_LVX)
			{
				_writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				SaveParagraphProperties(tableStyle.c_VCY, null);
				_writer.WriteEndElement();
			}
			if (!tableStyle.CharacterFormat.c_LVX)
			{
				SaveRunProperties(tableStyle.CharacterFormat);
			}
			if (!tableStyle.c_LCY.c_LVX)
			{
				SaveTableStyleTableProperties(tableStyle.c_LCY);
			}
			if (!tableStyle.c_OCY.c_LVX)
			{
				SaveTableStyleRowProperties(tableStyle.c_OCY);
			}
			if (!tableStyle.c_QCY.c_LVX)
			{
				SaveTableStyleCellProperties(tableStyle.c_QCY);
			}
			foreach (KeyValuePair<TableStyleOverrideType, ConditionalTableStyle> current in tableStyle.ConditionalStyles)
			{
				SaveTableStyleOverride(current.Key, current.Value);
			}
		}

		/// <summary>
		/// Wraps the same property groups as the base table style, each still skipped when its
		/// `c_LVX` is true, inside a tblStylePr element whose type names the condition.
		/// </summary>
		private void SaveTableStyleOverride(TableStyleOverrideType conditionType, ConditionalTableStyle conditionalStyle)
		{
			_writer.WriteStartElement("w", "tblStylePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTableStyleOverrideTypeName(conditionType));
			if (!conditionalStyle.c_VCY.c_LVX)
			{
				_writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				SaveParagraphProperties(conditionalStyle.c_VCY, null);
				_writer.WriteEndElement();
			}
			if (!conditionalStyle.CharacterFormat.c_LVX)
			{
				SaveRunProperties(conditionalStyle.CharacterFormat);
			}
			if (!conditionalStyle.c_LCY.c_LVX)
			{
				SaveTableStyleTableProperties(conditionalStyle.c_LCY);
			}
			if (!conditionalStyle.c_OCY.c_LVX)
			{
				SaveTableStyleRowProperties(conditionalStyle.c_OCY);
			}
			if (!conditionalStyle.c_QCY.c_LVX)
			{
				SaveTableStyleCellProperties(conditionalStyle.c_QCY);
			}
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Any condition value not listed in the switch yields an empty string, which is then
		/// written as an empty type attribute.
		/// </summary>
		private string GetTableStyleOverrideTypeName(TableStyleOverrideType conditionType)
		{
			string result = "";
			TableStyleOverrideType type = conditionType;
			switch (type)
			{
				case TableStyleOverrideType.A:
					result = "firstRow";
					break;
				case TableStyleOverrideType.B:
					result = "lastRow";
					break;
				case TableStyleOverrideType.C:
					result = "band1Horz";
					break;
				case TableStyleOverrideType.D:
					result = "band2Horz";
					break;
				case TableStyleOverrideType.E:
					result = "firstCol";
					break;
				case TableStyleOverrideType.F:
					result = "lastCol";
					break;
				case TableStyleOverrideType.G:
					result = "band1Vert";
					break;
				case TableStyleOverrideType.H:
					result = "band2Vert";
					break;
				case TableStyleOverrideType.J:
					result = "neCell";
					break;
				case TableStyleOverrideType.K:
					result = "nwCell";
					break;
				case TableStyleOverrideType.M:
					result = "seCell";
					break;
				case TableStyleOverrideType.L:
					result = "swCell";
					break;
			}
			return result;
		}

		/// <summary>
		/// Borders and margins need both a `c_LVX` of false and their IsSet bit. noWrap is written
		/// when `c_NDY` is false. Shading is checked inside SaveTableStyleShading, and
		/// setVerticalAlignment is called every time.
		/// </summary>
		private void SaveTableStyleCellProperties(TableStyleCellFormat format)
		{
			_writer.WriteStartElement("tcPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (!format.c_N4X.c_LVX && format.IsSet(1))
			{
				_writer.WriteStartElement("tcBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				setBorders(format.c_N4X, 8);
				_writer.WriteEndElement();
			}
			SaveTableStyleShading(format);
			if (!format.c_NDY)
			{
				_writer.WriteStartElement("noWrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (!format.c_GDY.c_LVX && format.IsSet(3))
			{
				_writer.WriteStartElement("tcMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				setTablePaddings(format.c_GDY);
				_writer.WriteEndElement();
			}
			setVerticalAlignment(format.c_QZW);
			_writer.WriteEndElement();
		}

		/// <summary>
		/// hidden and tblHeader follow their flags, while cantSplit is written when `c_LDY` is
		/// false. Alignments other than Right and Center are written as "left".
		/// </summary>
		private void SaveTableStyleRowProperties(TableStyleRowFormat format)
		{
			_writer.WriteStartElement("trPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (format.c_KDY)
			{
				_writer.WriteStartElement("hidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (format.c_MDY)
			{
				_writer.WriteStartElement("tblHeader", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (!format.c_LDY)
			{
				_writer.WriteStartElement("cantSplit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteEndElement();
			}
			if (format.IsSet(1))
			{
				_writer.WriteStartElement("tblCellSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// The spacing is multiplied by 20 and tagged dxa (twentieths of a point), so 1.5
				// becomes 30 before c_EQC formats it.
				_writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(format.c_EDY * 20f));
				_writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
				_writer.WriteEndElement();
			}
			if (format.IsSet(5))
			{
				_writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				switch (format.c_PZW)
				{
					case RowAlignment.Right:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
						break;
					case RowAlignment.Center:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
						break;
					default:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
						break;
				}
				_writer.WriteEndElement();
			}
			_writer.WriteEndElement();
		}

		/// <summary>
		/// Band sizes are written only when `c_NLW` is a c_A1A and the matching IsSet bit is on.
		/// The other elements depend on their IsSet bits alone, and borders also need a `c_LVX` of
		/// false.
		/// </summary>
		private void SaveTableStyleTableProperties(TableStyleTableFormat format)
		{
			_writer.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (format.c_NLW is c_A1A && format.IsSet(5))
			{
				_writer.WriteStartElement("tblStyleRowBandSize", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", format.c_BDY.ToString());
				_writer.WriteEndElement();
			}
			if (format.c_NLW is c_A1A && format.IsSet(4))
			{
				_writer.WriteStartElement("tblStyleColBandSize", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", format.c_DDY.ToString());
				_writer.WriteEndElement();
			}
			if (format.IsSet(9))
			{
				_writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				switch (format.c_PZW)
				{
					case RowAlignment.Right:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
						break;
					case RowAlignment.Center:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
						break;
					default:
						_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
						break;
				}
				_writer.WriteEndElement();
			}
			if (format.IsSet(6))
			{
				_writer.WriteStartElement("tblCellSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(format.c_EDY * 20f));
				_writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
				_writer.WriteEndElement();
			}
			if (format.IsSet(7))
			{
				_writer.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// The indentation uses the same ×20 dxa conversion as the cell spacing, so an
				// indent of 36 becomes 720.
				_writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", c_EQC(format.c_FDY * 20f));
				_writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
				_writer.WriteEndElement();
			}
			if (!format.c_N4X.c_LVX && format.IsSet(1))
			{
				_writer.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				setBorders(format.c_N4X, 8);
				_writer.WriteEndElement();
			}
			// The shading precedes the cell margins in tblPr.
			SaveTableStyleShading(format);
			if (!format.c_GDY.c_LVX && format.IsSet(3))
			{
				_writer.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				setTablePaddings(format.c_GDY);
				_writer.WriteEndElement();
			}
			_writer.WriteEndElement();
		}

		/// <summary>
		/// The shd element appears when any of bits 6, 7 or 8 is set. A color whose Name is exactly
		/// "ffffff" is written as "auto", Color.Empty leaves the attribute out, and any other color
		/// goes through ToHexColor.
		/// </summary>
		private void SaveTableStyleShading(TableStyleCellFormat format)
		{
			if (format.IsSet(6) || format.IsSet(7) || format.IsSet(8))
			{
				_writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				string value = GetShadingPatternValue(format.c_AWX);
				_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
				Color foreColor = format.c_WUN;
				if (foreColor.Name == "ffffff")
				{
					_writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				}
				else if (format.c_WUN != Color.Empty)
				{
					_writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(format.c_WUN));
				}
				Color backColor = format.c_AAL;
				if (backColor.Name == "ffffff")
				{
					_writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				}
				else if (format.c_AAL != Color.Empty)
				{
					_writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(format.c_AAL));
				}
				_writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The table-level overload follows the same rules as the cell version but checks bits 10,
		/// 11 and 12.
		/// </summary>
		private void SaveTableStyleShading(TableStyleTableFormat format)
		{
			if (format.IsSet(10) || format.IsSet(11) || format.IsSet(12))
			{
				_writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				string value = GetShadingPatternValue(format.c_AWX);
				_writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
				Color foreColor = format.c_WUN;
				if (foreColor.Name == "ffffff")
				{
					_writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				}
				else if (format.c_WUN != Color.Empty)
				{
					_writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(format.c_WUN));
				}
				Color backColor = format.c_AAL;
				if (backColor.Name == "ffffff")
				{
					_writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				}
				else if (format.c_AAL != Color.Empty)
				{
					_writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToHexColor(format.c_AAL));
				}
				_writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Copies the XML in the document's DocumentStream into the current writer, and does
		/// nothing when that stream is null.
		/// </summary>
		private void c_YBZ()
		{
			if (_document.DocumentStream != null)
			{
				XmlReader reader = c_OTX(_document.DocumentStream);
				// The false argument tells WriteNode not to copy default attributes that come from
				// a DTD or schema.
				this._writer.WriteNode(reader, false);
			}
		}
	}
}
