// Written from its callers (048/049's cell collections and writers): the first and last column of a cell group
// bookmark under the names they call.
namespace ComponentPro.Word
{
    public partial class BookmarkStart
    {
        internal int FirstCell
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        internal int FirstColumnIndex
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        internal int FirstCol
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        internal int ColumnFirst
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        internal int LastCell
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        internal int LastColumnIndex
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        internal int LastCol
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        internal int ColumnLast
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }
    }
}
