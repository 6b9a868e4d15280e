/*
 * Writes pieces of a WordprocessingML package through the shared XmlWriter field `writer`. The
 * paragraph and run helpers write into whatever stream `writer` currently targets: revision marks,
 * alignment, indentation, spacing, tabs, shading, borders, list links, frames, languages and
 * on/off properties. WriteContentType and WriteRelationships each point `writer` at a fresh
 * MemoryStream, build one package part ([Content_Types].xml or _rels/.rels) and pass the finished
 * stream to saveHelper.AddPart. Most paragraph helpers write an element only when the format holds
 * the matching keys, so unset properties stay inherited. WriteRevisionStart leaves its element
 * open, so whoever calls it must close it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LocaleIDs = ComponentPro.Word.c_TDB;
namespace ComponentPro.Word
{
    #region Saver

    /// <summary>
    /// Describes the saver of the Opc package.
    /// </summary>
    internal partial class Saver
    {
        /// <summary>
        /// Writes the start of an insert or delete revision element when the item is a revision.
        /// </summary>
        private bool WriteRevision(ParagraphItem item)
        {
            // Insertion is checked before deletion, so an item flagged as both gets only an "ins"
            // element. A true result tells the caller that an element is now open and must be
            // closed after the item's content.
            if (item.IsInsertRevision)
            {
                WriteRevisionStart("ins");
                return true;
            }
            if (item.IsDeleteRevision)
            {
                WriteRevisionStart("del");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the start of a revision element with its id and author.
        /// </summary>
        private void WriteRevisionStart(string tagName)
        {
            // The element is left open on purpose; attributes and child content from the caller go
            // inside it.
            writer.WriteStartElement(tagName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // A new id comes from GetRevisionId on every call, so each revision element gets its
            // own value from that helper.
            writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetRevisionId());
            // When the document has no built-in properties object, the author attribute is still
            // written but holds an empty string.
            string author = wordDoc.BuiltinDocumentProperties != null ? wordDoc.BuiltinDocumentProperties.Author : string.Empty;
            writer.WriteAttributeString("author", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", author);
        }

        /// <summary>
        /// Writes the changed run properties.
        /// </summary>
        private void WriteCharacterFormatChange(CharacterFormat format)
        {
            // rPrChange is opened through WriteRevisionStart, so it carries the same id and author
            // attributes as ins/del elements.
            WriteRevisionStart("rPrChange");
            writer.WriteStartElement("rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // WriteLanguage always opens a lang element, so it is only called when key 73 or key
            // 74 is present; otherwise an empty lang element would be written.
            if (format.HasKey(73) || format.HasKey(74))
            {
                WriteLanguage(format);
            }
            // Closes rPr first and then rPrChange, the reverse of the order they were opened.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the paragraph alignment.
        /// </summary>
        private void WriteParagraphAlignment(ParagraphFormat format, ParagraphStyle style)
        {
            // Without key 0, no jc element is written and the paragraph keeps the alignment it
            // inherits.
            if (format.HasKey(0))
            {
                writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // In left-to-right paragraphs the alignment maps directly, and any value other
                // than Center, Right or Justify becomes "left". In bidi paragraphs Left and Right
                // swap: Left is written as "right" and Right as "left", while Center and Justify
                // keep their names.
                if (!IsBidi(style, format))
                {
                    if (format.HorizontalAlignment == HorizontalAlignment.Center)
                    {
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                    }
                    else if (format.HorizontalAlignment == HorizontalAlignment.Right)
                    {
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                    }
                    else if (format.HorizontalAlignment == HorizontalAlignment.Justify)
                    {
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "both");
                    }
                    else
                    {
                        writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                    }
                }
                else if (format.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                }
                else if (format.HorizontalAlignment == HorizontalAlignment.Center)
                {
                    writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                }
                else if (format.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    // Bidi case: a Right alignment is stored as "left", mirroring the
                    // Left-to-"right" swap above.
                    writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                }
                else if (format.HorizontalAlignment == HorizontalAlignment.Justify)
                {
                    writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "both");
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the paragraph indentation.
        /// </summary>
        private void WriteParagraphIndentation(ParagraphFormat format)
        {
            // The ind element is written only when at least one of keys 2, 3 or 5 is present. Each
            // attribute is then gated by its own key, so sides that are not set stay inherited.
            if (format.HasKey(2) || format.HasKey(3) || format.HasKey(5))
            {
                writer.WriteStartElement("ind", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (format.HasKey(2))
                {
                    // Point values are multiplied by 20 to get twentieths of a point. For example,
                    // a LeftIndent of 36 becomes 720.
                    writer.WriteAttributeString("left", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.LeftIndent * 20f));
                }
                if (format.HasKey(3))
                {
                    writer.WriteAttributeString("right", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.RightIndent * 20f));
                }
                if (format.HasKey(5))
                {
                    // The first-line indent is scaled by 20 in the same way as the left and right
                    // indents.
                    writer.WriteAttributeString("firstLine", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.FirstLineIndent * 20f));
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the paragraph spacing.
        /// </summary>
        private void WriteParagraphSpacing(ParagraphFormat format)
        {
            // The spacing element is opened without any check. A format with none of keys 8, 54, 9
            // or 52 therefore still produces an empty spacing element.
            writer.WriteStartElement("spacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (format.HasKey(8))
            {
                // The space before is scaled by 20, like the indents: 6 becomes 120.
                writer.WriteAttributeString("before", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.BeforeSpacing * 20f));
            }
            // When key 54 is present, the auto flag is always written as "1" or "0". An explicit
            // "0" can then switch off an auto setting that would otherwise be inherited.
            if (format.HasKey(54))
            {
                if (format.SpaceBeforeAuto)
                {
                    writer.WriteAttributeString("beforeAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
                }
                else
                {
                    writer.WriteAttributeString("beforeAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                }
            }
            if (format.HasKey(9))
            {
                writer.WriteAttributeString("after", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.AfterSpacing * 20f));
            }
            // Key 55 controls the after-auto flag the same way key 54 controls the before-auto
            // flag.
            if (format.HasKey(55))
            {
                if (format.SpaceAfterAuto)
                {
                    writer.WriteAttributeString("afterAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
                }
                else
                {
                    writer.WriteAttributeString("afterAutospacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                }
            }
            if (format.HasKey(52))
            {
                // Math.Abs drops the sign before scaling, so a LineSpacing of -12 and one of 12
                // both give "240". The rule attribute carries the meaning: AtLeast gives
                // "atLeast", Exactly gives "exact", and any other rule gives "auto".
                writer.WriteAttributeString("line", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(Math.Abs(format.LineSpacing) * 20f));
                switch (format.LineSpacingRule)
                {
                    case LineSpacingRule.AtLeast:
                        writer.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "atLeast");
                        break;
                    case LineSpacingRule.Exactly:
                        writer.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "exact");
                        break;
                    default:
                        writer.WriteAttributeString("lineRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                        break;
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the paragraph tabs.
        /// </summary>
        private void WriteParagraphTabs(ParagraphFormat format)
        {
            // An empty tab collection writes no tabs container at all, instead of an empty one.
            if (format.Tabs.Count > 0)
            {
                writer.WriteStartElement("tabs", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                foreach (Tab tab in format.Tabs)
                {
                    WriteTab(tab);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a tab stop.
        /// </summary>
        private void WriteTab(Tab tab)
        {
            int position = 0;
            writer.WriteStartElement("tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // A stop with Position 0 and a nonzero DeletePosition is written as a cleared stop.
            // Its pos is DeletePosition rounded as it is, without the 20x scaling, and val is
            // "clear".
            if (tab.Position == 0f && tab.DeletePosition != 0f)
            {
                position = (int)Math.Round(tab.DeletePosition);
                writer.WriteAttributeString("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", position.ToString());
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "clear");
            }
            else
            {
                // A normal stop's position is scaled by 20 and then rounded: 72.5 becomes 1450,
                // and 0.04 becomes 0.8, which rounds to 1.
                position = (int)Math.Round(tab.Position * 20f);
                writer.WriteAttributeString("pos", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", position.ToString());
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTabJustification(tab.Justification));
            }
            // The leader attribute is left out for NoLeader, so only real leaders are written.
            if (tab.TabLeader != TabLeader.NoLeader)
            {
                writer.WriteAttributeString("leader", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetTabLeader(tab.TabLeader));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the paragraph shading.
        /// </summary>
        private void WriteParagraphShading(ParagraphFormat format)
        {
            // The fill and color attributes each fall back to "auto" when their Color is Empty.
            // The val attribute always comes from GetTextureStyle.
            if (format.HasShading())
            {
                writer.WriteStartElement("shd", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (format.BackColor != System.Drawing.Color.Empty)
                {
                    writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColorString(format.BackColor));
                }
                else
                {
                    writer.WriteAttributeString("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                if (format.ShadingColor != System.Drawing.Color.Empty)
                {
                    writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColorString(format.ShadingColor));
                }
                else
                {
                    writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                string texture = GetTextureStyle(format.TextureStyle);
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", texture);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the paragraph borders.
        /// </summary>
        private void WriteParagraphBorders(ParagraphFormat format, int widthMultiplier)
        {
            // A border collection still at its defaults writes no pBdr. Each side is written when
            // either of its two keys is present, and WriteBorder may still decide to write nothing
            // for that side.
            if (!format.Borders.IsDefault)
            {
                BorderCollection borders = format.Borders;
                writer.WriteStartElement("pBdr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                if (format.HasKey(59) || format.HasKey(63))
                {
                    WriteBorder(borders.Top, "top", widthMultiplier);
                }
                if (format.HasKey(57) || format.HasKey(61))
                {
                    WriteBorder(borders.Left, "left", widthMultiplier);
                }
                if (format.HasKey(60) || format.HasKey(64))
                {
                    WriteBorder(borders.Bottom, "bottom", widthMultiplier);
                }
                if (format.HasKey(58) || format.HasKey(62))
                {
                    WriteBorder(borders.Right, "right", widthMultiplier);
                }
                // The Horizontal border is written as "between" (key 66) and the Vertical border
                // as "bar" (key 67).
                if (format.HasKey(66))
                {
                    WriteBorder(borders.Horizontal, "between", widthMultiplier);
                }
                if (format.HasKey(67))
                {
                    WriteBorder(borders.Vertical, "bar", widthMultiplier);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the list format of a paragraph.
        /// </summary>
        private void WriteParagraphListFormat(Paragraph paragraph)
        {
            // A null paragraph writes nothing, so callers without a paragraph can pass null.
            if (paragraph == null)
            {
                return;
            }
            // A real list type wins and returns right away. Only a paragraph with no list type
            // whose ListFormat reports IsEmptyList asks WriteListNumbering for list 0 at level 0.
            if (paragraph.ListFormat.ListType != ListType.NoList)
            {
                WriteListFormat(paragraph.ListFormat);
                return;
            }
            if (paragraph.ListFormat.IsEmptyList)
            {
                WriteListNumbering(0, 0);
            }
        }

        /// <summary>
        /// Writes the list numbering or links the list to the paragraph style.
        /// </summary>
        private void WriteListFormat(ListFormat listFormat)
        {
            // A style name is taken only when the current list style has a style link and the
            // format has an owner paragraph. Otherwise styleName stays null and the numbering
            // branch below is used.
            string styleName = null;
            if (listFormat.CurrentListStyle.HasStyleLink && listFormat.OwnerParagraph != null)
            {
                styleName = listFormat.OwnerParagraph.StyleName;
            }
            // GetListId runs before the branch, so both paths use the same id.
            int listId = GetListId(listFormat);
            // On the style-linked path nothing is written to the writer. The link is recorded on
            // the paragraph style (ListIndex and ListLevel) and on the list level
            // (ParagraphStyleName). A paragraph whose format sets IsListIgnored falls through to
            // direct numbering.
            if (styleName != null && !listFormat.OwnerParagraph.ParagraphFormat.IsListIgnored)
            {
                WordDocument document = listFormat.OwnerParagraph.Document;
                ParagraphStyle style = document.Styles.FindByName(styleName, StyleType.ParagraphStyle) as ParagraphStyle;
                // A ListIndex of -1 marks a style that is not yet linked. Only the first paragraph
                // of that style sets the link; later paragraphs with the same style change nothing
                // and write nothing.
                if (style.ListIndex == -1)
                {
                    ListStyle listStyle = listFormat.OwnerParagraph.Document.ListStyles.FindByName(listFormat.CustomStyleName);
                    style.ListIndex = listId;
                    // ListLevel is stored on the style only when the list style has more than one
                    // level.
                    if (listStyle.Levels.Count > 1)
                    {
                        style.ListLevel = listFormat.ListLevelNumber;
                    }
                    // Spaces are removed before the name is stored on the level, so "Heading 1" is
                    // recorded as "Heading1".
                    styleName = styleName.Replace(" ", "");
                    listStyle.Levels[listFormat.ListLevelNumber].ParagraphStyleName = styleName;
                }
            }
            else
            {
                WriteListNumbering(listId, listFormat.ListLevelNumber);
            }
        }

        /// <summary>
        /// Writes the text frame properties of a paragraph.
        /// </summary>
        private void WriteFrameProperties(ParagraphFormat format)
        {
            // framePr is always opened. Its attributes depend on keys 72, 73 and 74 and on
            // FrameWrapAround.
            writer.WriteStartElement("framePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Key 72 controls both anchors. vAnchor is the FrameVertAnchor enum name in lower
            // case. hAnchor is "text" when FrameHorizontalAnchor is 0, and otherwise the
            // lower-case FrameHorzAnchor name.
            if (format.HasKey(72))
            {
                FrameVertAnchor verticalAnchor = (FrameVertAnchor)format.FrameVerticalAnchor;
                writer.WriteAttributeString("w", "vAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", verticalAnchor.ToString().ToLower());
                string horizontalAnchorName = null;
                if (format.FrameHorizontalAnchor == 0)
                {
                    horizontalAnchorName = "text";
                }
                else
                {
                    FrameHorzAnchor horizontalAnchor = (FrameHorzAnchor)format.FrameHorizontalAnchor;
                    horizontalAnchorName = horizontalAnchor.ToString().ToLower();
                }
                writer.WriteAttributeString("w", "hAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", horizontalAnchorName);
            }
            if (format.HasKey(73))
            {
                // The sign of FrameX picks the attribute. A negative value is cast to
                // PageNumberAlignment and written as a lower-case xAlign name. A positive value is
                // written as an absolute x. Zero becomes xAlign "left".
                if (format.FrameX < 0)
                {
                    PageNumberAlignment alignment = (PageNumberAlignment)format.FrameX;
                    writer.WriteAttributeString("w", "xAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", alignment.ToString().ToLower());
                }
                else if (format.FrameX > 0)
                {
                    writer.WriteAttributeString("w", "x", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.FrameX));
                }
                else
                {
                    writer.WriteAttributeString("w", "xAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                }
            }
            if (format.HasKey(74))
            {
                // A nonzero FrameY is written as an absolute y. Zero becomes yAlign "inline".
                if (format.FrameY != 0)
                {
                    writer.WriteAttributeString("w", "y", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", FloatToString(format.FrameY));
                }
                else
                {
                    writer.WriteAttributeString("w", "yAlign", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "inline");
                }
            }
            // With wrap-around set, a coordinate that is 0 is also written as an x or y of "1".
            // These checks do not look at keys 73 or 74.
            if (format.FrameWrapAround)
            {
                writer.WriteAttributeString("wrap", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "around");
                if (format.FrameY == 0)
                {
                    writer.WriteAttributeString("y", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
                }
                if (format.FrameX == 0)
                {
                    writer.WriteAttributeString("x", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a border element.
        /// </summary>
        private void WriteBorder(Border border, string tagName, int widthMultiplier)
        {
            // The width is the line width times the caller's multiplier, truncated toward zero:
            // 0.75 times 8 gives 6, and 0.6 times 8 gives 4.8, which becomes 4.
            BorderStyle style = border.BorderType;
            int width = (int)(border.LineWidth * widthMultiplier);
            float space = border.Space;
            // Because && binds tighter than ||, nothing is written in two cases: a None style on a
            // non-default border, or a Cleared style on a default border.
            if (style == BorderStyle.None && !border.IsDefault || style == BorderStyle.Cleared && border.IsDefault)
            {
                return;
            }
            // A Cleared style on a non-default border is written as val "nil" with no size, space
            // or color.
            if (style == BorderStyle.Cleared)
            {
                writer.WriteStartElement(tagName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "nil");
                writer.WriteEndElement();
                return;
            }
            writer.WriteStartElement(tagName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetBorderStyle(style));
            if (style != BorderStyle.Cleared)
            {
                writer.WriteAttributeString("sz", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", width.ToString());
                // space is written as Border.Space without any scaling, unlike sz, which uses the
                // multiplied width.
                writer.WriteAttributeString("space", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", space.ToString());
                // Both an empty color and black are written as "auto". Any other color goes
                // through GetColorString.
                if (border.Color.IsEmpty || border.Color == System.Drawing.Color.Black)
                {
                    writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
                }
                else
                {
                    writer.WriteAttributeString("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", GetColorString(border.Color));
                }
                // shadow is written only when it is set; otherwise the attribute is left out.
                if (border.Shadow)
                {
                    writer.WriteAttributeString("shadow", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "on");
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the run languages.
        /// </summary>
        private void WriteLanguage(CharacterFormat format)
        {
            // lang is always opened, so callers check keys 73 and 74 before calling; otherwise an
            // empty element is written.
            writer.WriteStartElement("lang", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (format.HasKey(73))
            {
                // The locale id is cast to the LocaleIDs enum, and the member name, with
                // underscores turned into hyphens, becomes the language tag; a member named like
                // xx_YY gives "xx-YY". A value with no matching member turns into its decimal
                // digits, as Enum.ToString does.
                string language = ((LocaleIDs)format.LocaleIdASCII).ToString().Replace('_', '-');
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", language);
            }
            if (format.HasKey(74))
            {
                // The East Asian locale goes through the same enum-name conversion, written to the
                // eastAsia attribute.
                string eastAsiaLanguage = ((LocaleIDs)format.LocaleIdFarEast).ToString().Replace('_', '-');
                writer.WriteAttributeString("w", "eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", eastAsiaLanguage);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an on/off run property.
        /// </summary>
        private void WriteToggleProperty(short key, string tagName, CharacterFormat format)
        {
            // There are three outcomes. A true value writes a bare element, which means on. A
            // false value whose key is present writes val "0", an explicit off. A missing key
            // writes nothing, so the value is inherited.
            bool value = false;
            value = format.GetBoolValue(key);
            if (value)
            {
                writer.WriteStartElement(tagName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteEndElement();
                return;
            }
            if (format.ContainsKey(key))
            {
                writer.WriteStartElement(tagName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Write Content_Type.xml depart
        /// </summary>
        private void WriteContentType()
        {
            // A fresh stream and writer replace the shared `writer` field. Every helper called
            // from here writes into this part until `writer` is reassigned.
            MemoryStream document = new MemoryStream();
            writer = CreateNewXmlWriter(document);
            writer.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");

            // The rels and xml defaults are written for every package.
            WriteContentTypeDefault(document, "rels", "application/vnd.openxmlformats-package.relationships+xml");
            WriteContentTypeDefault(document, "xml", "application/xml");

            // The gif, jpeg and wmf defaults are added when the package has a metafile, any image
            // id, an OLE object or an ActiveX control.
            if (isExistMetaFile || ImagesIds.Count > 0 || isExistOleObject || isExistActiveX)
            {

                WriteContentTypeDefault(document, "gif", "image/gif");
                WriteContentTypeDefault(document, "jpeg", "image/jpeg");
                WriteContentTypeDefault(document, "wmf", "image/x-wmf");
                
            }
            // Each embedded OLE object adds a Default for its own content type.
            if (isExistOleObject)
            {
                WriteContentTypeMacro(document);
            }
            // The main document, styles, settings, core and app overrides are written every time.
            // Numbering, comments, endnotes, footnotes, font table and custom properties are added
            // only when present.
            WriteContentTypeOverride
                (document, "word\\document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
            if (HasNumbering)
            {
                WriteContentTypeOverride(document, "word\\numbering.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml");
            }
            if (isExistComments)
            {
                WriteContentTypeOverride(document, "word\\comments.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml");
            }
            if (HasEndnotes)
            {
                WriteContentTypeOverride(document, "word\\endnotes.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml");
            }
            if (HasFootnotes)
            {
                WriteContentTypeOverride(document, "word\\footnotes.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml");
            }
            if (HasFontTable)
            {
                WriteContentTypeOverride(document, "word\\fontTable.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml");
            }
            WriteContentTypeOverride(document, "word\\styles.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml");
            WriteContentTypeOverride(document, "word\\settings.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
            WriteContentTypeOverride(document, "docProps\\core.xml", "application/vnd.openxmlformats-package.core-properties+xml");
            WriteContentTypeOverride(document, "docProps\\app.xml", "application/vnd.openxmlformats-officedocument.extended-properties+xml");
            // This uses the same condition as WriteRelationships, so custom.xml gets both a
            // content type and a relationship, or neither.
            if (wordDoc.CustomDocumentProperties != null && wordDoc.CustomDocumentProperties.Count > 0)
            {
                WriteContentTypeOverride(document, "docProps\\custom.xml", "application/vnd.openxmlformats-officedocument.custom-properties+xml");
            }
            WriteHeadersFootersContentType(document);
            // One drawing part is listed for each table, numbered from 1. With tableCount 2, the
            // parts are /word/drawings/drawing1.xml and drawing2.xml.
            if (isExistTable && tableCount > 0)
            {
                String partName = "word\\drawings\\drawing";
                for (int i = 1; i <= tableCount; ++i)
                {
                    WriteContentTypeOverride(document, partName + i.ToString() + ".xml",
                        "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml");
                }
            }
            // Chart and ActiveX entries are added last, just before the Types element is closed.
            WriteImageApplicationContent(document);
            // Types is closed and the writer flushed so the MemoryStream holds the complete XML
            // before it is handed to AddPart.
            writer.WriteEndElement();
            writer.Flush();
            saveHelper.AddPart("[Content_Types].xml", document, false, FileAttributes.Archive);
        }
        /// <summary>
        /// Writes the default content types of the embedded OLE objects.
        /// </summary>
        private void WriteContentTypeMacro(MemoryStream document)
        {
            // Array positions: 6 is docm, 7 is xlsb and 8 is xlsm. In the switch below, the
            // macro-enabled sheet uses index 8 and the binary sheet uses index 7, so the case
            // order does not follow the array order.
            string[] extensions = { "xls", "xlsx", "ppt", "pptx", "doc", "docx",
                "docm", "xlsb", "xlsm", "pptm", "sldm", "sldx" };

            // One Default is written per OLE content type in _OleObjectIds. A type not listed in
            // the switch gets the "bin" extension.
            for (int i = 0; i < _OleObjectIds.Count; i++)
            {
                switch (_OleObjectIds[i])
                {
                    case "application/vnd.ms-excel":
                        WriteContentTypeDefault(document, extensions[0], _OleObjectIds[i]);
                        break;
                    case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                        WriteContentTypeDefault(document, extensions[1], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-powerpoint":
                        WriteContentTypeDefault(document, extensions[2], _OleObjectIds[i]);
                        break;
                    case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                        WriteContentTypeDefault(document, extensions[3], _OleObjectIds[i]);
                        break;
                    case "application/msword":
                        WriteContentTypeDefault(document, extensions[4], _OleObjectIds[i]);
                        break;
                    case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                        WriteContentTypeDefault(document, extensions[5], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-word.document.macroEnabled.12":
                        WriteContentTypeDefault(document, extensions[6], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-excel.sheet.macroEnabled.12":
                        WriteContentTypeDefault(document, extensions[8], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-excel.sheet.binary.macroEnabled.12":
                        WriteContentTypeDefault(document, extensions[7], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-powerpoint.presentation.macroEnabled.12":
                        WriteContentTypeDefault(document, extensions[9], _OleObjectIds[i]);
                        break;
                    case "application/vnd.ms-powerpoint.slide.macroEnabled.12":
                        WriteContentTypeDefault(document, extensions[10], _OleObjectIds[i]);
                        break;
                    case "application/vnd.openxmlformats-officedocument.presentationml.slide":
                        WriteContentTypeDefault(document, extensions[11], _OleObjectIds[i]);
                        break;
                    default:
                        WriteContentTypeDefault(document, "bin", _OleObjectIds[i]);
                        break;
                }
            }
        }
        /// <summary>
        /// Write Header Footer Content type
        /// </summary>
        private void WriteHeadersFootersContentType(MemoryStream document)
        {
            // The six header/footer types are visited in this fixed order, which sets the order of
            // their overrides.
            WriteHeaderFooterContentType(HeaderFooterType.EvenFooter, document);
            WriteHeaderFooterContentType(HeaderFooterType.EvenHeader, document);
            WriteHeaderFooterContentType(HeaderFooterType.FirstPageFooter, document);
            WriteHeaderFooterContentType(HeaderFooterType.FirstPageHeader, document);
            WriteHeaderFooterContentType(HeaderFooterType.OddFooter, document);
            WriteHeaderFooterContentType(HeaderFooterType.OddHeader, document);
        }

        /// <summary>
        /// Write Content_Type
        /// </summary>
        private void WriteHeaderFooterContentType(HeaderFooterType headerfooterType, MemoryStream document)
        {
            // Types with no entry in HeaderFooters are skipped, so missing kinds add nothing.
            if (HeaderFooters.ContainsKey(headerfooterType) == false)
                return;

            string fileName;
            string fileType;
            Dictionary<string, HeaderFooter> tempPair = HeaderFooters[headerfooterType];
            foreach (string rId in tempPair.Keys)
            {
                // The three header types get header parts and everything else gets footer parts.
                // The part number comes from the relationship id: "rId12" gives word\header12.xml,
                // which is written as /word/header12.xml.
                if (headerfooterType == HeaderFooterType.EvenHeader
                    || headerfooterType == HeaderFooterType.FirstPageHeader
                    || headerfooterType == HeaderFooterType.OddHeader)
                {
                    fileName = "word\\header" + rId.Replace("rId", "")
                        + ".xml";
                    fileType = "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
                }
                else
                {
                    fileName = "word\\footer" + rId.Replace("rId", "")
                        + ".xml";
                    fileType = "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml";
                }
                WriteContentTypeOverride(document, fileName, fileType);
            }
        }

        /// <summary>
        /// Write Images Application Content
        /// </summary>
        private void WriteImageApplicationContent(MemoryStream document)
        {
            // Charts need an xlsx Default. It is skipped when WriteContentTypeMacro has already
            // written one for the same spreadsheet content type, so the extension is not declared
            // twice.
            if (_ChartIds.Count > 0)
            {
                if (!(isExistOleObject && _OleObjectIds.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")))
                {
                    WriteContentTypeDefault(document, "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                }
                for (int i = 0, j = _ChartIds.Count; i < j; i++)
                {
                    // Each chart id is used directly as a part name and goes through the same
                    // backslash-to-slash conversion.
                    WriteContentTypeOverride(document, _ChartIds[i], "application/vnd.openxmlformats-officedocument.drawingml.chart+xml");
                }
            }
            if (_ActiveXIds.Count > 0)
            {
                // ActiveX adds a "bin" Default and then one override per control part in
                // _ActiveXIds.
                WriteContentTypeDefault(document, "bin", "application/vnd.ms-office.activeX");
                for (int i = 0, j = _ActiveXIds.Count; i < j; i++)
                {
                    WriteContentTypeOverride(document, _ActiveXIds[i], "application/vnd.ms-office.activeX+xml");
                }
            }
        }
        /// <summary>
        /// Write Content_Type.xml depart
        /// </summary>
        private void WriteContentTypeDefault(MemoryStream document, string ext, string contentType)
        {
            // The element is written without a namespace argument, so it has no prefix and sits
            // inside the default namespace declared on Types.
            writer.WriteStartElement("Default");
            writer.WriteAttributeString("Extension", ext);
            writer.WriteAttributeString("ContentType", contentType);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Write Content_Type.xml depart
        /// </summary>
        private void WriteContentTypeOverride(MemoryStream document, string fileName, string contentType)
        {
            writer.WriteStartElement("Override");
            // Part names become absolute URIs: backslashes turn into slashes and a leading slash
            // is added, so "word\document.xml" becomes "/word/document.xml".
            writer.WriteAttributeString("PartName", "/" + fileName.Replace("\\",
                "/"));
            writer.WriteAttributeString("ContentType", contentType);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Write Relationship files
        /// </summary>
        private void WriteRelationships()
        {
            // Same pattern as WriteContentType: a fresh stream and writer. WriteRelHeader runs
            // before the root Relationships element is opened.
            MemoryStream document = new MemoryStream();
            writer = CreateNewXmlWriter(document);
            WriteRelHeader();

            // Write root relationship
            writer.WriteStartElement("Relationships", "http://schemas.openxmlformats.org/package/2006/relationships");

            // The officeDocument, extended-properties and core-properties relationships are
            // written every time, in that order. Each takes a new id from GetDocRelationshipId. A
            // fourth, for custom properties, follows only when custom properties exist.
            WriteRelationship(document, GetDocRelationshipId(),
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument", "word\\document.xml");
            WriteRelationship(document, GetDocRelationshipId(),
                    "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties", "docProps\\app.xml");
            WriteRelationship(document, GetDocRelationshipId(),
                    "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "docProps\\core.xml");


            if (wordDoc.CustomDocumentProperties != null && wordDoc.CustomDocumentProperties.Count > 0)
            {
                WriteRelationship(document, GetDocRelationshipId(),
                        "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties", "docProps\\custom.xml");
            }
            // The root is closed and the writer flushed so the stream is complete before it is
            // stored as _rels\.rels.
            writer.WriteEndElement();

            writer.Flush();
            saveHelper.AddPart("_rels\\.rels", document, false, FileAttributes.Archive);
        }
        /// <summary>
        /// Write relationship element in .rels file
        /// </summary>
        private void WriteRelationship(Stream document, string rId, string relationshipType, string target)
        {
            writer.WriteStartElement("Relationship");
            writer.WriteAttributeString("Id", rId);
            writer.WriteAttributeString("Type", relationshipType);
            writer.WriteAttributeString("Target",
                target.Replace("\\",
                "/").Replace("\u000B", string.Empty));

            if ((relationshipType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink") ||
                target.StartsWith("http://") ||
                target.StartsWith("file:///"))
                writer.WriteAttributeString("TargetMode", "External");
            writer.WriteEndElement();
        }
    }
    #endregion
}
