// Written from its callers (048/049's readers, writers, layout and samples): no part holds it.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// A table: its rows, each of cells that hold text bodies.
    /// </summary>
    public partial class Table : BodyItem, ICompositeNode
    {
        private TableRowCollection rows;
        private bool isInsertRevision;
        private bool isDeleteRevision;
        private bool hasFormatRevision;
        private bool hasChildRevisions;
        private RowFormat rowFormat;
        private List<float> gridColumns = new List<float>();
        private List<float> gridChangeColumns = new List<float>();
        private XmlTableFormat xmlTableFormat;
        private XmlTableFormat previousXmlTableFormat;

        public Table(WordDocument doc) : base(doc)
        {
            rows = new TableRowCollection(this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Table; }
        }

        /// <summary>
        /// Gets the rows.
        /// </summary>
        public TableRowCollection Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Gets the rows as child nodes.
        /// </summary>
        public NodeCollection ChildNodes
        {
            get { return rows; }
        }

        /// <summary>
        /// Gets the cell at the row and column.
        /// </summary>
        public TableCell this[int row, int column]
        {
            get { return rows[row].Cells[column]; }
        }

        /// <summary>
        /// Gets the first row, or null.
        /// </summary>
        public TableRow FirstRow
        {
            get { return rows.Count > 0 ? rows[0] : null; }
        }

        /// <summary>
        /// Gets the last row, or null.
        /// </summary>
        public TableRow LastRow
        {
            get { return rows.Count > 0 ? rows[rows.Count - 1] : null; }
        }

        /// <summary>
        /// Gets the table's format.
        /// </summary>
        public RowFormat TableFormat
        {
            get
            {
                if (rowFormat == null)
                {
                    rowFormat = new RowFormat(Document);
                    rowFormat.c_DNW(this);
                }
                return rowFormat;
            }
        }

        /// <summary>
        /// Gets the name of the table's style.
        /// </summary>
        public string StyleName { get; internal set; }

        /// <summary>
        /// Gets the width of the table: the widths of the first row's cells.
        /// </summary>
        public float Width
        {
            get
            {
                float width = 0;
                if (rows.Count > 0)
                {
                    foreach (TableCell cell in rows[0].Cells)
                    {
                        width += cell.Width;
                    }
                }
                return width;
            }
        }

        /// <summary>
        /// Gets the indent of the table from the left margin (float.MinValue where none is set).
        /// </summary>
        public float IndentFromLeft { get; internal set; } = float.MinValue;

        /// <summary>
        /// Gets the last cell of the last row, or null.
        /// </summary>
        public TableCell LastCell
        {
            get
            {
                TableRow row = LastRow;
                return row != null && row.Cells.Count > 0 ? row.Cells[row.Cells.Count - 1] : null;
            }
        }

        /// <summary>
        /// Gets or sets whether the table style's first row, last row, first column, last column, and row and
        /// column banding formats apply.
        /// </summary>
        public bool ApplyFirstRowFormat { get; set; } = true;

        public bool ApplyLastRowFormat { get; set; }

        public bool ApplyFirstColumnFormat { get; set; } = true;

        public bool ApplyLastColumnFormat { get; set; }

        public bool ApplyHorizontalBandingFormat { get; set; } = true;

        public bool ApplyVerticalBandingFormat { get; set; }

        /// <summary>
        /// The widths of the table grid's columns (twips), as the readers found them.
        /// </summary>
        internal List<float> Columns
        {
            get { return gridColumns; }
        }

        internal List<float> c_NXA
        {
            get { return gridColumns; }
        }

        internal List<float> TableGridWidths
        {
            get { return gridColumns; }
        }

        /// <summary>
        /// The grid's column widths before a tracked change.
        /// </summary>
        internal List<float> GridChangeColumns
        {
            get { return gridChangeColumns; }
        }

        internal List<float> c_OYX
        {
            get { return gridChangeColumns; }
        }

        /// <summary>
        /// Gets whether the table is in another table's cell, or made from a text box.
        /// </summary>
        internal bool IsInsideTable { get; set; }

        internal bool IsTextBoxTable { get; set; }

        /// <summary>
        /// The format of the text box a table was made from.
        /// </summary>
        internal TextBoxFormat SourceTextBoxFormat { get; set; }

        /// <summary>
        /// The tracked change of the table's grid, or null where the grid has none; OriginalColumnWidths then
        /// holds the grid before the change.
        /// </summary>
        internal object TableGrids { get; set; }

        internal object m_tblGridChange
        {
            get { return TableGrids; }
            set { TableGrids = value; }
        }

        internal List<float> OriginalColumnWidths
        {
            get { return gridChangeColumns; }
        }

        /// <summary>
        /// The table's properties that the DOCX reader kept as XML, written back as read.
        /// </summary>
        internal XmlTableFormat XmlFormat
        {
            get { return xmlTableFormat ?? (xmlTableFormat = new XmlTableFormat(this)); }
        }

        /// <summary>
        /// The table's properties before a tracked change (the DOCX reader's tblPrChange), kept apart from the
        /// current ones.
        /// </summary>
        internal XmlTableFormat PreviousXmlFormat
        {
            get { return previousXmlTableFormat ?? (previousXmlTableFormat = new XmlTableFormat(this)); }
        }

        /// <summary>
        /// Gives the table the style of the name.
        /// </summary>
        internal void SetStyleByName(string styleName)
        {
            StyleName = styleName;
        }

        /// <summary>
        /// Hears of a change of the table's format (the rows read the table's format where they have none of
        /// their own).
        /// </summary>
        internal void OnFormatChanged(FormatBase format, int propKey)
        {
        }

        /// <summary>
        /// Puts a table of the numbers of rows and cells, each cell with an empty paragraph, in place of the rows.
        /// </summary>
        public void ResetCells(int rowCount, int columnCount)
        {
            rows.Clear();
            for (int i = 0; i < rowCount; i++)
            {
                TableRow row = AddRow();
                for (int j = 0; j < columnCount; j++)
                {
                    row.AddCell().AddParagraph();
                }
            }
        }

        /// <summary>
        /// Tells whether the table has no rows.
        /// </summary>
        internal bool IsEmpty()
        {
            return rows.Count == 0;
        }

        /// <summary>
        /// Tells whether every row of the table is a deleted revision.
        /// </summary>
        internal bool IsContentDeleted()
        {
            foreach (TableRow row in rows)
            {
                if (!row.c_O3W)
                {
                    return false;
                }
            }
            return rows.Count > 0;
        }

        /// <summary>
        /// Every match of the pattern in the table's cells.
        /// </summary>
        internal c_GDB FindMatches(Regex pattern)
        {
            c_GDB result = new c_GDB();
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    result.AddRange(cell.FindMatches(pattern));
                }
            }
            return result;
        }

        /// <summary>
        /// The body item the table stands for in its section's body: the outermost table it is in, or itself.
        /// </summary>
        internal BodyItem c_O21()
        {
            TableCell cell = Owner as TableCell;
            return cell != null ? cell.c_O21() : this;
        }

        /// <summary>
        /// Appends an empty row, and returns it.
        /// </summary>
        public TableRow AddRow()
        {
            TableRow row = new TableRow(Document);
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// Appends a row: with isCopyFormat it takes the last row's format, with autoPopulateCells as many cells as
        /// the last row (each from TableRow.AddCell(isCopyFormat)). The readers pass false for both, for an empty row.
        /// </summary>
        internal TableRow AddRow(bool isCopyFormat, bool autoPopulateCells)
        {
            TableRow last = LastRow;
            TableRow row = AddRow();
            if (last != null && isCopyFormat)
            {
                row.RowFormat.c_MMW(last.RowFormat);
            }
            if (last != null && autoPopulateCells)
            {
                for (int i = 0; i < last.Cells.Count; i++)
                {
                    row.AddCell(isCopyFormat);
                }
            }
            return row;
        }

        /// <summary>
        /// Copies the table with copies of its rows and format.
        /// </summary>
        internal override object c_NV1()
        {
            Table table = (Table)base.c_NV1();
            table.rows = new TableRowCollection(table);
            rows.AddToCollection(table.rows);
            table.gridColumns = new List<float>(gridColumns);
            table.gridChangeColumns = new List<float>(gridChangeColumns);
            table.xmlTableFormat = null;
            table.previousXmlTableFormat = null;
            table.rowFormat = null;
            if (rowFormat != null)
            {
                table.TableFormat.c_MMW(rowFormat);
            }
            return table;
        }

        internal override void c_WNW(WordDocument document, OwnerHolder owner)
        {
            base.c_WNW(document, owner);
            foreach (TableRow row in rows)
            {
                row.c_WNW(document, this);
            }
        }

        #region BodyItem

        public override TextSelection Find(Regex pattern)
        {
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    TextSelection selection = cell.Find(pattern);
                    if (selection != null)
                    {
                        return selection;
                    }
                }
            }
            return null;
        }

        public override int Replace(Regex pattern, string replace)
        {
            int count = 0;
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    count += cell.Replace(pattern, replace);
                }
            }
            return count;
        }

        public override int Replace(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            return Replace(TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord), replace);
        }

        public override int Replace(Regex pattern, TextSelection textSelection)
        {
            return Replace(pattern, textSelection, false);
        }

        public override int Replace(Regex pattern, TextSelection textSelection, bool saveFormatting)
        {
            int count = 0;
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    count += cell.Replace(pattern, textSelection, saveFormatting);
                }
            }
            return count;
        }

        internal override c_GDB FindFirst(Regex pattern)
        {
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    c_GDB selections = cell.FindMatches(pattern);
                    if (selections != null && selections.Count > 0)
                    {
                        return selections;
                    }
                }
            }
            return null;
        }

        internal override BodyItem GetNextItem()
        {
            BodyItem next = NextSibling as BodyItem;
            if (next != null)
            {
                return next;
            }
            return OwnerBody != null ? GetNextInSection(OwnerBody.Owner as Section) : null;
        }

        internal override void Cleanup()
        {
            foreach (TableRow row in rows)
            {
                row.c_ZNB();
            }
        }

        internal override void UpdateRevisions(bool accept)
        {
            foreach (TableRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    foreach (BodyItem item in cell.c_FTD)
                    {
                        item.UpdateRevisions(accept);
                    }
                }
            }
            hasChildRevisions = false;
            hasFormatRevision = false;
        }

        internal override bool GetIsInsertRevision()
        {
            return isInsertRevision;
        }

        internal override bool GetIsDeleteRevision()
        {
            return isDeleteRevision;
        }

        internal override bool GetHasFormatRevision()
        {
            return hasFormatRevision;
        }

        internal override bool GetHasChildRevisions()
        {
            return hasChildRevisions;
        }

        internal override void AcceptInsertRevisions()
        {
            isInsertRevision = false;
        }

        internal override void RejectInsertRevisions()
        {
            if (isInsertRevision)
            {
                c_BLW();
            }
        }

        internal override void AcceptDeleteRevisions()
        {
            if (isDeleteRevision)
            {
                c_BLW();
            }
        }

        internal override void RejectDeleteRevisions()
        {
            isDeleteRevision = false;
        }

        internal override bool HasRevision()
        {
            return isInsertRevision || isDeleteRevision || hasFormatRevision || hasChildRevisions;
        }

        internal override void SetFormatRevision(bool value)
        {
            hasFormatRevision = value;
        }

        internal override void SetChildRevisions(bool value)
        {
            hasChildRevisions = value;
        }

        internal override void SetDeleteRevision(bool value)
        {
            isDeleteRevision = value;
        }

        internal override void SetInsertRevision(bool value)
        {
            isInsertRevision = value;
        }

        #endregion

        /// <summary>
        /// The parts the XML format keeps of a table: its rows and its format; its "type" tells the body's item
        /// collection to read it back as a table.
        /// </summary>
        internal override void c_LU1()
        {
            c_K1A.SetStoreValue("rows", rows);
            c_K1A.SetStoreValue("table-format", TableFormat);
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", NodeType.Table);
        }
    }
}
