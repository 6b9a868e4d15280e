using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
internal partial class WordWriter
{
	private void WritePFormat(ParagraphFormat pFormat, Paragraph paragraph)
	{
		// The cell paragraph mark is written once, then the flag is cleared so later paragraphs in
		// the cell skip it.
		if (paragraph != null && paragraph.IsInCell && c_E8Z)
		{
			c_E8Z = false;
			WriteCellParaMark(paragraph);
		}
		WriteParaRevision(paragraph);
		WriteTabulationForParagraph(pFormat, 20);
		WritePTabs(pFormat.Tabs);
		ParagraphStyle paragraphStyle = null;
		if (paragraph != null)
		{
			paragraphStyle = paragraph.GetStyle();
			// "Normal" is the default paragraph style, so no pStyle is written for it.
			if (paragraphStyle != null && paragraphStyle.Name != "Normal")
			{
				c_VGR.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
				Dictionary<string, string> styleWithID = c_U7Q.documentStyles;
				// documentStyles maps style ID to display name. The ID of the first entry with a
				// matching name is written. Unmapped names fall back to the name with its spaces
				// removed.
				if (styleWithID.ContainsValue(paragraphStyle.Name))
				{
					foreach (string key in styleWithID.Keys)
					{
						if (styleWithID[key] == paragraphStyle.Name)
						{
							c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key);
							break;
						}
					}
				}
				else
				{
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", paragraphStyle.Name.Replace(" ", string.Empty));
				}
				c_VGR.WriteEndElement();
			}
			WriteParagraphBreakFormat(paragraph.ParagraphBreakFormat);
		}
		if (pFormat.ContainsKey(12))
		{
			c_VGR.WriteStartElement("pageBreakBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// The element alone means true, so val="0" is only added when the stored value is
			// false.
			if (!pFormat.PageBreakBefore)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			}
			c_VGR.WriteEndElement();
		}
		if (pFormat.ContainsKey(6) && pFormat.Keep)
		{
			c_VGR.WriteStartElement("keepLines", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteEndElement();
		}
		if (Isframe(pFormat))
		{
			WriteFrame(pFormat);
		}
		// Outline levels are only written in the range 0 to 8. After the byte cast, any other
		// stored value wraps past 8 and is skipped.
		if (pFormat.ContainsKey(56) && (byte)(int)pFormat.OutlineLevel >= 0 && (byte)(int)pFormat.OutlineLevel < 9)
		{
			c_VGR.WriteStartElement("outlineLvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ((byte)(int)pFormat.OutlineLevel).ToString());
			c_VGR.WriteEndElement();
		}
		if (pFormat.ContainsKey(10) && pFormat.KeepFollow)
		{
			c_VGR.WriteStartElement("keepNext", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteEndElement();
		}
		if (pFormat.ContainsKey(31))
		{
			c_VGR.WriteStartElement("bidi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (!pFormat.Bidi)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pFormat.Bidi.ToString().ToLower());
			}
			c_VGR.WriteEndElement();
		}
		if (pFormat.ContainsKey(0))
		{
			c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// In a right-to-left paragraph, left and right alignment are swapped. Center and
			// justify stay as they are.
			if (!IsParagraphBackward(paragraphStyle, pFormat))
			{
				if (pFormat.HorizontalAlignment == HorizontalAlignment.Left)
				{
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
				}
				else if (pFormat.HorizontalAlignment == HorizontalAlignment.Center)
				{
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
				}
				else if (pFormat.HorizontalAlignment == HorizontalAlignment.Right)
				{
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
				}
				else if (pFormat.HorizontalAlignment == HorizontalAlignment.Justify)
				{
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "both");
				}
			}
			else if (pFormat.HorizontalAlignment == HorizontalAlignment.Left)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
			}
			else if (pFormat.HorizontalAlignment == HorizontalAlignment.Center)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
			}
			else if (pFormat.HorizontalAlignment == HorizontalAlignment.Right)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
			}
			else if (pFormat.HorizontalAlignment == HorizontalAlignment.Justify)
			{
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "both");
			}
			c_VGR.WriteEndElement();
		}
		else if (pFormat.ListFormat != null && pFormat.ListFormat.ilfo.ContainsKey(9313))
		{
			// ListFormat is already known to be non-null here, so ibstList is always the value
			// used.
			byte flags = ((pFormat.ListFormat == null) ? ((byte)2) : pFormat.ListFormat.ibstList);
			TextAlign textAlign = (TextAlign)pFormat.ListFormat.ilfo.whyList(9313, flags);
			if (textAlign != TextAlign.unknown)
			{
				if (textAlign == TextAlign.Center)
				{
					c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
				}
				else if (textAlign == TextAlign.Left)
				{
					c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
				}
				else if (textAlign == TextAlign.Right)
				{
					c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
					c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
				}
				c_VGR.WriteEndElement();
			}
		}
		if (pFormat.ContainsKey(2) || pFormat.ContainsKey(3) || pFormat.ContainsKey(5))
		{
			c_VGR.WriteStartElement("ind", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			if (pFormat.ContainsKey(2))
			{
				// Points are multiplied by 20 to give twips, so 1.5 points becomes 30.
				c_VGR.WriteAttributeString("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(pFormat.LeftIndent * 20f));
			}
			if (pFormat.ContainsKey(3))
			{
				c_VGR.WriteAttributeString("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(pFormat.RightIndent * 20f));
			}
			if (pFormat.ContainsKey(5))
			{
				c_VGR.WriteAttributeString("firstLine", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(pFormat.FirstLineIndent * 20f));
			}
			c_VGR.WriteEndElement();
		}
		if (pFormat.mIsAutoModified && pFormat.ContainsKey(71))
		{
			c_VGR.WriteStartElement("contextualSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteEndElement();
		}
		// The spacing element is always written, even when it has no attributes.
		c_VGR.WriteStartElement("spacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		if (pFormat.ContainsKey(8))
		{
			c_VGR.WriteAttributeString("before", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(pFormat.BeforeSpacing * 20f));
		}
		if (pFormat.ContainsKey(54))
		{
			if (pFormat.SpaceBeforeAuto)
			{
				c_VGR.WriteAttributeString("beforeAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
			else
			{
				c_VGR.WriteAttributeString("beforeAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			}
		}
		if (pFormat.ContainsKey(9))
		{
			c_VGR.WriteAttributeString("after", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(pFormat.AfterSpacing * 20f));
		}
		if (pFormat.ContainsKey(55))
		{
			if (pFormat.SpaceAfterAuto)
			{
				c_VGR.WriteAttributeString("afterAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
			else
			{
				c_VGR.WriteAttributeString("afterAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
			}
		}
		if (pFormat.ContainsKey(52))
		{
			// LineSpacing can be stored negative, so only its magnitude is written. The rule goes
			// in lineRule.
			c_VGR.WriteAttributeString("line", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit((float)Math.Abs(pFormat.LineSpacing) * 20f));
			switch (pFormat.LineSpacingRule)
			{
			case LineSpacingRule.AtLeast:
				c_VGR.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "atLeast");
				break;
			case LineSpacingRule.Exactly:
				c_VGR.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "exact");
				break;
			default:
				c_VGR.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
				break;
			}
		}
		c_VGR.WriteEndElement();
		if (pFormat.HasBackColor())
		{
			c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// Color.Empty means no fill is set, and it is written as "auto".
			if (pFormat.BackColor != Color.Empty)
			{
				c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToRGB(pFormat.BackColor));
			}
			else
			{
				c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
			}
			if (pFormat.ShadingColor != Color.Empty)
			{
				c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToRGB(pFormat.ShadingColor));
			}
			else
			{
				c_VGR.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
			}
			string pattern = GetPattern(pFormat.TextureStyle);
			c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pattern);
			c_VGR.WriteEndElement();
		}
		// Widow control is on by default, so only an explicit false is written.
		if (pFormat.ContainsKey(11) && !pFormat.WidowControl)
		{
			c_VGR.WriteStartElement("widowControl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "false");
			c_VGR.WriteEndElement();
		}
		if (pFormat.mChanged)
		{
			WriteChangeStart("pPrChange");
			// The change record holds an empty pPr, so the earlier formatting is recorded as
			// empty.
			c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteEndElement();
			c_VGR.WriteEndElement();
		}
		WriteParaMarkRev(pFormat);
	}

	private bool Isframe(ParagraphFormat rpap)
	{
		// Any of keys 72, 73 or 74 makes the paragraph a frame.
		if (rpap.ContainsKey(72) || rpap.ContainsKey(73) || rpap.ContainsKey(74))
		{
			return true;
		}
		return false;
	}

	private void WriteFrame(ParagraphFormat rpap)
	{
		c_VGR.WriteStartElement("framePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		if (rpap.ContainsKey(72))
		{
			FrameVertAnchor frameVertAnchor = (FrameVertAnchor)rpap.XAnchor;
			c_VGR.WriteAttributeString("w", "vAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", frameVertAnchor.ToString().ToLower());
			string value = null;
			// A SizeLimit of zero means the horizontal anchor is "text". Any other value is cast
			// to FrameHorzAnchor.
			if (rpap.SizeLimit == 0)
			{
				value = "text";
			}
			else
			{
				FrameHorzAnchor frameHorzAnchor = (FrameHorzAnchor)rpap.SizeLimit;
				value = frameHorzAnchor.ToString().ToLower();
			}
			c_VGR.WriteAttributeString("w", "hAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
		}
		if (rpap.ContainsKey(73))
		{
			// A negative PageLimit is an alignment code and a positive one is an absolute x
			// position. Zero falls back to xAlign="left".
			if (rpap.PageLimit < 0)
			{
				PageNumberAlignment pageNumberAlignment = (PageNumberAlignment)rpap.PageLimit;
				c_VGR.WriteAttributeString("w", "xAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pageNumberAlignment.ToString().ToLower());
			}
			else if (rpap.PageLimit > 0)
			{
				c_VGR.WriteAttributeString("w", "x", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(rpap.PageLimit));
			}
			else
			{
				c_VGR.WriteAttributeString("w", "xAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
			}
		}
		if (rpap.ContainsKey(74))
		{
			// A FrameY of zero is written as yAlign="inline" instead of a position.
			if (rpap.FrameY != 0)
			{
				c_VGR.WriteAttributeString("w", "y", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(rpap.FrameY));
			}
			else
			{
				c_VGR.WriteAttributeString("w", "yAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "inline");
			}
		}
		if (rpap.WrapAround)
		{
			c_VGR.WriteAttributeString("wrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "around");
			// With wrap around, a zero x or y is written as 1 to give an explicit position.
			if (rpap.FrameY == 0)
			{
				c_VGR.WriteAttributeString("y", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
			if (rpap.PageLimit == 0)
			{
				c_VGR.WriteAttributeString("x", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
			}
		}
		c_VGR.WriteEndElement();
	}

	private void WritePListLevel(ListFormat listFormat)
	{
		string text = null;
		if (listFormat.CurrentListStyle.MultiLevel && listFormat._listLevel != null)
		{
			text = listFormat._listLevel.StyleName;
		}
		int listId = RetrieveListId(listFormat);
		// Lists without a multilevel style name, or with an overridden list, register only their
		// list ID and level.
		if (text == null || listFormat._listLevel.ParagraphFormat.OverriddenList)
		{
			AddStyleListId(listId, listFormat.ListLevelNumber);
			return;
		}
		WordDocument document = listFormat._listLevel.Document;
		ParagraphStyle paragraphStyle = document.Styles.FindByName(text, StyleType.ParagraphStyle) as ParagraphStyle;
		// The style is linked only once: -1 means the style has no numbering yet. After linking,
		// later calls leave it alone.
		if (paragraphStyle._numPrListID == -1)
		{
			ListStyle listStyle = listFormat._listLevel.Document.ListStyles.FindByName(listFormat.CustomStyleName);
			paragraphStyle._numPrListID = listId;
			// The level is only recorded for lists that have more than one level.
			if (listStyle.Levels.Count > 1)
			{
				paragraphStyle._numPrListLevel = listFormat.ListLevelNumber;
			}
			// The link style name has its spaces removed, to match the form used for style IDs.
			text = text.Replace(" ", "");
			listStyle.Levels[listFormat.ListLevelNumber]._linkStyle = text;
		}
	}

	private void WriteRowFormat(RowFormat format, Table table)
	{
		WriteTableStyle(format);
		if (table != null)
		{
			WriteTableLook(table);
		}
		if (format.WrapTextAround)
		{
			WriteFloatPosition(format.Positioning);
		}
		// float.MinValue means no table indent is set, and then no tblInd element is written.
		if (format.TableIndent != float.MinValue)
		{
			c_VGR.WriteStartElement("tblInd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			int num = 0;
			// An explicit indent wins. Without one, the indent comes from left indent plus left
			// padding, and a left border wider than half a point is added too. For example, 0 + 1
			// + 5.4 points gives 128 twips.
			if (format.HasKey(107) || format.TableIndent != 0f)
			{
				num = (int)Math.Round(format.TableIndent * 20f);
			}
			else if (format.Borders.Left.LineWidth > 0.5f)
			{
				num = (int)Math.Round((format.LeftIndent + format.Borders.Left.LineWidth + format.Paddings.Left) * 20f);
			}
			else
			{
				num = (int)Math.Round((format.LeftIndent + format.Paddings.Left) * 20f);
			}
			c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", num.ToString());
			c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			c_VGR.WriteEndElement();
		}
		c_VGR.WriteStartElement("tblBorders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		WriteBorders(format.Borders, 8);
		c_VGR.WriteEndElement();
		if (format.BackColor != Color.Empty || format.TextureStyle != TextureStyle.TextureNone)
		{
			c_VGR.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// A white fill is written as "auto", not as an explicit colour.
			if (format.BackColor.Name == "ffffff")
			{
				c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
			}
			else if (format.BackColor != Color.Empty)
			{
				c_VGR.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ColorToRGB(format.BackColor));
			}
			string pattern = GetPattern(format.TextureStyle);
			c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", pattern);
			c_VGR.WriteEndElement();
		}
		if (format.CellSpacing > 0f)
		{
			c_VGR.WriteStartElement("tblCellSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ConvertUnit(format.CellSpacing * 20f));
			c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
			c_VGR.WriteEndElement();
		}
		if (format.Bidi)
		{
			c_VGR.WriteStartElement("bidiVisual", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteEndElement();
			c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			// In a right-to-left table, visual right and left swap, so Right maps to "left" and
			// the default maps to "right".
			switch (format.HorizontalAlignment)
			{
			case RowAlignment.Right:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
				break;
			case RowAlignment.Center:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
				break;
			default:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
				break;
			}
			c_VGR.WriteEndElement();
		}
		else
		{
			c_VGR.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			switch (format.HorizontalAlignment)
			{
			case RowAlignment.Right:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
				break;
			case RowAlignment.Center:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
				break;
			default:
				c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
				break;
			}
			c_VGR.WriteEndElement();
		}
		// A fixed layout is only written for a non-autoresized table whose preferred width is auto
		// with the value 100.
		if (!format.IsAutoResized && format.PreferredWidth == 100f && format.PreferredWidthType == PreferredWidthType.Auto)
		{
			c_VGR.WriteStartElement("tblLayout", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			c_VGR.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "fixed");
			c_VGR.WriteEndElement();
		}
		WriteParaMarkRev(format);
		if (!format.Paddings.IsPaddingEmpty || format.ContainsKey(3))
		{
			c_VGR.WriteStartElement("tblCellMar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			WriteCellMargins(format.Paddings);
			c_VGR.WriteEndElement();
		}
		if (format._laidDown != null && format._laidDown._revision != null)
		{
			WriteChangeStart("tblPrExChange");
			// The nested call passes a null table, so no tblLook is written inside the change
			// record.
			WriteRowFormat(format._laidDown._revFormat, null);
			c_VGR.WriteEndElement();
		}
		// c_RNY is raised around the nested call so the clone's own WriteRowFormat cannot open
		// another tblPrChange and recurse without end.
		if (format._ownerBase != null && format._ownerBase is Table && (format._ownerBase as Table).rowFormatClone != null && !c_RNY)
		{
			c_RNY = true;
			WriteChangeStart("tblPrChange");
			WriteRowFormat((format._ownerBase as Table).rowPosition.rowFormatClone, null);
			c_VGR.WriteEndElement();
			c_RNY = false;
		}
		if (format._laidDown != null && format._laidDown._auditr != null)
		{
			Table auditr = format._laidDown._auditr;
			if (auditr.IsDeleteRevision)
			{
				WriteChangeStart("del");
				c_VGR.WriteEndElement();
			}
			else if (auditr.IsInsertRevision)
			{
				WriteChangeStart("ins");
				c_VGR.WriteEndElement();
			}
		}
		// Row-level ins/del marks are only written when this format belongs to a TableRow;
		// table-owned formats stop here.
		if (format._ownerBase == null || !(format._ownerBase is TableRow))
		{
			return;
		}
		TableRow tableRow = format._ownerBase as TableRow;
		if (tableRow._tableRowDelete)
		{
			WriteChangeStart("del");
			c_VGR.WriteEndElement();
		}
		else if (tableRow._tableRowInsert)
		{
			WriteChangeStart("ins");
			c_VGR.WriteEndElement();
		}
	}

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
	private void WriteTableStyle(RowFormat format)
	{
		Table table = null;
		if (format._ownerBase != null && format._ownerBase is Table)
		{
			table = format._ownerBase as Table;
			// A default-format table with non-empty clone padding and no style name writes no
			// tblStyle at all.
			if (table.tableFormat._isDefaultFormat && !table.tableFormat.rowFormatClone.IsPaddingEmpty && string.IsNullOrEmpty(table.tableFormat.StyleName))
			{
				return;
			}
		}
		// "TableGrid" is used when neither the table nor the row's table supplies a style name.
		string text = "TableGrid";
		if (table != null)
		{
			if (!string.IsNullOrEmpty(table.tableFormat.StyleName))
			{
				text = (format._ownerBase as Table).tableFormat.StyleName;
			}
		}
		else if (format._ownerBase is TableRow && (format._ownerBase as TableRow).auditrTable != null)
		{
			string styleName = (format._ownerBase as TableRow).auditrTable.tableFormat.StyleName;
			if ((format._ownerBase as TableRow).auditrTable.StyleName != null)
			{
				// A style name found in the document style map is replaced by its ID. If it is
				// missing, the result is an empty string, and that empty value is still written.
				styleName = GetDocumentStyle((format._ownerBase as TableRow).auditrTable.StyleName);
			}
			if (styleName != null)
			{
				text = styleName;
			}
		}
		c_VGR.WriteStartElement("tblStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text);
		c_VGR.WriteEndElement();
	}
#endif

	private string GetDocumentStyle(string styleName)
	{
		// The empty string is returned when no style has this display name.
		string result = "";
		foreach (KeyValuePair<string, string> item in c_U7Q.documentStyles)
		{
			if (item.Value == styleName)
			{
				result = item.Key;
				break;
			}
		}
		return result;
	}

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
	private void WriteTableLook(Table table)
	{
		string text = "0";
		string text2 = "0";
		string text3 = "0";
		string text4 = "0";
		string text5 = "0";
		string text6 = "0";
		if (table._isFirstRow)
		{
			text = "1";
		}
		if (table._isLastRow)
		{
			text2 = "1";
		}
		if (table._isFirstColumn)
		{
			text3 = "1";
		}
		if (table._isLastColumn)
		{
			text4 = "1";
		}
		// Banding is stored as "on" but the markup flags are "noHBand"/"noVBand", so the sense is
		// inverted here.
		if (!table._isBandedRows)
		{
			text5 = "1";
		}
		if (!table._isBandedColumns)
		{
			text6 = "1";
		}
		// Look flags packed as bits, highest first: noVBand, noHBand, lastColumn, firstColumn,
		// lastRow, firstRow, then five zero bits. With only firstRow and noVBand set, "100001" +
		// "00000" is 0x420, padded to "0420".
		string text7 = text6 + text5 + text4 + text3 + text2 + text + "00000";
		// PadLeft keeps the hex value at least four digits, so a table with no flags set still
		// writes "0000".
		text7 = $"{Convert.ToInt64(text7, 2):X}".PadLeft(4, '0');
		c_VGR.WriteStartElement("tblLook", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
		c_VGR.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text7);
		c_VGR.WriteAttributeString("w", "firstRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text);
		c_VGR.WriteAttributeString("w", "lastRow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text2);
		c_VGR.WriteAttributeString("w", "firstColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text3);
		c_VGR.WriteAttributeString("w", "lastColumn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text4);
		c_VGR.WriteAttributeString("w", "noHBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text5);
		c_VGR.WriteAttributeString("w", "noVBand", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", text6);
		c_VGR.WriteEndElement();
	}
#endif
}
}
