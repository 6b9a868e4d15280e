/*
 * Builds the WordprocessingML styles part and, for a section, the footnote and endnote property
 * elements, all through the shared XML writer field. WriteStyles opens a fresh MemoryStream and
 * writes the w:styles root with its namespace declarations. It then writes docDefaults and the
 * fallback styles, lets c_KBZ write itself, and finally writes the document's own styles through
 * WriteStyleList and WriteStyle. The writingStyles flag is true only while WriteStyles runs. The
 * numberingStyle field is set only while a paragraph style's pPr is written, so
 * WriteParagraphProperties can place that style's numbering through WriteStyleNumbering. The
 * footnote and endnote writers share WriteValueElement and WriteNumberFormat and emit their
 * children in schema order.
 */
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;
using c_L7A = ComponentPro.Word.StyleKind;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class c_VXA
{
	/// <summary>
	/// Maps the document's footnote or endnote numbering format, chosen by isFootnote, to a numFmt
	/// value. A format outside the five listed cases writes no numFmt at all. Both callers read
	/// section.Document, so every section of one document gets the same format.
	/// </summary>
	private void WriteNumberFormat(Section section, bool isFootnote)
	{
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
		writer.WriteStartElement("footnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// pos, then numFmt, then numStart, then numRestart is the element order the schema gives
		// footnotePr (CT_FtnProps).
		WriteFootnotePosition();
		WriteNumberFormat(section, isFootnote: true);
		WriteValueElement("numStart", section.Document.InitialFootnoteNumber.ToString());
		// Only the page and section restart rules produce numRestart. Any other
		// RestartIndexForFootnotes value leaves the element out.
		if (section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartPage)
		{
			WriteValueElement("numRestart", "eachPage");
		}
		else if (section.Document.RestartIndexForFootnotes == FootnoteNumberingRule.RestartSection)
		{
			WriteValueElement("numRestart", "eachSect");
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes pos with val sectEnd only when the document-wide EndnotePosition is
	/// DisplayEndOfSection; otherwise nothing is written. The position comes from the wordDocument
	/// field, not from the section.
	/// </summary>
	private void WriteEndnotePosition()
	{
		if (wordDocument.EndnotePosition == EndnotePosition.DisplayEndOfSection)
		{
			writer.WriteStartElement("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "sectEnd");
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Writes pos beneathText for BeneathText and hands the end-of-section case to
	/// WriteEndnotePosition. Any other value writes no pos element.
	/// </summary>
	private void WriteFootnotePosition()
	{
		if (wordDocument.FootnotePosition == FootnotePosition.BeneathText)
		{
			writer.WriteStartElement("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "beneathText");
			writer.WriteEndElement();
		}
		else if (wordDocument.FootnotePosition == FootnotePosition.DisplayEndOfSection)
		{
			WriteEndnotePosition();
		}
	}

	/// <summary>
	/// Endnote counterpart of WriteFootnoteProperties, with children in the same pos, numFmt,
	/// numStart order. numRestart is written only for RestartSection.
	/// </summary>
	private void WriteEndnoteProperties(Section section)
	{
		writer.WriteStartElement("endnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		WriteEndnotePosition();
		WriteNumberFormat(section, isFootnote: false);
		WriteValueElement("numStart", section.Document.InitialEndnoteNumber.ToString());
		if (section.Document.RestartIndexForEndnote == EndnoteNumberingRule.RestartSection)
		{
			WriteValueElement("numRestart", "eachSect");
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes one empty element carrying a single val attribute, both in the main WordprocessingML
	/// namespace. For example, WriteValueElement("numStart", "1") gives a numStart element whose
	/// val is "1". numFmt, numStart and numRestart are all written this way.
	/// </summary>
	private void WriteValueElement(string elementName, string value)
	{
		writer.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Order inside the root is docDefaults (with the fallback styles it adds), then whatever c_KBZ
	/// writes, then the document's styles. The stream is created here and handed back unclosed, so
	/// the caller owns it.
	/// </summary>
	internal MemoryStream WriteStyles(WordDocument document)
	{
		writingStyles = true;
		MemoryStream memoryStream = new MemoryStream();
		StartPart(memoryStream);
		// The root declares every prefix the part may use, so child elements written in these
		// namespaces reuse the declared prefixes instead of redeclaring them.
		writer.WriteStartElement("w", "styles", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("xmlns", "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
		writer.WriteAttributeString("xmlns", "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
		writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		writer.WriteAttributeString("xmlns", "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
		writer.WriteAttributeString("xmlns", "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
		writer.WriteAttributeString("xmlns", "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
		WriteDocDefaults(document);
		if (document.c_KBZ != null)
		{
			document.c_KBZ.WriteTo(writer);
		}
		WriteStyleList(document);
		writer.WriteEndElement();
		// Flush pushes the buffered XML into memoryStream. Position is reset to 0 so the caller
		// reads the part from its start.
		writer.Flush();
		memoryStream.Position = 0L;
		writingStyles = false;
		return memoryStream;
	}

	/// <summary>
	/// sz and szCs are in half-points, which is why the size is doubled: 11 pt becomes val "22" and
	/// 10.5 pt becomes "21". A size of 0 means none was found, and the element is skipped.
	/// </summary>
	private void WriteDefaultFontSizes(WordDocument document)
	{
		float num = GetDefaultFontSize(document, 3);
		if (num != 0f)
		{
			writer.WriteStartElement("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (num * 2f).ToString());
			writer.WriteEndElement();
		}
		num = GetDefaultFontSize(document, 62);
		if (num != 0f)
		{
			writer.WriteStartElement("szCs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (num * 2f).ToString());
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Reads the size from the "Default Paragraph Font" style only when its CharacterFormat reports
	/// propertyKey as set. A missing style or an unset key yields 0. Both keys return the same
	/// FontSize value, so sz and szCs come out equal whenever both are set.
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
		writer.WriteStartElement("docDefaults", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteStartElement("rPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		// When c_K4W exists it supplies the whole rPr. Otherwise rPr is assembled from the four
		// default font names and the sizes read from the Default Paragraph Font style.
		if (document.c_K4W != null)
		{
			WriteRunProperties(document.c_K4W);
		}
		else
		{
			writer.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// rFonts is always opened in this branch, so when all four names are null or empty it
			// is written with no attributes.
			writer.WriteStartElement("rFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (!string.IsNullOrEmpty(document.c_E5W))
			{
				writer.WriteAttributeString("ascii", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_E5W);
			}
			if (!string.IsNullOrEmpty(document.c_F5W))
			{
				writer.WriteAttributeString("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_F5W);
			}
			if (!string.IsNullOrEmpty(document.c_G5W))
			{
				writer.WriteAttributeString("hAnsi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.c_G5W);
			}
			if (!string.IsNullOrEmpty(document.DefaultFontName_CS))
			{
				writer.WriteAttributeString("cs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", document.DefaultFontName_CS);
			}
			writer.WriteEndElement();
			WriteDefaultFontSizes(document);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		// pPrDefault is always written; without c_J4W it stays empty.
		writer.WriteStartElement("pPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		if (document.c_J4W != null)
		{
			writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteParagraphProperties(document.c_J4W, null);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
		// These fallbacks come after docDefaults and before the c_KBZ content and the style list.
		// Normal and Default Paragraph Font are added together, and the test checks only for
		// "Normal". A document that has Normal but no Default Paragraph Font therefore gets
		// neither.
		if (document.Styles.Count == 0 || document.Styles.FindByName("Normal") == null)
		{
			writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "paragraph");
			writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
			writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
			writer.WriteEndElement();
			writer.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "character");
			writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "DefaultParagraphFont");
			writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Default Paragraph Font");
			writer.WriteEndElement();
			writer.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			writer.WriteEndElement();
			writer.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
			writer.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		if (!c_PBZ())
		{
			WriteTableNormalStyle();
		}
		// Each lookup tries both the display name and its spaceless form, so a style stored as
		// either "No List" or "NoList" suppresses the fallback. The same holds for Table Grid
		// below.
		if (document.Styles.FindByName("No List") == null && document.Styles.FindByName("NoList") == null)
		{
			WriteNoListStyle();
		}
		if (document.Styles.FindByName("Table Grid") == null && document.Styles.FindByName("TableGrid") == null)
		{
			WriteTableGridStyle();
		}
	}

	/// <summary>
	/// Writes TableNormal as the default table style, with zero indent and cell margins of 0 at top
	/// and bottom and 108 at left and right. dxa units are twentieths of a point, so 108 is 5.4 pt.
	/// It is written only when c_PBZ() is false, and WriteStyle skips C-kind document styles with
	/// this name.
	/// </summary>
	private void WriteTableNormalStyle()
	{
		writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
		writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");
		writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal Table");
		writer.WriteEndElement();
		writer.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
		writer.WriteEndElement();
		writer.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteEndElement();
		writer.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteEndElement();
		writer.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteEndElement();
		writer.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes NoList as the default numbering style. It carries only name, uiPriority 99,
	/// semiHidden and unhideWhenUsed, and no properties.
	/// </summary>
	private void WriteNoListStyle()
	{
		writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "numbering");
		writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "NoList");
		writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "No List");
		writer.WriteEndElement();
		writer.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
		writer.WriteEndElement();
		writer.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteEndElement();
		writer.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes Table Grid, based on TableNormal, with single black borders on all four sides and on
	/// both inside lines. Border sz is in eighths of a point, so 4 gives a half-point line. It
	/// carries no default attribute.
	/// </summary>
	private void WriteTableGridStyle()
	{
		writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
		writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableGrid");
		writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Table Grid");
		writer.WriteEndElement();
		writer.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");
		writer.WriteEndElement();
		writer.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
		writer.WriteEndElement();
		writer.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteStartElement("insideH", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteStartElement("insideV", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
		writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
		writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
		writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Decides whether WriteStyle marks a style default="1". The name test pairs each name with a
	/// style type or kind, so a character style named "Normal" does not pass that test. WriteStyle
	/// asks only when the style was not flagged as a renamed duplicate.
	/// </summary>
	private bool IsDefaultStyle(Style style)
	{
		string name = style.Name;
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

	/// <summary>
	/// Writes every style in collection order while keeping names unique. The dictionary maps each
	/// written name to the next suffix number to try. With three styles named "A", the second
	/// becomes "A_0" and the third "A_1", and dictionary["A"] ends at 2. A candidate already taken,
	/// such as a style literally named "A_0", is skipped by the loop.
	/// </summary>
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
				// name keeps the original name, so the counter advances under it while candidates
				// are tried.
				string name = style.Name;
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
			// The name added is the final, unique one. Because the loop above rejected every taken
			// candidate, Add never meets an existing key here.
			dictionary.Add(style.Name, 0);
		}
	}

	/// <summary>
	/// Writes one style element. Its type comes from kinds C and D first, then from the runtime
	/// class. The children follow the schema's order for a style: name, basedOn, link, semiHidden,
	/// unhideWhenUsed, qFormat, then the property groups.
	/// </summary>
	private void WriteStyle(Style style, WordDocument document)
	{
		string name = style.Name;
		string text = string.Empty;
		string styleType = string.Empty;
		switch (style.c_PXE)
		{
		case c_L7A.C:
			// A C-kind style with any of these four spellings is not written by this method. The
			// part's TableNormal comes only from WriteTableNormalStyle.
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
		writer.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", styleType);
		// customStyle and default exclude each other, and a renamed duplicate always takes customStyle.
		if (style.c_JAZ)
		{
			writer.WriteAttributeString("customStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		}
		else if (IsDefaultStyle(style))
		{
			writer.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
		}
		string text2 = name;
		// NameMap maps a styleId to a style name. When the name appears as a value, the first key
		// that matches is written as the id. Otherwise the id is the name with its spaces removed.
		Dictionary<string, string> styleIds = wordDocument.NameMap;
		if (styleIds.ContainsValue(name))
		{
			foreach (string key in styleIds.Keys)
			{
				if (styleIds[key] == name)
				{
					writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key);
					break;
				}
			}
		}
		else
		{
			// For example, "Heading 1" with no NameMap entry gives styleId "Heading1". "Normal
			// Table" is special-cased to "TableNormal" rather than "NormalTable".
			if (text2 == "Normal Table")
			{
				text2 = "TableNormal";
			}
			writer.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text2.Replace(" ", string.Empty));
		}
		writer.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", name);
		writer.WriteEndElement();
		// basedOn turns the parent style's name into an id through the same NameMap lookup and
		// spaceless fallback that produced the parent's own styleId.
		if (style.c_Z3W != null)
		{
			text = style.c_Z3W.Name;
			writer.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			Dictionary<string, string> styleIds2 = wordDocument.NameMap;
			if (styleIds.ContainsValue(text))
			{
				foreach (string key2 in styleIds2.Keys)
				{
					if (styleIds[key2] == text)
					{
						writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key2);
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
				writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text.Replace(" ", string.Empty));
			}
			writer.WriteEndElement();
		}
		if (!string.IsNullOrEmpty(style.LinkedStyleName))
		{
			writer.WriteStartElement("link", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The link value only has its spaces removed. It is not looked up in NameMap.
			writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", style.LinkedStyleName.Replace(" ", string.Empty));
			writer.WriteEndElement();
		}
		// Each of these three flags writes its empty element only when true.
		if (style.c_W3W)
		{
			writer.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
		}
		if (style.c_X3W)
		{
			writer.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
		}
		if (style.c_V3W)
		{
			writer.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			writer.WriteEndElement();
		}
		// Paragraph styles write pPr then rPr, and table styles write their own groups. Every
		// other style writes only rPr.
		if (style is ParagraphStyle)
		{
			ParagraphStyle paragraphStyle = style as ParagraphStyle;
			writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The style's numbering is written by WriteParagraphProperties at its place among the properties
			// (WriteStyleNumbering).
			numberingStyle = paragraphStyle;
			WriteParagraphProperties(paragraphStyle.ParagraphFormat, null);
			// numberingStyle is cleared right after, so it is non-null only while this style's pPr
			// is being written.
			numberingStyle = null;
			writer.WriteEndElement();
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
		writer.WriteEndElement();
	}

	/// <summary>
	/// A paragraph style's numbering (numPr), which WriteParagraphProperties writes at its place among the style's
	/// paragraph properties.
	/// </summary>
	private void WriteStyleNumbering(ParagraphStyle paragraphStyle)
	{
		// A non-negative c_NAZ takes precedence and is passed together with c_OAZ. Otherwise, a
		// list style or the c_J7W flag leads to a c_Y7W call: with 0 and -1 when c_J7W is set, or
		// with c_QAZ's result and ListLevelNumber when it is not. A bare level above 0 is passed
		// with -1, and when no case applies nothing is written.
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

	/// <summary>
	/// Groups go out in the order paragraph, run, table, row, cell, followed by one c_JE0 call per
	/// conditional entry.
	/// </summary>
	private void WriteTableStyleProperties(c_A1A tableStyle)
	{
		// Each property group is written only when its IsDefault flag is false. The conditional
		// entries in ConditionalStyles are always written, in the order the collection gives them.
		if (!tableStyle.c_VCY.IsDefault)
		{
			writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteParagraphProperties(tableStyle.c_VCY, null);
			writer.WriteEndElement();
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
