// Written from their callers (c_PWA, ParagraphFormatMapper, and in 048 TableRow and 049 CompositeNode, c_JXA.2,
// ComponentPro.Word.Silverlight): names the .doc writer and the readers give members RowFormat.3.cs declares.
namespace ComponentPro.Word
{
    public partial class RowFormat
    {
        /// <summary>The row's table properties (TAP) as read; null once they are applied to the row.</summary>
        internal c_E7A c_QYW
        {
            get { return TableProperties; }
            set { TableProperties = value; }
        }

        /// <summary>Whether the row's format changed since it was read (the writer then builds its table
        /// properties from the row).</summary>
        internal bool c_OYW
        {
            get { return IsChanged; }
            set { IsChanged = value; }
        }

        /// <summary>The width before the row's first cell in points (sprmTWidthBefore).</summary>
        internal float c_EXX
        {
            get { return WidthBefore; }
            set { WidthBefore = value; }
        }

        /// <summary>
        /// Fills the table's grid (column positions in twips, from 0) from the row's cell widths when the table
        /// has none, as the .doc writer reads the grid for the cells' widths.
        /// </summary>
        internal void c_F3W()
        {
            TableRow row = Row;
            if (row == null || row.c_APW == null || row.c_APW.c_QXA.Count != 0)
                return;
            System.Collections.Generic.List<float> grid = row.c_APW.c_QXA;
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
