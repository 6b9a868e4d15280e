/*
 * Holds one bookmark's name, start and end positions, an optional column range and an index, all
 * readable and mostly writable through accessors. The column fields are filled only when the
 * constructor is told the bookmark has columns, and c_HBC returns an independent copy.
 */
namespace ComponentPro.Word
{
    internal class BookmarkInfo
    {
        private string _name;
        private int _start;
        private int _end;
        private bool _hasColumns;
        /// <summary>
        /// Both column fields start at -1 and keep that value when the constructor receives
        /// hasColumns false, whatever column arguments are passed.
        /// </summary>
        private int _firstColumn = -1;
        private int _lastColumn = -1;
        private int _index;
        
        internal BookmarkInfo(string name, int start, int end,
            bool hasColumns, int firstColumn, int lastColumn)
        {
            _name = name;
            _start = start;
            _end = end;
            if (hasColumns)
            {
                _hasColumns = hasColumns;
                _firstColumn = firstColumn;
                // The last column is stored one below the argument: firstColumn 2 and lastColumn 5
                // give FirstColumn 2 and LastColumn 4.
                _lastColumn = lastColumn - 1;
            }
        }

        #region accessors
        internal string c_OZ
        {
            get { return (_name); }
            set { _name = value; }
        }
        internal int c_UPW
        {
            get { return (_end); }
            set { _end = value; }
        }
        internal int c_DCX
        {
            get { return (_start); }
            set { _start = value; }
        }
        /// <summary>
        /// Read-only, so only the constructor can turn the column range on.
        /// </summary>
        internal bool HasColumns
        {
            get { return (_hasColumns); }
        }
        internal int FirstColumn
        {
            get { return (_firstColumn); }
            set { _firstColumn = value; }
        }
        internal int LastColumn
        {
            get { return (_lastColumn); }
            set { _lastColumn = value; }
        }
        internal int Index
        {
            get { return (_index); }
            set { _index = value; }
        }

        #endregion accessors

        /// <summary>
        /// MemberwiseClone copies every field, and all of them are value types or an immutable
        /// string, so setters on the clone leave the original unchanged.
        /// </summary>
        internal BookmarkInfo c_HBC()
        {
            BookmarkInfo clone = (BookmarkInfo)MemberwiseClone();
            return (clone);
        }
    }
}
