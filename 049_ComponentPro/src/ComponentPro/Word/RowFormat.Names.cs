// Written from their callers (TableRow, the node XML writers of rows and cells, the DOCX and .doc writers, the
// WordML reader): a row format's members under the names they use.
namespace ComponentPro.Word
{
    public partial class RowFormat
    {
        /// <summary>Whether the row is backed by its sprms (the node XML writes them as they are).</summary>
        internal bool c_UN2()
        {
            return HasSprms();
        }

        /// <summary>Loads every value the sprms hold into memory, so that the row keeps them when its sprms are
        /// dropped.</summary>
        internal void LoadAllSprmValues()
        {
            if (sprmList == null)
                return;
            int[] keys = { BordersKey, PaddingsKey, CellSpacingKey, LeftIndentKey, HeightKey, IsAutoResizedKey,
                IsBreakAcrossPagesKey, BidiKey, HorizontalAlignmentKey, BackColorKey, PositioningKey };
            foreach (int key in keys)
                EnsurePropertyLoaded(key);
            _ = WidthBefore; // its getter keeps the value it reads
        }
    }

    public partial class CellFormat
    {
        /// <summary>The format of the row the cell is in, whose sprms hold the cell's properties.</summary>
        internal RowFormat c_D3Z
        {
            get
            {
                TableCell cell = c_NLW as TableCell;
                return cell != null && cell.OwnerRow != null ? cell.OwnerRow.RowFormat : null;
            }
        }
    }
}
