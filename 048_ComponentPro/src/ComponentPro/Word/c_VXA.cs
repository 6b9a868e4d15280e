/*
 * Writes tables, floating-table positioning and footnote and endnote references as
 * WordprocessingML through the shared `writer` field, and moves a paragraph's page-break-after
 * flag into an explicit break. WriteTable opens tbl and writes tblPr, the grid and then the rows.
 * c_LC0 sends each row to c_PC0, which writes tr and trPr and then passes each cell to c_WC0,
 * where cell content goes out through WriteBodyItem. The grid helpers read the table's c_NXA list
 * of column positions in twips (points × 20); c_YTY can append to that list, so later rows see the
 * change. c_PB0 writes a note reference and records the note under the shared nextNoteId counter.
 * CreateNotesStream later builds a notes part in a MemoryStream: a root element, two separator
 * notes, any stored note XML, then each note's body.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;


namespace ComponentPro.Word
{
    internal partial class c_VXA
    {
        /// <summary>
        /// Replaces the paragraph's page-break-after flag with an explicit page Break node. The
        /// break goes at the start of the next sibling paragraph, or into a new paragraph inserted
        /// right after this one. A paragraph with no owner is left unchanged, with its flag still
        /// set.
        /// </summary>
        private void c_HC0(Paragraph paragraph)
        {
            if (paragraph.Owner == null)
            {
                return;
            }

            // The flag is cleared here because the break is now carried by a Break node, so it is
            // not also written as a paragraph property.
            paragraph.ParagraphFormat.PageBreakAfter = false;

            Paragraph next;
            if (paragraph.NextSibling is Paragraph)
            {
                next = paragraph.NextSibling as Paragraph;
                // Inserting at item 0 puts the break before any existing content of the next
                // paragraph.
                next.Items.Insert(0, new Break(paragraph.Document, BreakType.PageBreak));
                return;
            }

            // The value from c_GMW is used as this paragraph's position in the owner's child list,
            // and the new paragraph goes at the position after it.
            int index = paragraph.c_GMW();
            Paragraph breakParagraph = new Paragraph(paragraph.Document);
            breakParagraph.AppendBreak(BreakType.PageBreak);
            breakParagraph.AppendText(" ");

            ICompositeNode owner = paragraph.Owner as ICompositeNode;
            // When the paragraph is the owner's last child, index + 1 equals Count, so the new
            // paragraph is appended rather than inserted.
            if (owner.ChildNodes.Count == index + 1)
            {
                owner.ChildNodes.Add(breakParagraph);
                return;
            }

            owner.ChildNodes.Insert(index + 1, breakParagraph);
        }

        private void WriteTable(Table table)
        {
            // Writes tblPr, then the grid, then the rows, in that order, because WordprocessingML
            // expects the elements inside tbl in this sequence.
            writer.WriteStartElement("tbl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            writer.WriteStartElement("tblPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            if (table.Rows.Count != 0)
            {
                // The row format for the table-level properties comes from c_LUX.c_WYE when
                // c_LUX.c_CWX is set, and from the first row otherwise. A table with no rows
                // always uses c_WYE.
                RowFormat rowFormat = table.c_LUX.c_CWX ? table.c_LUX.c_WYE : table.Rows[0].RowFormat;
                c_KC0(rowFormat, table);
            }
            else
            {
                c_KC0(table.c_LUX.c_WYE, table);
            }

            if (table.c_LUX.c_TVY.Count > 0)
            {
                // Each entry in c_TVY writes its own XML directly into tblPr after the properties
                // written by c_KC0.
                for (int i = 0, count = table.c_LUX.c_TVY.Count; i < count; i++)
                {
                    table.c_LUX.c_TVY[i].WriteTo(writer);
                }
            }

            writer.WriteEndElement();

            WriteTableGrid(table);

            c_LC0(table.Rows);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes tblW in one of three forms. It writes auto with w=0 when both format objects are
        /// auto-resized. It writes a percentage when c_TVX is not 100. Otherwise it writes a fixed
        /// width in twips.
        /// </summary>
        private void c_MC0(Table table)
        {
            writer.WriteStartElement("tblW", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            if (table.TableFormat.IsAutoResized && table.c_LUX.c_WYE.IsAutoResized)
            {
                writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "auto");
            }
            else if (table.TableFormat.c_TVX != 100)
            {
                // Percentages are written in fiftieths of a percent, so a c_TVX of 80 becomes
                // w=4000.
                writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToMeasureString(table.TableFormat.c_TVX * 50));
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "pct");
            }
            else
            {
                writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");

                int width = 0;

                // When c_CWX is set, the last grid position is used as the width, for example 4320
                // for the grid [0, 1440, 4320].
                if (table.c_NXA.Count > 0 && table.c_LUX.c_CWX)
                {
                    width = (int)table.c_NXA[table.c_NXA.Count - 1];
                }
                else if (table.c_NXA.Count > 0)
                {
                    // A nonzero c_BWY.c_EQH takes priority, but only for a table that is not
                    // auto-resized. Otherwise the width is the span from the first grid position
                    // to the last.
                    if (table.c_BWY.c_EQH != 0 && !(table.TableFormat.IsAutoResized))
                    {
                        width = table.c_BWY.c_EQH;
                    }
                    else
                    {
                        width = (int)Math.Round(table.c_NXA[table.c_NXA.Count - 1] - table.c_NXA[0]);
                    }
                }
                else
                {
                    // With no grid, the table's width in points is converted to twips. For
                    // example, 216 points gives 4320.
                    width = (int)Math.Round(table.Width * 20);
                }

                writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", width.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes every row. The insert and delete revision flags are read once, from the table
        /// that owns the first row, and passed the same to each row. An empty collection writes
        /// nothing.
        /// </summary>
        private void c_LC0(TableRowCollection rows)
        {
            if (rows.Count > 0)
            {
                bool isInserted = rows[0].c_MOW != null && (rows[0].c_MOW.IsInsertRevision);
                bool isDeleted = rows[0].c_MOW != null && (rows[0].c_MOW.IsDeleteRevision);

                foreach (TableRow row in rows)
                {
                    c_PC0(row, isInserted, isDeleted);
                }
            }
        }

        private void c_PC0(TableRow row, bool isInserted, bool isDeleted)
        {
            writer.WriteStartElement("tr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // A tblPrEx is written for a row whose table is nested in a table or row, or when
            // c_SCX is set, so the row can carry its own table-level properties.
            if ((row.c_MOW.Owner != null &&
                (row.c_MOW.Owner.NodeType == NodeType.Table || row.c_MOW.Owner.NodeType == NodeType.TableRow)) ||
                row.c_SCX)
            {
                writer.WriteStartElement("tblPrEx", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // A null table is passed here, unlike in WriteTable, where the owning table is
                // passed along with the row format.
                c_KC0(row.RowFormat, null);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("trPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            c_SC0(row);

            if (row.Height != 0)
            {
                writer.WriteStartElement("trHeight", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                // The height is written as its absolute value in twips. For example, a height of
                // -18 points writes val=360.
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ToMeasureString(Math.Abs(row.Height) * 20));
                // Only AtLeast and Exactly write hRule. Any other height type leaves the attribute
                // out.
                switch (row.HeightType)
                {
                    case TableRowHeightType.AtLeast:
                        writer.WriteAttributeString("hRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "atLeast");
                        break;
                    case TableRowHeightType.Exactly:
                        writer.WriteAttributeString("hRule", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "exact");
                        break;
                }

                writer.WriteEndElement();
            }

            // The header flag can come from the row itself or from c_YUY on the row format's
            // TableProperties. A null TableProperties only uses the row flag.
            if (row.IsHeader || row.RowFormat.TableProperties != null && row.RowFormat.TableProperties.c_YUY)
            {
                writer.WriteStartElement("tblHeader", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteEndElement();
            }

            WriteKeptRowProperties(row.RowFormat);

            // wBefore is the left indent in twips measured from the first grid position. For
            // example, an indent of 36 points with grid[0] = 0 writes 720. It is skipped when the
            // grid is empty or the difference is zero.
            float indent = row.RowFormat.LeftIndent * 20;
            float widthBefore;

            if (row.c_MOW.c_NXA.Count > 0)
            {
                widthBefore = indent - row.c_MOW.c_NXA[0];

                if (widthBefore != 0)
                {
                    writer.WriteStartElement("wBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "dxa");
                    writer.WriteAttributeString("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", widthBefore.ToString());
                    writer.WriteEndElement();
                }
            }

            // c_YTY may append the indent to the table's shared grid list, so this call can change
            // what later rows and span calculations see.
            int gridBefore = c_YTY(row);

            if (gridBefore > 0)
            {
                writer.WriteStartElement("gridBefore", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", gridBefore.ToString());
                writer.WriteEndElement();
            }

            // cantSplit is written only when property 106 has been set on the row format and page
            // breaks inside the row are off. An unset property writes nothing, even if
            // IsBreakAcrossPages reads false.
            if (row.RowFormat.IsSet(106) && !row.RowFormat.IsBreakAcrossPages)
            {
                writer.WriteStartElement("cantSplit", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteEndElement();
            }

            if (row.RowFormat.IsSet(105))
            {
                // Under bidiVisual the left and right values are swapped: Right writes "left" and
                // any other non-center value writes "right". Center is written unchanged.
                if (row.RowFormat.Bidi)
                {
                    writer.WriteStartElement("bidiVisual", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    writer.WriteEndElement();

                    writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                    RowAlignment alignment = row.RowFormat.HorizontalAlignment;
                    switch (alignment)
                    {
                        case RowAlignment.Right:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                            break;
                        case RowAlignment.Center:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                            break;
                        default:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                            break;
                    }
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("jc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    switch (row.RowFormat.HorizontalAlignment)
                    {
                        case RowAlignment.Right:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "right");
                            break;
                        case RowAlignment.Center:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "center");
                            break;
                        default:
                            writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "left");
                            break;
                    }
                    writer.WriteEndElement();
                }
            }

            if (row.c_Z2W)
            {
                // c_UC0 leaves its element open, and the WriteEndElement that follows closes it.
                c_UC0("ins");
                writer.WriteEndElement();
            }

            if (row.c_Y2W)
            {
                c_UC0("del");
                writer.WriteEndElement();
            }
            // This closes trPr, so the cells are written after the row properties and inside tr.
            writer.WriteEndElement();

            c_VC0(row.Cells);

            writer.WriteEndElement();
        }

        private void c_VC0(CellCollection cells)
        {
            foreach (TableCell cell in cells)
            {
                c_WC0(cell);
            }
        }

        /// <summary>
        /// Writes one tc. The cell properties go first, then each body item in order. A cell with
        /// no items gets one styled empty paragraph instead.
        /// </summary>
        private void c_WC0(TableCell cell)
        {
            writer.WriteStartElement("tc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            c_XC0(cell.CellFormat);

            if (cell.ItemCollection.Count > 0)
            {
                int index = 0;
                BodyItem item = null;
                while (index < cell.ItemCollection.Count)
                {
                    item = cell.ItemCollection[index];

                    // Only the cell's last item, when it is a paragraph with a non-null c_NTW,
                    // gets the c_YSY call before it is written.
                    if (item is Paragraph && (index == cell.ItemCollection.Count - 1))
                    {
                        Paragraph paragraph = item as Paragraph;

                        if (paragraph.ParagraphBreakFormat.c_NTW != null)
                        {
                            c_YSY(paragraph.ParagraphBreakFormat, cell.c_QMW);
                        }
                    }

                    WriteBodyItem(item, false);
                    index++;
                    // c_Z8Z runs after every item with the index of the next one. The loop
                    // re-reads Count each time through rather than caching it.
                    c_Z8Z(cell.ItemCollection, index);
                }

                // A cell whose last item is a table gets an extra empty paragraph, because a table
                // cell in WordprocessingML must end with a paragraph.
                if (cell.ItemCollection.LastItem.NodeType == NodeType.Table)
                {
                    writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                writer.WriteAttributeString("w", "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "Normal");
                writer.WriteEndElement();
                // The cell's c_QMW run properties are written inside pPr, so they apply to the
                // paragraph mark of the empty paragraph.
                WriteRunProperties(cell.c_QMW);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds up grid widths from the start of c_NXA. Each step where the running sum passes the
        /// cell's offset adds one to span, and the result returns as soon as the running sum equals
        /// the cell's own width. For example, with grid [100, 100], a first cell of width 200
        /// returns 2. A cell of width 150 never matches, and span - 1 = 2 is returned.
        /// </summary>
        private int CountGridSpan(CellFormat cellFormat)
        {
            TableCell cell = cellFormat.c_XMW as TableCell;
            Table table = cell.OwnerRow.c_MOW;

            List<float> grid = table.c_NXA;

            float offset = 0f;
            float width = 0f;

            // The offset is the total width, in points, of the cells to the left of this one in
            // the same row.
            foreach (TableCell other in cell.OwnerRow.Cells)
            {
                if (other == cell)
                {
                    break;
                }

                offset += other.Width;
            }

            width += cell.Width;

            int span = 1;
            float position = 0f;

            foreach (float gridWidth in grid)
            {
                position += gridWidth;

                if (position == width)
                {
                    return span;
                }

                if (position > offset)
                {
                    span++;
                }
            }

            return span - 1;
        }

        /// <summary>
        /// Builds a sorted list of the distinct right-edge positions of cells, in twips, across all
        /// rows. For example, rows [100, 100] and [50, 150] in points give [1000, 2000, 4000]. The
        /// left edge of 0 is not added.
        /// </summary>
        private List<float> GetCellEdges(Table table)
        {
            List<float> positions = new List<float>();

            foreach (TableRow row in table.Rows)
            {
                float position = 0f;

                foreach (TableCell cell in row.Cells)
                {
                    float cellWidth = cell.Width * 20f;
                    position += cellWidth;

                    // Duplicates are found by exact float equality, so edges that differ by
                    // rounding are kept as separate positions.
                    if (positions.IndexOf(position) < 0)
                    {
                        if (positions.Count > 0)
                        {
                            // The count is fixed before the loop, so each position is inserted at
                            // most once. It goes before the first larger entry with an immediate
                            // break, or is appended on the last pass when none is larger.
                            for (int i = 0, count = positions.Count; i < count; i++)
                            {
                                float existing = positions[i];

                                if (existing > position)
                                {
                                    positions.Insert(i, position);
                                    break;
                                }

                                if (count == i + 1)
                                {
                                    positions.Add(position);
                                }
                            }
                        }
                        else
                        {
                            positions.Add(position);
                        }
                    }
                }
            }

            return positions;
        }

        /// <summary>
        /// Counts the grid columns that lie entirely inside the row's left indent, used as
        /// gridBefore. For example, grid [0, 100, 200, 400] with an indent of 300 twips gives 2.
        /// The loop stops at the step where the total passes 300 or where the column begins at the
        /// indent.
        /// </summary>
        private int c_YTY(TableRow row)
        {
            float total = 0;
            int count = 0;
            float current = 0f;
            float previous = 0f;

            List<float> grid = row.c_MOW.c_NXA;
            float indent = row.RowFormat.LeftIndent * 20f;

            // The loop starts at 1 because each step measures the column between two neighbouring
            // positions. An empty or one-entry grid skips the loop, and then any positive indent
            // is appended. For example, an empty grid with an indent of 720 twips returns 1.
            for (int i = 1, gridCount = grid.Count; i < gridCount; i++)
            {
                current = grid[i];
                previous = grid[i - 1];
                total += current - previous;
                if (total > indent || previous == indent)
                {
                    break;
                }

                count++;
            }

            // If the grid ends before the indent is covered, the indent's position is appended
            // to the table's shared grid list, and the count includes that added column. This
            // permanently changes c_NXA for all later rows and calls, which count the added column in
            // the loop where the grid had a column.
            if (total < indent && previous != indent)
            {
                grid.Add(indent);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Returns the largest of table.Width and the summed cell widths of each row after the
        /// first. The first row's cells are not summed, and a table with no rows returns 0. For
        /// example, with Width 300 and a second row summing to 350, the result is 350.
        /// </summary>
        private float GetWidestRowWidth(Table table)
        {
            if (table.Rows.Count == 0)
            {
                return 0f;
            }

            float maxWidth = table.Width;
            float rowWidth = 0f;
            TableCell cell = null;

            for (int i = 1, rowCount = table.Rows.Count; i < rowCount; i++)
            {
                rowWidth = 0f;

                for (int j = 0, cellCount = table.Rows[i].Cells.Count; j < cellCount; j++)
                {
                    cell = table.Rows[i].Cells[j];
                    rowWidth += cell.Width;
                }

                if (rowWidth > maxWidth)
                {
                    maxWidth = rowWidth;
                }
            }

            return maxWidth;
        }

        /// <summary>
        /// Finds the grid span of a cell and caches it in the cell's GridSpan. The start index is derived from
        /// the cached spans of the earlier cells, so cells must be processed left to right. A cell
        /// as wide as the table spans the whole grid.
        /// </summary>
        private int GetGridSpan(TableCell cell)
        {
            float cellWidth = cell.Width;
            int cellIndex = cell.c_GMW();
            Table table = cell.OwnerRow.c_MOW;
            float tableWidth = table.Width;

            // This early return leaves the cached GridSpan unchanged, which later cells use when
            // they add up the spans before them.
            if (cellWidth == tableWidth)
            {
                return table.c_NXA.Count - 1;
            }

            // The start index is 1 plus the cached spans of the earlier cells. For example,
            // earlier spans of 1 and 2 give 4, so the first candidate end is c_NXA[4].
            int gridIndex = 1;

            TableCell previous = cell.PreviousSibling as TableCell;
            while (previous != null)
            {
                gridIndex += previous.GridSpan;
                previous = previous.PreviousSibling as TableCell;
            }

            float targetWidth = cellWidth * 20f;
            float start = 0f;

            // If the earlier spans already reach past the grid, a span of 1 is returned and GridSpan
            // is left unchanged.
            if (gridIndex >= table.c_NXA.Count)
            {
                return 1;
            }

            float end = table.c_NXA[gridIndex];

            if (cellIndex > 0)
            {
                start = table.c_NXA[gridIndex - 1];
            }
            else
            {
                start = table.c_NXA[0];
            }

            // Both sides are rounded to two decimals before comparing, so tiny float differences
            // do not push a cell that fits into a wider span.
            if (Math.Round(targetWidth, 2) <= Math.Round(end - start, 2))
            {
                cell.GridSpan = 1;
                return 1;
            }

            int next = gridIndex + 1;
            int span = 1;
            int gridCount = table.c_NXA.Count;

            // The end edge moves one grid position at a time until it covers the cell or the grid
            // runs out. For example, edges [0, 1440, 2880, 4320] and a first cell of 144 points
            // (2880 twips) end at 2880 with a span of 2.
            while (targetWidth > end - start)
            {
                if (next == gridCount)
                {
                    break;
                }

                end = table.c_NXA[next];
                span++;
                next++;
            }

            cell.GridSpan = (short)span;
            return span;
        }

        /// <summary>
        /// Writes tblpPr with every distance converted from points to twips. For example, a
        /// horizontal position of 72 points gives tblpX=1440. The X/Y position and top/bottom
        /// distances are written only when nonzero, while leftFromText, rightFromText and
        /// vertAnchor are always written.
        /// </summary>
        private void c_GD0(TablePositioning positioning)
        {
            writer.WriteStartElement("tblpPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            string value = null;

            if (positioning.HorizPosition != 0f)
            {
                value = ToMeasureString(positioning.HorizPosition * 20);
                writer.WriteAttributeString("tblpX", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
            }

            if (positioning.VertPosition != 0f)
            {
                value = ToMeasureString(positioning.VertPosition * 20);
                writer.WriteAttributeString("tblpY", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
            }

            if (positioning.DistanceFromTop != 0f)
            {
                value = ToMeasureString(positioning.DistanceFromTop * 20);
                writer.WriteAttributeString("topFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
            }

            if (positioning.DistanceFromBottom != 0f)
            {
                value = ToMeasureString(positioning.DistanceFromBottom * 20);
                writer.WriteAttributeString("bottomFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
            }

            value = ToMeasureString(positioning.DistanceFromLeft * 20);
            writer.WriteAttributeString("leftFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);

            value = ToMeasureString(positioning.DistanceFromRight * 20);
            writer.WriteAttributeString("rightFromText", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);

            c_HD0(positioning.VertRelationTo);

            // horzAnchor, tblpXSpec and tblpYSpec are left out when their enum value is zero.
            if (positioning.HorizRelationTo != 0)
            {
                c_JD0(positioning.HorizRelationTo);
            }

            if (positioning.HorizPositionAbs != 0)
            {
                c_KD0(positioning.HorizPositionAbs);
            }

            if (positioning.VertPositionAbs != 0)
            {
                c_MD0(positioning.VertPositionAbs);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Maps the absolute horizontal position to tblpXSpec. Values not listed here leave the
        /// string null, and the call at 608 is made only for nonzero values.
        /// </summary>
        private void c_KD0(AbsoluteHorizontalPosition position)
        {
            string value = null;

            switch (position)
            {
                case AbsoluteHorizontalPosition.Center:
                    value = "center";
                    break;
                case AbsoluteHorizontalPosition.Right:
                    value = "right";
                    break;
                case AbsoluteHorizontalPosition.Inside:
                    value = "inside";
                    break;
                case AbsoluteHorizontalPosition.Outside:
                    value = "outside";
                    break;
            }

            writer.WriteAttributeString("tblpXSpec", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
        }

        /// <summary>
        /// Maps the absolute vertical position to tblpYSpec in the same way. Values not listed here
        /// leave the string null.
        /// </summary>
        private void c_MD0(AbsoluteVerticalPosition position)
        {
            string value = null;

            switch (position)
            {
                case AbsoluteVerticalPosition.Top:
                    value = "top";
                    break;
                case AbsoluteVerticalPosition.Center:
                    value = "center";
                    break;
                case AbsoluteVerticalPosition.Bottom:
                    value = "bottom";
                    break;
                case AbsoluteVerticalPosition.Inside:
                    value = "inside";
                    break;
                case AbsoluteVerticalPosition.Outside:
                    value = "outside";
                    break;
            }

            writer.WriteAttributeString("tblpYSpec", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
        }

        /// <summary>
        /// Paragraph maps to "text". This method is called for every positioned table, whatever the
        /// relation value.
        /// </summary>
        private void c_HD0(RelativeVerticalPosition relation)
        {
            string value = null;
            switch (relation)
            {
                case RelativeVerticalPosition.Paragraph:
                    value = "text";
                    break;
                case RelativeVerticalPosition.Page:
                    value = "page";
                    break;
                case RelativeVerticalPosition.Margin:
                    value = "margin";
                    break;
            }

            writer.WriteAttributeString("vertAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
        }

        /// <summary>
        /// Column maps to "text". This method is called only when the relation value is nonzero.
        /// </summary>
        private void c_JD0(RelativeHorizontalPosition relation)
        {
            string value = null;
            switch (relation)
            {
                case RelativeHorizontalPosition.Column:
                    value = "text";
                    break;
                case RelativeHorizontalPosition.Margin:
                    value = "margin";
                    break;
                case RelativeHorizontalPosition.Page:
                    value = "page";
                    break;
            }

            writer.WriteAttributeString("horzAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
        }

        /// <summary>
        /// Writes a note reference run and records the note under the current id (nextNoteId). Footnotes
        /// and endnotes share one counter, so ids are unique across both parts. Dictionary.Add
        /// throws if an id is already used.
        /// </summary>
        private void c_PB0(Footnote footnote)
        {
            // The note is given a paragraph before it is recorded, so that its body has content
            // when it is written later.
            footnote.EnsureParagraph();

            bool isEndnote = footnote.FootnoteType == FootnoteType.Endnote ? true : false;

            if (isEndnote)
            {
                hasEndnotes = true;
                c_O7Z = true;

                c_NSW.Add(nextNoteId, footnote);
            }
            else
            {
                hasFootnotes = true;
                c_N7Z = true;

                c_LSW.Add(nextNoteId, footnote);
            }

            writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            WriteRunProperties(footnote.MarkerCharacterFormat);

            string elementName = isEndnote ? "endnoteReference" : "footnoteReference";

            writer.WriteStartElement(elementName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // customMarkFollows is "0" for auto-numbered notes. For custom marks it is "1", and
            // the mark itself is written after the reference element in the same run.
            string customMark = footnote.IsAutoNumbered ? "0" : "1";

            writer.WriteAttributeString("customMarkFollows", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", customMark);

            // Add unique index to be used in parts files
            writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", nextNoteId.ToString());

            writer.WriteEndElement();

            // The counter is advanced only after the id is written, so the next note of either
            // kind gets the following id.
            nextNoteId++;

            if (!footnote.IsAutoNumbered)
            {
                if (footnote.SymbolCode != 0)
                {
                    writer.WriteStartElement("sym", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // The symbol code is written as "F0" followed by uppercase hex. For example, a
                    // code of 42 writes "F02A".
                    writer.WriteAttributeString("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "F0" + Convert.ToString(footnote.SymbolCode, 16).ToUpper());
                    writer.WriteAttributeString("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", footnote.c_BJX);
                    writer.WriteEndElement();
                }
                else if (footnote.CustomMarker != string.Empty && footnote.CustomMarker != "(")
                {
                    writer.WriteElementString("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", footnote.CustomMarker);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a footnotes or endnotes part. c_FLY supplies the notes for endnotes and c_ELY for
        /// footnotes. When that dictionary is null, no root element or notes are written before the
        /// final WriteEndElement.
        /// </summary>
        internal MemoryStream CreateNotesStream(bool endnotes)
        {
            MemoryStream stream = new MemoryStream();
            string rootName = string.Empty;
            string itemName = string.Empty;

            StartPart(stream);

            Dictionary<int, Footnote> notes = null;

            if (endnotes)
            {
                if (c_FLY != null)
                {
                    notes = c_FLY;
                }
            }
            else if (c_ELY != null)
            {
                notes = c_ELY;
            }

            if (notes != null)
            {
                if (endnotes)
                {
                    rootName = "endnotes";
                    itemName = "endnote";
                }
                else
                {
                    rootName = "footnotes";
                    itemName = "footnote";
                }

                c_OD0(rootName, itemName);

                // Stored note XML is copied in only when the document holds note nodes of either
                // kind. This happens after the two separator notes and before the recorded notes.
                if (wordDocument.FootnoteNodes.Count > 0 || wordDocument.EndnoteNodes.Count > 0)
                {
                    c_PD0(endnotes);
                }

                // Notes are written in the dictionary's enumeration order, each under the key it
                // was stored with.
                foreach (int id in notes.Keys)
                {
                    c_QD0(notes[id], endnotes, id);
                }
            }

            writer.WriteEndElement();

            writer.Flush();

            // The stream is flushed and rewound so the caller reads the part from its start.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Writes the document's stored note nodes after replacing each node's id attribute, in
        /// place, with the value at the same index in c_LMY (endnotes) or c_NMY (footnotes). Each
        /// list must have at least as many entries as there are nodes.
        /// </summary>
        private void c_PD0(bool endnotes)
        {
            int i, count;
            XmlNode node;
            XmlAttribute idAttribute;

            if (endnotes)
            {
                for (i = 0, count = wordDocument.EndnoteNodes.Count; i < count; i++)
                {
                    node = wordDocument.EndnoteNodes[i];
                    idAttribute = node.Attributes["id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
                    idAttribute.Value = c_LMY[i].ToString();
                    node.WriteTo(writer);
                }
            }
            else
            {
                int j, footnoteCount;
                XmlNode footnoteNode;
                XmlAttribute footnoteId;

                for (j = 0, footnoteCount = wordDocument.FootnoteNodes.Count; j < footnoteCount; j++)
                {
                    footnoteNode = wordDocument.FootnoteNodes[j];
                    footnoteId = footnoteNode.Attributes["id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"];
                    footnoteId.Value = c_NMY[j].ToString();
                    footnoteNode.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Opens the root element with the w prefix, adds attributes under prefix c_D8Z whose
        /// values are namespace URIs, then writes the two fixed notes. The separator gets id 0 and
        /// the continuation separator gets id 1. The root element is left open for the caller to
        /// close.
        /// </summary>
        private void c_OD0(string rootName, string itemName)
        {
            writer.WriteStartElement("w", rootName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteAttributeString(c_D8Z, "v", null, "urn:schemas-microsoft-com:vml");
            writer.WriteAttributeString(c_D8Z, "w10", null, "urn:schemas-microsoft-com:office:word");
            writer.WriteAttributeString(c_D8Z, "o", null, "urn:schemas-microsoft-com:office:office");
            writer.WriteAttributeString(c_D8Z, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            writer.WriteAttributeString(c_D8Z, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            writer.WriteAttributeString(c_D8Z, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
            writer.WriteAttributeString(c_D8Z, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
            writer.WriteAttributeString(c_D8Z, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            writer.WriteAttributeString(c_D8Z, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            writer.WriteAttributeString(c_D8Z, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");

            writer.WriteStartElement("w", itemName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "separator");
            writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
            writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteStartElement("separator", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("w", itemName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteAttributeString("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "continuationSeparator");
            writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
            writer.WriteStartElement("p", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteStartElement("continuationSeparator", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one note element with the given id. Its body items go through WriteBodyItem, the
        /// same path used for table cell content.
        /// </summary>
        private void c_QD0(Footnote footnote, bool isEndnote, int id)
        {
            if (isEndnote)
            {
                writer.WriteStartElement("endnote", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            }
            else
            {
                writer.WriteStartElement("footnote", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            }

            writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());

            foreach (BodyItem item in footnote.Body.ItemCollection)
            {
                WriteBodyItem(item, false);
            }

            writer.WriteEndElement();
        }
    }
}
