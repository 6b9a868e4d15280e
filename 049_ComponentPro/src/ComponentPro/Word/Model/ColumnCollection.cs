// Written from its callers (048/049's readers, writers and layout): a section's text columns; no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The text columns of a section.
    /// </summary>
    public class ColumnCollection : CollectionImpl
    {
        internal ColumnCollection(Section section) : base(section.Document, section)
        {
        }

        /// <summary>
        /// Gets the column at the index.
        /// </summary>
        public Column this[int index]
        {
            get { return (Column)InnerList[index]; }
        }

        /// <summary>
        /// Adds a column, and returns its index.
        /// </summary>
        public int Add(Column column)
        {
            column.c_DNW(c_NLW);
            return InnerList.Add(column);
        }

        /// <summary>
        /// Removes every column.
        /// </summary>
        public void Clear()
        {
            InnerList.Clear();
        }

        /// <summary>
        /// The section whose columns these are.
        /// </summary>
        internal Section OwnerSection
        {
            get { return (Section)c_NLW; }
        }
    }
}
