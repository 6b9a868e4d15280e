/*
 * Writes the style part of a WordprocessingML document through the shared _XmlWriter: the document
 * defaults, fallback built-in styles, and the run and paragraph property blocks used by styles and
 * paragraphs. WriteAttribute drives the styles section, filling rPrDefault and pPrDefault from the
 * document's stored formats when present. It then adds fixed Normal, Normal Table, No List and
 * Table Grid definitions only when the document's own style collection lacks them.
 * WriteCharacterFormat and WriteParagraphFormat map format objects to rPr and pPr children,
 * emitting only properties whose keys are present. Every method writes start and end elements in
 * strict pairs on the same writer, so the writer's current position is the shared state between
 * calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

namespace ComponentPro.Word
{
	internal partial class WordWriter
	{
		/// <summary>
		/// Write all style attributes.
		/// </summary>
		private void WriteAttribute()
		{
			// docDefaults holds the run defaults and the paragraph defaults in that order; both
			// wrappers are always written, even when one of them ends up empty.
			_XmlWriter.WriteStartElement("docDefaults", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			//Save document character format.
			_XmlWriter.WriteStartElement("rPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// WriteCharacterFormat opens and closes its own rPr element, so this branch writes no
			// rPr wrapper of its own. The else branch has to build one by hand.
			if (this._WordDocument.EncapsulatedData != null)
			{
				this.WriteCharacterFormat(this._WordDocument.EncapsulatedData);
			}
			else
			{
				// Fallback defaults come from the document-level font names and sizes when there
				// is no stored default character format.
				_XmlWriter.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteStartElement("rFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Each font attribute is written only when its name is non-empty, so rFonts may be
				// an empty element when no document font names are set.
				if (!string.IsNullOrEmpty(_WordDocument.FontName)) _XmlWriter.WriteAttributeString("ascii", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", _WordDocument.FontName);
				if (!string.IsNullOrEmpty(_WordDocument.FontNameFE)) _XmlWriter.WriteAttributeString("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", _WordDocument.FontNameFE);
				if (!string.IsNullOrEmpty(_WordDocument.FontNameAnsi)) _XmlWriter.WriteAttributeString("hAnsi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", _WordDocument.FontNameAnsi);
				if (!string.IsNullOrEmpty(_WordDocument.FontNameBi)) _XmlWriter.WriteAttributeString("cs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", _WordDocument.FontNameBi);
				_XmlWriter.WriteEndElement();

				//Font size
				float fontsize = GetDefaultFontSize(_WordDocument, 3);
				// A returned size of 0 means no default is known, and the element is skipped.
				// Otherwise sz is in half-points, so a default of 11 is written as "22" and 10.5
				// as "21".
				if (fontsize != 0)
				{
					_XmlWriter.WriteStartElement("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (fontsize * 2).ToString());
					_XmlWriter.WriteEndElement();
				}

				// The same lookup with a different key gives the size written as szCs, using the
				// same zero check and the same doubling.
				fontsize = GetDefaultFontSize(_WordDocument, 62);
				if (fontsize != 0)
				{
					_XmlWriter.WriteStartElement("szCs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (fontsize * 2).ToString());
					_XmlWriter.WriteEndElement();
				}

				_XmlWriter.WriteEndElement(); // end rPr.
			}
			_XmlWriter.WriteEndElement();// End rPrDefault.

			//Save document paragraph format.
			_XmlWriter.WriteStartElement("pPrDefault", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Unlike WriteCharacterFormat, WriteParagraphFormat writes only the children of pPr,
			// so the caller wraps it in pPr here. When there is no stored paragraph default,
			// pPrDefault is left empty.
			if (this._WordDocument.EncapsulatedData1 != null)
			{
				_XmlWriter.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Passing a null paragraph skips everything that depends on a real paragraph: the
				// pStyle reference, the cell format, the paragraph-mark run properties and the
				// embedded section properties.
				WriteParagraphFormat(this._WordDocument.EncapsulatedData1, (Paragraph)null);
				_XmlWriter.WriteEndElement();
			}

			_XmlWriter.WriteEndElement();//End pPrDefault
			_XmlWriter.WriteEndElement();//End docDefaults

			// The fallback style elements written below come after this call in the output, so it
			// has to run before them.
			this.WriteLatentStyleStartElement();

			// The fixed Normal definitions are added when the collection is empty or has no style
			// named "Normal". WriteNormalStyle also writes the Default Paragraph Font character
			// style.
			if (_WordDocument.Styles.Count == 0 || _WordDocument.Styles.FindByName("Normal") == null) WriteNormalStyle();//w:style:styleId="Normal";w:style:name="Normal".
			// The fallback table style is written only when HasTableStyle reports none. Its
			// styleId "TableNormal" is what the Table Grid fallback below refers to as its base.
			if (!this.HasTableStyle()) WriteNormalTableStyle();//w:style:type="table";w:style:styleId="TableNormal";w:style:name="Normal Table".

			// Both spellings are checked, with and without the space, so a document that stores
			// either form does not get a second No List definition.
			if (_WordDocument.Styles.FindByName("No List") == null && _WordDocument.Styles.FindByName("NoList") == null) WriteNoListStyle();//w:style:type="numbering";w:style:default="1";w:style:styleId="NoList";w:style:name="No List".
			// Checked under both spellings, like No List. Table Grid is written last so that its
			// basedOn reference follows any TableNormal definition written above.
			if (_WordDocument.Styles.FindByName("Table Grid") == null && _WordDocument.Styles.FindByName("TableGrid") == null) WriteTableGridStyle();//w:style:type="table";w:style:styleId="TableGrid";w:style:name="Table Grid".
		}

		/// <summary>
		/// Writes a fixed table style with id "TableGrid": no left indent and single thin black
		/// lines on all four outer edges and on both inside directions.
		/// </summary>
		private void WriteTableGridStyle()
		{
			_XmlWriter.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
			_XmlWriter.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableGrid");
			_XmlWriter.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Table Grid");
			_XmlWriter.WriteEndElement();

			//Save base style name.
			_XmlWriter.WriteStartElement("basedOn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The base is given by styleId, not by display name, so it must match the styleId
			// written by WriteNormalTableStyle ("TableNormal") and not its name "Normal Table".
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");
			_XmlWriter.WriteEndElement();

			//Table Properties
			_XmlWriter.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			//Indent from left margin.
			_XmlWriter.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// dxa means twentieths of a point, so "0" here puts the table flush with the left
			// margin.
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			//Table borders setting:w:style:tblPr:tblBorders:top/left/bottom/right/insideH/insideV
			_XmlWriter.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			//w:tblBorders:top
			_XmlWriter.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The six border elements that follow all share these values. Border sz is in eighths
			// of a point, so "4" is a half-point line, and space "0" leaves no gap between border
			// and text.
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();

			//w:tblBorders:left
			_XmlWriter.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();

			//w:tblBorders:bottom
			_XmlWriter.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();

			//w:tblBorders:right
			_XmlWriter.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();

			//w:tblBorders:insideH
			_XmlWriter.WriteStartElement("insideH", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();

			//w:tblBorders:insideV
			_XmlWriter.WriteStartElement("insideV", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "single");
			_XmlWriter.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "4");
			_XmlWriter.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "000000");
			_XmlWriter.WriteEndElement();
			_XmlWriter.WriteEndElement();//End w:style:tblPr:tblBorders

			_XmlWriter.WriteEndElement();//End w:style:tblPr
			_XmlWriter.WriteEndElement();//End w:style
		}

		/// <summary>
		/// Writes the default numbering style "NoList". default="1" marks it as the style used for
		/// numbering when nothing else is chosen.
		/// </summary>
		private void WriteNoListStyle()
		{
			//No List
			_XmlWriter.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "numbering");
			_XmlWriter.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			_XmlWriter.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "NoList");
			_XmlWriter.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "No List");
			_XmlWriter.WriteEndElement();
			// Priority 99 together with semiHidden and unhideWhenUsed keeps the style out of the
			// normal style list until it is actually used.
			_XmlWriter.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
			_XmlWriter.WriteEndElement();
			_XmlWriter.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();
			_XmlWriter.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();
			_XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the default table style "TableNormal": hidden until used, quick-format flagged,
		/// no left indent, and cell margins set only on the left and right.
		/// </summary>
		private void WriteNormalTableStyle()
		{
			//w:style
			_XmlWriter.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "table");
			_XmlWriter.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			_XmlWriter.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "TableNormal");

			//w:name
			_XmlWriter.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal Table");
			_XmlWriter.WriteEndElement();	//w:name

			//w:uiPriority
			_XmlWriter.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "99");
			_XmlWriter.WriteEndElement();	//w:uiPriority

			//w:semiHidden
			_XmlWriter.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();	//w:semiHidden

			//w:unhideWhenUsed
			_XmlWriter.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();	//w:unhideWhenUsed

			//w:qFormat
			_XmlWriter.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();	//w:qFormat

			//Table Properties
			_XmlWriter.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			//Indent from left margin.
			_XmlWriter.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			//Table cel's margin
			_XmlWriter.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			//w:tblCellMar:top
			_XmlWriter.WriteStartElement("top", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			//w:tblCellMar:left
			_XmlWriter.WriteStartElement("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Left and right cell margins are 108 dxa, that is 108 / 20 = 5.4 pt. The top and
			// bottom margins around this block are 0.
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			//w:tblCellMar:bottom
			_XmlWriter.WriteStartElement("bottom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			//w:tblCellMar:right
			_XmlWriter.WriteStartElement("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "108");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			_XmlWriter.WriteEndElement();

			_XmlWriter.WriteEndElement();//End w:style:tblPr:tblCellMar
			_XmlWriter.WriteEndElement();//End w:style:tblPr
			_XmlWriter.WriteEndElement();//End w:style
		}

		/// <summary>
		/// Writes two default styles in sequence: the "Normal" paragraph style and the
		/// "DefaultParagraphFont" character style. Each is a separate w:style element, and each has
		/// default="1" within its own type.
		/// </summary>
		private void WriteNormalStyle()
		{
			//w:style:TYPE
			_XmlWriter.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "paragraph");

			//w:style:default
			_XmlWriter.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");

			//w:style:styleId
			_XmlWriter.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");

			//w:name
			_XmlWriter.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
			_XmlWriter.WriteEndElement();

			//w:qFormat
			_XmlWriter.WriteStartElement("qFormat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();

			// Closes the Normal paragraph style before the character style opens. Without this,
			// the second style would be nested inside the first.
			_XmlWriter.WriteEndElement();

			//w:style:TYPE
			_XmlWriter.WriteStartElement("w", "style", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "character");

			//w:style:default
			_XmlWriter.WriteAttributeString("default", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");

			//w:style:styleId
			_XmlWriter.WriteAttributeString("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "DefaultParagraphFont");

			//w:name
			_XmlWriter.WriteStartElement("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Default Paragraph Font");
			_XmlWriter.WriteEndElement();

			//w:uiPriority
			_XmlWriter.WriteStartElement("uiPriority", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			_XmlWriter.WriteEndElement();

			//w:semiHidden
			_XmlWriter.WriteStartElement("semiHidden", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();

			//w:unhideWhenUsed
			_XmlWriter.WriteStartElement("unhideWhenUsed", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			_XmlWriter.WriteEndElement();

			_XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes a complete rPr element for one character format. Each property is emitted only
		/// when the format reports its key as set, so an empty format still produces an empty rPr.
		/// The children appear in the same order as the checks below, so moving a block changes the
		/// element order in the output.
		/// </summary>
		private void WriteCharacterFormat(CharacterFormat charFormat)
		{
			_XmlWriter.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (!string.IsNullOrEmpty(charFormat.CharStyleName))
			{
				string charStyleName = charFormat.CharStyleName;
				Dictionary<string, string> listBuildInStyle = this._WordDocument.ListBuildInStyle;
				// ListBuildInStyle maps style ids to names. When the format's style name appears
				// as a value, the first key found with that value is used as the id. Otherwise the
				// name itself is kept.
				if (listBuildInStyle.ContainsValue(charFormat.CharStyleName))
				{
					foreach (string styleId in listBuildInStyle.Keys)
					{
						if (listBuildInStyle[styleId] == charFormat.CharStyleName)
						{
							charStyleName = styleId;
							break;
						}
					}
				}
				_XmlWriter.WriteStartElement("rStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Spaces are stripped after the lookup in either case, so a name "My Char Style"
				// with no dictionary entry becomes "MyCharStyle".
				_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charStyleName.Replace(" ", string.Empty));
				_XmlWriter.WriteEndElement();
			}

			// Once HasFontName accepts the format, all four attributes are written. The
			// complex-script attribute cs takes the FontName property.
			if (this.HasFontName(charFormat))
			{
				_XmlWriter.WriteStartElement("rFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteAttributeString("ascii", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charFormat.FontNameAscii);
				_XmlWriter.WriteAttributeString("hAnsi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charFormat.FontNameAnsi);
				_XmlWriter.WriteAttributeString("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charFormat.FontNameFE);
				_XmlWriter.WriteAttributeString("cs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", charFormat.FontName);
				_XmlWriter.WriteEndElement();
			}
			// This one check uses HasKey rather than HasValue. Every check below uses HasValue.
			if (charFormat.HasKey(99))
			{
				WriteOffOnElement(99, "cs", charFormat);
			}
			// Each on/off property goes through WriteOffOnElement with its key and element name,
			// so the writing of explicit true and false states is handled in one place.
			if (charFormat.HasValue(4))
			{
				WriteOffOnElement(4, "b", charFormat);
			}
			if (charFormat.HasValue(59))
			{
				WriteOffOnElement(59, "bCs", charFormat);
			}
			if (charFormat.HasValue(5))
			{
				WriteOffOnElement(5, "i", charFormat);
			}
			if (charFormat.HasValue(60))
			{
				WriteOffOnElement(60, "iCs", charFormat);
			}

			if (charFormat.HasValue(54))
			{
				WriteOffOnElement(54, "caps", charFormat);
			}
			if (charFormat.HasValue(55))
			{
				WriteOffOnElement(55, "smallCaps", charFormat);
			}
			if (charFormat.HasValue(6))
			{
				WriteOffOnElement(6, "strike", charFormat);
			}
			if (charFormat.HasValue(14))
			{
				WriteOffOnElement(14, "dstrike", charFormat);
			}
			if (charFormat.HasValue(71))
			{
				WriteOffOnElement(71, "outline", charFormat);
			}
			if (charFormat.HasValue(50))
			{
				WriteOffOnElement(50, "shadow", charFormat);
			}
			if (charFormat.HasValue(51))
			{
				WriteOffOnElement(51, "emboss", charFormat);
			}
			if (charFormat.HasValue(52))
			{
				WriteOffOnElement(52, "imprint", charFormat);
			}
			if (charFormat.HasValue(79))
			{
				WriteOffOnElement(79, "noProof", charFormat);
			}
			if (charFormat.HasValue(53))
			{
				WriteOffOnElement(53, "vanish", charFormat);
			}

			//Text Color
			if (charFormat.HasValue(1) || charFormat.HasValue(89))
			{
				_XmlWriter.WriteStartElement("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Either of two keys triggers the color element. An empty TextColor is written as
				// "auto"; any other color goes through ColorToHex.
				if (charFormat.TextColor == Color.Empty)
				{
					_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				}
				else
				{
					_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(charFormat.TextColor));
				}
				_XmlWriter.WriteEndElement();
			}

			//character space
			if (charFormat.HasValue(18))
			{
				_XmlWriter.WriteStartElement("spacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// spacing is in twentieths of a point, so a CharacterSpacing of 1.5 becomes 30
				// before ConvertToWords formats it.
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertToWords(charFormat.CharacterSpacing * 20));
				_XmlWriter.WriteEndElement();
			}

			if (charFormat.HasValue(17))
			{
				_XmlWriter.WriteStartElement("position", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Position is written in half-points, so a 3 pt raise is written as 6 and a
				// negative value lowers the run.
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertToWords(charFormat.Position * 2));
				_XmlWriter.WriteEndElement();
			}

			if (charFormat.HasValue(3))
			{
				_XmlWriter.WriteStartElement("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Font sizes are doubled into half-points, for example 12 becomes 24. The szCs
				// block below does the same with FontSizeBidi.
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertToWords(charFormat.FontSize * 2));
				_XmlWriter.WriteEndElement();
			}

			if (charFormat.HasValue(62))
			{
				_XmlWriter.WriteStartElement("szCs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertToWords(charFormat.FontSizeBidi * 2));
				_XmlWriter.WriteEndElement();
			}

			//Text highlight color
			if (charFormat.HasValue(63))
			{
				// A highlight is written only for a non-empty color that is either a known named
				// color or exactly ARGB (0, 0x80, 0x80, 0x80). Any other color produces no
				// highlight element, because ConvertColorToName turns the color into the name that
				// is written.
				if (charFormat.HighlightColor != Color.Empty)
				{
					//set text highlight color
					if (charFormat.HighlightColor.IsKnownColor || charFormat.HighlightColor == Color.FromArgb(0, 0x80, 0x80, 0x80))
					{
						_XmlWriter.WriteStartElement("highlight", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertColorToName(charFormat.HighlightColor));
						_XmlWriter.WriteEndElement();
					}
				}
			}

			//Underline style
			if (charFormat.HasValue(7))
			{
				_XmlWriter.WriteStartElement("u", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// The underline enum is turned into the attribute text by
				// ConvertUnderlineStyleToString.
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnderlineStyleToString(charFormat.UnderlineStyle));
				_XmlWriter.WriteEndElement();
			}

			//Border
			this.WriteElementBorder(charFormat.Border, "bdr", 0x14);

			//Shading
			if (charFormat.HasValue(9) || charFormat.HasValue(100) || charFormat.HasValue(80) || charFormat.HasValue(101))
			{
				// Any one of the four shading-related keys is enough. WriteShading then writes a
				// complete shd element from the format's fields, not just the part whose key is
				// set.
				this.WriteShading(charFormat);
			}

			//Subscript style
			if (charFormat.HasValue(10))
			{
				_XmlWriter.WriteStartElement("vertAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Any value other than SubScript or SuperScript, whatever enum members exist, is
				// written as "baseline".
				switch (charFormat.SubSuperScript)
				{
					case SubSuperScript.SubScript:
						_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "subscript");
						break;
					case SubSuperScript.SuperScript:
						_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "superscript");
						break;
					default:
						_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "baseline");
						break;
				}
				_XmlWriter.WriteEndElement();
			}

			if (charFormat.HasValue(58))
			{
				WriteOffOnElement(58, "rtl", charFormat);
			}

			if (charFormat.HasValue(73) || charFormat.HasValue(74))
			{
				// Either of two keys leads to WriteKern. That method reads what it needs from the
				// format itself.
				this.WriteKern(charFormat);
			}

			if (charFormat.IsFormatChanged)
			{
				// A changed format adds revision markup through WriteRunPropertiesChange. This
				// happens inside rPr, after all current properties, and before rPr closes.
				this.WriteRunPropertiesChange(charFormat);
			}

			// Closes the rPr opened at the start of the method. Callers rely on this, since they
			// write no rPr wrapper of their own.
			this._XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes one shd element. val comes from GetPercentValue, and the color and fill
		/// attributes fall back to "auto" when their colors are Color.Empty.
		/// </summary>
		private void WriteShading(CharacterFormat charFormat)
		{
			_XmlWriter.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The pattern is taken from the m_TCMShd field, and the pattern color from
			// m_TCMShadeColor below.
			_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetPercentValue(charFormat.m_TCMShd));

			//Foreground color for cascade.
			if (charFormat.m_TCMShadeColor != Color.Empty)
			{
				_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(charFormat.m_TCMShadeColor));
			}
			else
			{
				_XmlWriter.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
			}

			//Background-color for cascade.
			if (charFormat.TextBackgroundColor != Color.Empty)
			{
				_XmlWriter.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToHex(charFormat.TextBackgroundColor));
			}
			else
			{
				_XmlWriter.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
			}
			_XmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Writes the children of a pPr element for a paragraph format. The caller must already
		/// have opened pPr and must close it afterwards. par may be null, as it is for document
		/// defaults; then the parts that need a paragraph are skipped and WriteTabs gets a null
		/// style.
		/// </summary>
		private void WriteParagraphFormat(ParagraphFormat paragraphFormat, Paragraph par)
		{
			ParagraphStyle pStyle = null;
			if (par != null)
			{
				pStyle = par.GetStyle();
				if (pStyle != null)
				{
					// The Normal style gets no pStyle reference, since paragraphs without one fall
					// back to the default paragraph style.
					if (pStyle.Name != "Normal")
					{
						//<w:pStyle w:val="a3">
						_XmlWriter.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						Dictionary<string, string> listBuildInStyle = this._WordDocument.ListBuildInStyle;
						// A name found among the dictionary values is written as its key exactly
						// as stored. Only names not in the dictionary have their spaces removed,
						// so "Body Copy" becomes "BodyCopy".
						if (listBuildInStyle.ContainsValue(pStyle.Name))
						{
							foreach (string key in listBuildInStyle.Keys)
							{
								if (listBuildInStyle[key] == pStyle.Name)
								{
									_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key);
									break;
								}
							}
						}
						else
						{
							_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pStyle.Name.Replace(" ", string.Empty));
						}
						_XmlWriter.WriteEndElement();
					}
				}
			}

			if (par != null && par.IsInCell && _WriteTableStyle)
			{
				// The flag is cleared before the cell format is written, so only the first in-cell
				// paragraph seen while the flag is set gets WriteParagraphCellFormat.
				_WriteTableStyle = false;
				this.WriteParagraphCellFormat(par);
			}

			// keepNext is written only when its key is set and the value is true. A false value
			// writes nothing, unlike keepLines and pageBreakBefore below.
			if (paragraphFormat.HasValue(10) && paragraphFormat.KeepFollow)
			{
				//<w:keepNext/>
				_XmlWriter.WriteStartElement("keepNext", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteEndElement();
			}

			if (paragraphFormat.HasValue(6))
			{
				//<w:keepLines/>
				_XmlWriter.WriteStartElement("keepLines", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// A bare keepLines means on, so an explicitly false setting is written with
				// val="0" and not left out. pageBreakBefore below follows the same pattern.
				if (!paragraphFormat.Keep)
				{
					_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
				}
				_XmlWriter.WriteEndElement();
			}

			if (paragraphFormat.HasValue(12))
			{
				//<w:pageBreakBefore/>
				_XmlWriter.WriteStartElement("pageBreakBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				if (!paragraphFormat.PageBreakBefore)
				{
					_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
				}
				_XmlWriter.WriteEndElement();
			}

			if (this.HasParagrphBorders(paragraphFormat))
			{
				//<w:pBdr>
				this.WriteElementBorders(paragraphFormat);
			}

			// widowControl is written only to turn it off, as val="false"; a set true value emits
			// nothing.
			if (paragraphFormat.HasValue(11) && !paragraphFormat.WidowControl)
			{
				_XmlWriter.WriteStartElement("widowControl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "false");
				_XmlWriter.WriteEndElement();// End w:widowControl
			}

			//List format.
			this.WriteListFormat(par);
			//Add indentation style.
			this.WriteElementInd(paragraphFormat, 20);

			//Paragraph spacing
			this.WriteParagraphSpace(paragraphFormat);

			//save background color
			this.WriteParagraphBackgroundColor(paragraphFormat);

			//Read Right to Left from setting.
			if (paragraphFormat.HasValue(31))
			{
				//<w:bidi/>
				_XmlWriter.WriteStartElement("bidi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				//<w:bidi w:val="false"/>
				if (!paragraphFormat.Bidi)
				{
					// Only reached when Bidi is false, so this always writes "false". A true value
					// leaves the bare bidi element, which means on.
					_XmlWriter.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", paragraphFormat.Bidi.ToString().ToLower());
				}
				_XmlWriter.WriteEndElement();
			}

			//Text alignment.
			this.WriteTextAlignment(paragraphFormat);

			//Keep Around.
			this.WriteKeepAlignment(paragraphFormat);

			// Don't add space between paragraphs of the same style.
			if (paragraphFormat.NoSpaceBetweenParagraphsOfSameStyle && paragraphFormat.HasValue(71))
			{
				//<w:contextualSpacing/>
				_XmlWriter.WriteStartElement("contextualSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				_XmlWriter.WriteEndElement();
			}

			// pStyle is passed so WriteTabs can take the paragraph's style into account. It is
			// null when par is null, when the paragraph has no style, or when the style was found
			// but not written because it is Normal.
			this.WriteTabs(paragraphFormat, pStyle);

			//Output line.
			if (paragraphFormat.HasValue(56) && (byte)paragraphFormat.OutlineLevel >= 0 && (byte)paragraphFormat.OutlineLevel < 9)
			{
				//<w:outlineLvl>
				_XmlWriter.WriteStartElement("outlineLvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				// Only levels 0 through 8 after the byte cast are written. A value that casts to 9
				// or more produces no outlineLvl element.
				_XmlWriter.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ((byte)paragraphFormat.OutlineLevel).ToString());
				_XmlWriter.WriteEndElement();
			}

			// The paragraph mark's own run properties go in as a nested rPr inside pPr, through
			// the same WriteCharacterFormat used for runs.
			if (par != null)
			{
				//Paragraph last character format.
				this.WriteCharacterFormat(par.ParagraphBreakFormat);
			}

			// Section properties are embedded in a paragraph only for the last paragraph of a body
			// that is not a header or footer. The body must belong to a section that has a
			// following section, so that paragraph ends its section.
			if (par != null && par.NextSibling == null && par.OwnerBody != null && !(par.OwnerBody is HeaderFooter))
			{
				Section sec = par.OwnerBody.Owner as Section;
				if (sec != null && sec.NextSibling != null)
				{
					// After TrimSpecialChar, text that still contains a carriage return skips the
					// embedded sectPr.
					string paraText = TrimSpecialChar(par.Text);
					if (sec != null && !paraText.Contains("\r"))
					{
						//w:sectPr.
						this.WriteSectionPropertyInParagraph(sec);
					}
				}
			}

			// For a changed paragraph format, an empty pPr is written inside the change element.
			// The last WriteEndElement closes the element that StartTrackChange starts, so these
			// three calls must stay together.
			if (paragraphFormat.IsFormatChanged)
			{
				this.StartTrackChange("pPrChange");
				//<w:pPr></w:pPr>
				this._XmlWriter.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				this._XmlWriter.WriteEndElement();
				this._XmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Post-increment returns the current counter before advancing it. If _TrackChangeId is 5,
		/// the call returns "5" and leaves 6, so each call within one writer gets the next number.
		/// </summary>
		private string GetTrackChangeID()
		{
			return (_TrackChangeId++).ToString();
		}
	}
}
