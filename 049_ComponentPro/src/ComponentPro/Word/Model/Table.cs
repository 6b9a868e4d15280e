// Written from its callers (048/049's readers, writers, layout and samples): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// A table: its rows, each of cells that hold text bodies.
    /// </summary>
    public partial class Table : BodyItem, ICompositeNode
    {
        private readonly TableRowCollection rows;
        private bool isInsertRevision;
        private bool isDeleteRevision;
        private bool hasFormatRevision;
        private bool hasChildRevisions;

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
        /// Appends an empty row, and returns it.
        /// </summary>
        public TableRow AddRow()
        {
            TableRow row = new TableRow(Document);
            rows.Add(row);
            return row;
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
            return Replace(Paragraph.BuildRegex(given, caseSensitive, wholeWord), replace);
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
                    c_GDB selections = cell.c_P21(pattern);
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
    }
}
