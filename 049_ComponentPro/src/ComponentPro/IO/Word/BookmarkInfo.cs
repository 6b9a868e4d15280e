/*
 * Holds one bookmark's name, its start and end positions and an optional inclusive column range,
 * and can return an independent copy of itself.
 */
using System;


namespace ComponentPro.IO.Word
{
    internal class BookmarkInfo
    {

        private String bookmarkName;

        private int startPosition;
        private int endPosition;
        private bool hasColumnRange;

        private int bookmarkIndex;

        /// <summary>
        /// Both columns stay -1 unless the constructor is told the bookmark has columns.
        /// </summary>
        private int firstColumn = -1;
        private int lastColumn = -1;

        internal BookmarkInfo(String name, int start, int end, bool hasColumns, int columnFirst, int columnLimit)
        {
            bookmarkName = name;
            startPosition = start;
            endPosition = end;

            if (hasColumns)
            {
                hasColumnRange = hasColumns;
                firstColumn = columnFirst;
                // The incoming column limit is exclusive and is stored as an inclusive last
                // column: columnFirst 2 with columnLimit 5 gives columns 2 to 4.
                lastColumn = columnLimit - 1;
            }
        }

        internal String c_OZ
        {
            get { return bookmarkName; }
            set { bookmarkName = value; }
        }

        internal int c_UPW
        {

            get { return endPosition; }
            set { endPosition = value; }
        }

        internal int c_DCX
        {

            get { return startPosition; }
            set { startPosition = value; }
        }

        internal bool HasColumns
        {
            get { return hasColumnRange; }
        }

        internal int FirstColumn
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }
        internal int LastColumn
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        internal int Index
        {
            get { return bookmarkIndex; }
            set { bookmarkIndex = value; }
        }

        internal BookmarkInfo c_HBC()
        {
          // MemberwiseClone copies every field, and all of them are value types or a string, so
          // changing the copy leaves this instance as it was.
          return  (BookmarkInfo)this.MemberwiseClone();
        }
    }
}
