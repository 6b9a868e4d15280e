// Written from its callers (048/049's writers and collections): TableRow's and TableCell's members under the names they call.
namespace ComponentPro.Word
{
    public partial class TableRow
    {
        /// <summary>
        /// The table that holds the row.
        /// </summary>
        internal Table ParentTable
        {
            get { return c_APW; }
        }

        internal Table c_MOW
        {
            get { return c_APW; }
        }

        /// <summary>
        /// The row's cells changed (or are about to): its layout information is made anew.
        /// </summary>
        internal void MakeItDirty()
        {
            c_T41 = null;
        }

        internal void PrepareCellsChange()
        {
            c_T41 = null;
        }

        /// <summary>
        /// Whether the row is an inserted (c_P3W) or deleted (c_O3W) revision, under the writers' names.
        /// </summary>
        internal bool c_Z2W
        {
            get { return c_P3W; }
        }

        internal bool _tableRowInsert
        {
            get { return c_P3W; }
        }

        internal bool c_Y2W
        {
            get { return c_O3W; }
        }

        internal bool _tableRowDelete
        {
            get { return c_O3W; }
        }

        internal bool DeleteMarkInDeleteParentRow
        {
            get { return c_O3W; }
        }

        internal bool InsertMarkInDeleteParentRow
        {
            get { return c_P3W; }
        }
    }

    public partial class TableCell
    {
        /// <summary>
        /// The cell's index in its row.
        /// </summary>
        internal int c_GMW()
        {
            return GetCellIndex();
        }

        /// <summary>
        /// The cell's character format.
        /// </summary>
        internal CharacterFormat c_QMW
        {
            get { return c_FLW; }
        }

        /// <summary>
        /// The cell's format before a tracked change of its properties.
        /// </summary>
        internal CellFormat PreviousPropertyFormat
        {
            get { return c_PVX; }
        }
    }
}
