// Written from its caller (the .doc writer DocWriter): the table grid from the row's cell widths.
namespace ComponentPro.Word
{
    public partial class RowFormat
    {
        /// <summary>
        /// Fills the table's grid (column positions in twips, from 0) from the row's cell widths when the table
        /// has none, as the .doc writer reads the grid for the cells' widths.
        /// </summary>
        internal void FillGridFromCellWidths()
        {
            TableRow row = Row;
            if (row == null || row.c_APW == null || row.c_APW.Columns.Count != 0)
                return;
            System.Collections.Generic.List<float> grid = row.c_APW.Columns;
            float position = 0f;
            grid.Add(position);
            for (int i = 0; i < row.Cells.Count; i++)
            {
                position += (float)System.Math.Round(row.Cells[i].Width * 20f);
                grid.Add(position);
            }
        }
    }
}
