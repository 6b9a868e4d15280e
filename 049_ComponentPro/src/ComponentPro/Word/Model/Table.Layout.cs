// Written from its callers (the widget layouters ElementLayouter, FlowItemsLayouter, TableLayouter and the renderer DocumentRenderer): the table as the table
// widget the page layouter lays out, its rows and cells, and its layout information.
namespace ComponentPro.Word
{
    public partial class Table : ITableWidget
    {
        /// <summary>
        /// The table's layout information: whether it floats (text wraps around it), the widths of its columns (those
        /// of its row with the most cells; a cell with a width set keeps it), its width and its side paddings.
        /// </summary>
        protected override void CreateLayoutInfo()
        {
            TableGridLayoutInfo info = new TableGridLayoutInfo();
            info.WrapTextAround = TableFormat.WrapTextAround;
            int widest = ((ITableWidget)this).c_XM2;
            if (widest >= 0)
            {
                CellCollection cells = Rows[widest].Cells;
                info.ColumnWidths = new float[cells.Count];
                info.FixedColumns = new bool[cells.Count];
                for (int i = 0; i < cells.Count; i++)
                {
                    info.FixedColumns[i] = cells[i].HasWidth;
                    info.ColumnWidths[i] = cells[i].HasWidth ? cells[i].Width : 0f;
                    info.c_VQH += info.ColumnWidths[i];
                }
            }
            info.LeftPadding = TableFormat.Paddings.Left;
            info.RightPadding = TableFormat.Paddings.Right;
            c_T41 = info;
        }

        TableGridLayoutInfo ITableWidget.GridLayoutInfo
        {
            get { return ((ILayoutWidget)this).WidgetLayoutInfo as TableGridLayoutInfo; }
        }

        /// <summary>The index of the row with the most cells (-1 for a table with no rows).</summary>
        int ITableWidget.c_XM2
        {
            get
            {
                int widest = -1;
                for (int i = 0; i < Rows.Count; i++)
                    if (widest < 0 || Rows[i].Cells.Count > Rows[widest].Cells.Count)
                        widest = i;
                return widest;
            }
        }

        /// <summary>The number of columns: the cells of the row with the most.</summary>
        int ITableWidget.c_YM2
        {
            get
            {
                int widest = ((ITableWidget)this).c_XM2;
                return widest < 0 ? 0 : Rows[widest].Cells.Count;
            }
        }

        int ITableWidget.c_ZM2
        {
            get { return Rows.Count; }
        }

        ILayoutWidgetContainer ITableWidget.c_HL2(int row, int column)
        {
            return Rows[row].Cells[column];
        }

        ILayoutWidget ITableWidget.c_JL2(int row)
        {
            return Rows[row];
        }

        void ILayoutWidget.Draw(DocumentRenderer renderer, LaidOutWidget layout)
        {
            renderer.c_KL2(this, layout);
        }
    }
}
