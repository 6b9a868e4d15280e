using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;
using c_L7A = ComponentPro.Word.StyleKind;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class c_VXA
{
	private void WriteNumberFormat(Section section, bool isFootnote)
	{
		// A format outside the five listed cases writes no numFmt element.
		switch (isFootnote ? section.Document.FootnoteNumberFormat : section.Document.EndnoteNumberFormat)
		{
		case FootEndNoteNumberingFormat.Arabic:
			WriteValueElement("numFmt", "decimal");
			break;
		case FootEndNoteNumberingFormat.LowerCaseLetter:
			WriteValueElement("numFmt", "lowerLetter");
			break;
		case FootEndNoteNumberingFormat.UpperCaseLetter:
			WriteValueElement("numFmt", "upperLetter");
			break;
		case FootEndNoteNumberingFormat.LowerCaseRoman:
			WriteValueElement("numFmt", "lowerRoman");
			break;
		case FootEndNoteNumberingFormat.UpperCaseRoman:
			WriteValueElement("numFmt", "upperRoman");
			break;
		}
	}

	private void WriteFootnoteProperties(Section section)
	{
		c_FGR.WriteStartElement("footnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// pos, then numFmt, then numStart, then numRestart is the element order the schema gives
		// footnotePr (CT_FtnProps).
		WriteFootnotePosition();
		WriteNumberFormat(section, isFootnote: true);
		WriteValueElement("numStart", section.Document.InitialFootnoteNumber.ToString());
		// A rule other than per page or per section writes no numRestart, which leaves numbering
		// continuous.
		if (section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartPage)
		{
			WriteValueElement("numRestart", "eachPage");
		}
		else if (section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartSection)
		{
			WriteValueElement("numRestart", "eachSect");
		}
		c_FGR.WriteEndElement();
	}

	private void WriteEndnotePosition()
	{
		if (c_E7Q.EndnotePosition == EndnotePosition.DisplayEndOfSection)
		{
			c_FGR.WriteStartElement("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "sectEnd");
			c_FGR.WriteEndElement();
		}
	}

	private void WriteFootnotePosition()
	{
		// Beneath-text gives pos beneathText. For end of section the work is handed to
		// WriteEndnotePosition, which writes pos sectEnd only when the endnote position is also
		// end of section. Any other value writes no pos.
		if (c_E7Q.FootnotePosition == FootnotePosition.BeneathText)
		{
			c_FGR.WriteStartElement("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "beneathText");
			c_FGR.WriteEndElement();
		}
		else if (c_E7Q.FootnotePosition == FootnotePosition.DisplayEndOfSection)
		{
			WriteEndnotePosition();
		}
	}

	private void WriteEndnoteProperties(Section section)
	{
		c_FGR.WriteStartElement("endnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		WriteEndnotePosition();
		WriteNumberFormat(section, isFootnote: false);
		WriteValueElement("numStart", section.Document.InitialEndnoteNumber.ToString());
		// Endnotes can only restart per section, so no eachPage value is written for them.
		if (section.Document.RestartIndexForEndnote == EndnoteNumberingRule.RestartSection)
		{
			WriteValueElement("numRestart", "eachSect");
		}
		c_FGR.WriteEndElement();
	}

	private void WriteValueElement(string elementName, string value)
	{
		c_FGR.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// Unlike the other writers in this file, this one gives the attribute an explicit "w"
		// prefix.
		c_FGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
		c_FGR.WriteEndElement();
	}

	internal MemoryStream WriteStyles(WordDocument document)
	{
		// The flag stays set only while the styles part is being written.
		c_U7Z = true;
		MemoryStream memoryStream = new MemoryStream();
		StartPart(memoryStream);
		c_FGR.WriteStartElement("w", "styles", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("xmlns", "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
		c_FGR.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		c_FGR.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		c_FGR.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
		c_FGR.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
		c_FGR.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
		// docDefaults comes first, then the c_KBZ content, then the style list. The fallback
		// styles are written from inside WriteDocDefaults, so they come before the user styles.
		WriteDocDefaults(document);
		if (document.c_KBZ != null)
		{
			document.c_KBZ.WriteTo(c_FGR);
		}
		WriteStyleList(document);
		c_FGR.WriteEndElement();
		// The flush makes all buffered XML reach the stream before it is rewound. Without it the
		// returned part could be cut short.
		c_FGR.Flush();
		// The stream is rewound so that the caller reads from the start.
		memoryStream.Position = 0L;
		c_U7Z = false;
		return memoryStream;
	}

	private void WriteDefaultFontSizes(WordDocument document)
	{
		// A result of zero means the size was not found, and then no sz element is written, so the
		// consumer's own default applies.
		float num = GetDefaultFontSize(document, 3);
		if (num != 0f)
		{
			c_FGR.WriteStartElement("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Open XML gives font sizes in half-points, so a 10.5 pt default becomes "21" and an
			// 11 pt default becomes "22".
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (num * 2f).ToString());
			c_FGR.WriteEndElement();
		}
		num = GetDefaultFontSize(document, 62);
		if (num != 0f)
		{
			c_FGR.WriteStartElement("szCs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (num * 2f).ToString());
			c_FGR.WriteEndElement();
		}
	}

	/// <summary>
	/// The size is read only from the "Default Paragraph Font" style, and only when its character
	/// format reports the given key as set. In every other case, including when that style is
	/// absent, this returns 0.
	/// </summary>
	private float GetDefaultFontSize(WordDocument document, short propertyKey)
	{
		Style style = document.Styles.FindByName("Default Paragraph Font") as Style;
		document.Styles.FindByName("Normal");
		float result = 0f;
		if (style != null && style.CharacterFormat.IsSet(propertyKey))
		{
			result = style.CharacterFormat.FontSize;
		}
		return result;
	}

	private void WriteDocDefaults(WordDocument document)
	{
		c_FGR.WriteStartElement("docDefaults", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteStartElement("rPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// When c_K4W is present it replaces the whole run default, including the font names and
		// sizes below.
		if (document.c_K4W != null)
		{
			WriteRunProperties(document.c_K4W);
		}
		else
		{
			c_FGR.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteStartElement("rFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Font slots that are null or empty are left out, not written as empty attributes.
			if (!string.IsNullOrEmpty(document.c_E5W))
			{
				c_FGR.WriteAttributeString("ascii", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_E5W);
			}
			if (!string.IsNullOrEmpty(document.c_F5W))
			{
				c_FGR.WriteAttributeString("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_F5W);
			}
			if (!string.IsNullOrEmpty(document.c_G5W))
			{
				c_FGR.WriteAttributeString("hAnsi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_G5W);
			}
			if (!string.IsNullOrEmpty(document.DefaultFontName_CS))
			{
				c_FGR.WriteAttributeString("cs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.DefaultFontName_CS);
			}
			c_FGR.WriteEndElement();
			WriteDefaultFontSizes(document);
			c_FGR.WriteEndElement();
		}
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("pPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		if (document.c_J4W != null)
		{
			c_FGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteParagraphProperties(document.c_J4W, null);
			c_FGR.WriteEndElement();
		}
		c_FGR.WriteEndElement();
		// This closes docDefaults. The style elements that follow are siblings of it, not
		// children.
		c_FGR.WriteEndElement();
		// Without a "Normal" style, both the default paragraph style and the default character
		// style are supplied, so there is a default for other styles to base on.
		if (document.Styles.Count == 0 || document.Styles.FindByName("Normal") == null)
		{
			c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "paragraph");
			c_FGR.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
			c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
			c_FGR.WriteEndElement();
			c_FGR.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
			c_FGR.WriteEndElement();
			c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "character");
			c_FGR.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "DefaultParagraphFont");
			c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Default Paragraph Font");
			c_FGR.WriteEndElement();
			c_FGR.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			c_FGR.WriteEndElement();
			c_FGR.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
			c_FGR.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
			c_FGR.WriteEndElement();
		}
		if (!c_PBZ())
		{
			WriteTableNormalStyle();
		}
		// Both spellings are checked, so a user style under either name keeps this fallback from
		// being written.
		if (document.Styles.FindByName("No List") == null && document.Styles.FindByName("NoList") == null)
		{
			WriteNoListStyle();
		}
		if (document.Styles.FindByName("Table Grid") == null && document.Styles.FindByName("TableGrid") == null)
		{
			WriteTableGridStyle();
		}
	}

	private void WriteTableNormalStyle()
	{
		c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
		c_FGR.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");
		c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal Table");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// Widths are in dxa, twentieths of a point.
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// 108 dxa works out to 5.4 pt of left and right cell padding.
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
	}

	private void WriteNoListStyle()
	{
		c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "numbering");
		c_FGR.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "NoList");
		c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "No List");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
	}

	private void WriteTableGridStyle()
	{
		c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
		c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableGrid");
		c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Table Grid");
		c_FGR.WriteEndElement();
		// This relies on a style with id TableNormal existing, either the fallback or a user style
		// written under that id.
		c_FGR.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		// A border sz counts eighths of a point, so 4 draws a 0.5 pt single line.
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("insideH", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteStartElement("insideV", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		c_FGR.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		c_FGR.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		c_FGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
		c_FGR.WriteEndElement();
	}

	private bool IsDefaultStyle(Style style)
	{
		string name = style.Name;
		// Built-in names count as default only when their type matches as well. A paragraph style
		// named "Default Paragraph Font", for instance, is not default by this first rule.
		if (name == "Normal" && style.StyleType == StyleType.ParagraphStyle || (name == "Default Paragraph Font" && style.StyleType == StyleType.CharacterStyle) || ((name == "Table Normal" || name == "Normal Table") && style.StyleType == StyleType.TableStyle) || (name == "No List" && style.c_PXE == c_L7A.D))
		{
			return true;
		}
		// Apart from the names above, a style whose built-in identifier (c_OQW) is 0, Normal's, is also
		// treated as default.
		if (style.c_OQW == 0)
		{
			return true;
		}
		return false;
	}

	private void WriteStyleList(WordDocument document)
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		foreach (Style style in document.Styles)
		{
			if (dictionary.ContainsKey(style.Name))
			{
				// A renamed style is flagged so that WriteStyle marks it customStyle="1" rather than
				// default="1".
				style.c_JAZ = true;
				string name = style.Name;
				// Repeated names get a running suffix. Three styles all named "Heading" come out
				// as "Heading", "Heading_0" and "Heading_1". The count for the original name rises
				// with each repeat.
				string text = style.Name + "_" + dictionary[style.Name].ToString();
				while (dictionary.ContainsKey(text))
				{
					dictionary[name]++;
					text = name + "_" + dictionary[name].ToString();
				}
				style.Rename(text);
				dictionary[name]++;
			}
			WriteStyle(style, document);
			// The name is registered after WriteStyle, so a renamed style is recorded under its
			// new suffixed name.
			dictionary.Add(style.Name, 0);
		}
	}

	private void WriteStyle(Style style, WordDocument document)
	{
		string name = style.Name;
		string text = string.Empty;
		string styleType = string.Empty;
		switch (style.c_PXE)
		{
		case c_L7A.C:
			// Every spelling of the normal table style is skipped here, so this element is never
			// written from the style list.
			if (name == "TableNormal" || name == "Table Normal" || name == "NormalTable" || name == "Normal Table")
			{
				return;
			}
			styleType = "table";
			break;
		case c_L7A.D:
			styleType = "numbering";
			break;
		default:
			// Outside the C and D cases, a c_A1A is treated as a table, a ParagraphStyle as a
			// paragraph, and anything else as a character style.
			styleType = ((!(style is c_A1A)) ? ((style is ParagraphStyle) ? "paragraph" : "character") : "table");
			break;
		}
		c_FGR.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", styleType);
		// customStyle and default exclude each other, and a renamed duplicate always takes customStyle.
		if (style.c_JAZ)
		{
			c_FGR.WriteAttributeString("customStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		}
		else if (IsDefaultStyle(style))
		{
			c_FGR.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		}
		string text2 = name;
		// c_ZSX maps a styleId to a style name. When the name appears as a value, the first key
		// that matches is written as the id. Otherwise the id is the name with its spaces removed.
		Dictionary<string, string> styleIds = c_E7Q.c_ZSX;
		if (styleIds.ContainsValue(name))
		{
			foreach (string key in styleIds.Keys)
			{
				if (styleIds[key] == name)
				{
					c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key);
					break;
				}
			}
		}
		else
		{
			// "Normal Table" becomes "TableNormal" so that it matches the id written by
			// WriteTableNormalStyle and the basedOn value at 465.
			if (text2 == "Normal Table")
			{
				text2 = "TableNormal";
			}
			c_FGR.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text2.Replace(" ", string.Empty));
		}
		c_FGR.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", name);
		c_FGR.WriteEndElement();
		// The base style's id is resolved the same way as this style's own id, so basedOn points
		// at the styleId that was actually written.
		if (style.c_Z3W != null)
		{
			text = style.c_Z3W.Name;
			c_FGR.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			Dictionary<string, string> styleIds2 = c_E7Q.c_ZSX;
			if (styleIds.ContainsValue(text))
			{
				foreach (string key2 in styleIds2.Keys)
				{
					if (styleIds[key2] == text)
					{
						c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key2);
						break;
					}
				}
			}
			else
			{
				if (text == "Normal Table")
				{
					text = "TableNormal";
				}
				c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text.Replace(" ", string.Empty));
			}
			c_FGR.WriteEndElement();
		}
		if (!string.IsNullOrEmpty(style.LinkedStyleName))
		{
			c_FGR.WriteStartElement("link", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The link value only has its spaces removed. It is not looked up in c_ZSX.
			c_FGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style.LinkedStyleName.Replace(" ", string.Empty));
			c_FGR.WriteEndElement();
		}
		if (style.c_W3W)
		{
			c_FGR.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
		}
		if (style.c_X3W)
		{
			c_FGR.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
		}
		if (style.c_V3W)
		{
			c_FGR.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_FGR.WriteEndElement();
		}
		if (style is ParagraphStyle)
		{
			ParagraphStyle paragraphStyle = style as ParagraphStyle;
			c_FGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The style's numbering is written by WriteParagraphProperties at its place among the properties
			// (WriteStyleNumbering).
			numberingStyle = paragraphStyle;
			WriteParagraphProperties(paragraphStyle.ParagraphFormat, null);
			numberingStyle = null;
			c_FGR.WriteEndElement();
			// Character properties follow pPr, in keeping with the rPr-after-pPr order inside a
			// style.
			WriteRunProperties(style.CharacterFormat);
		}
		else if (style is c_A1A)
		{
			WriteTableStyleProperties(style as c_A1A);
		}
		else
		{
			WriteRunProperties(style.CharacterFormat);
		}
		c_FGR.WriteEndElement();
	}

	/// <summary>
	/// A paragraph style's numbering (numPr), which WriteParagraphProperties writes at its place among the style's
	/// paragraph properties.
	/// </summary>
	private void WriteStyleNumbering(ParagraphStyle paragraphStyle)
	{
		// A stored value of zero or more is written as it stands. Otherwise numbering comes
		// from the list format. When c_J7W is set, 0 is written with level -1. A level above 0
		// with no list is written with -1 as the first argument.
		if (paragraphStyle.c_NAZ >= 0)
		{
			c_Y7W(paragraphStyle.c_NAZ, paragraphStyle.c_OAZ);
		}
		else if (paragraphStyle.ListFormat.CurrentListStyle != null || paragraphStyle.ListFormat.c_J7W)
		{
			int num = 0;
			int ilvl = -1;
			if (!paragraphStyle.ListFormat.c_J7W)
			{
				num = c_QAZ(paragraphStyle.ListFormat);
				ilvl = paragraphStyle.ListFormat.ListLevelNumber;
			}
			c_Y7W(num, ilvl);
		}
		else if (paragraphStyle.ListFormat.ListLevelNumber > 0)
		{
			c_Y7W(-1, paragraphStyle.ListFormat.ListLevelNumber);
		}
	}

	private void WriteTableStyleProperties(c_A1A tableStyle)
	{
		// Each property group is written only when its IsDefault flag is false. The conditional
		// entries in ConditionalStyles are always written, in the order the collection gives them.
		if (!tableStyle.c_VCY.IsDefault)
		{
			c_FGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteParagraphProperties(tableStyle.c_VCY, null);
			c_FGR.WriteEndElement();
		}
		if (!tableStyle.CharacterFormat.IsDefault)
		{
			WriteRunProperties(tableStyle.CharacterFormat);
		}
		if (!tableStyle.c_LCY.IsDefault)
		{
			WriteTableStyleTableProperties(tableStyle.c_LCY);
		}
		if (!tableStyle.c_OCY.IsDefault)
		{
			WriteTableStyleRowProperties(tableStyle.c_OCY);
		}
		if (!tableStyle.c_QCY.IsDefault)
		{
			WriteTableStyleCellProperties(tableStyle.c_QCY);
		}
		foreach (KeyValuePair<TableStyleOverrideType, ConditionalTableStyle> entry in tableStyle.ConditionalStyles)
		{
			c_JE0(entry.Key, entry.Value);
		}
	}
}
}
