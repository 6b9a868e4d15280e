using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.Instrumentation.Framework.UI.UIGridView
{
    /// <summary>
    /// An item collection.
    /// </summary>
    public class UIGridViewItemCollection
    {
        #region Data members

        private object eventLock = new object();
        private UIGridViewItem[] m_collection = null;
        private UIGridViewItemList m_columnList = null;
        private UIGridViewItemList m_rowList = null;
        private UIGridViewHeader m_allHeader = null;
        private UIGridViewHeader[] m_columnHeader = null;
        private UIGridViewHeader[] m_rowHeader = null;
        private Size m_dimension;

        #endregion

        #region Public properties

        /// <summary>
        /// All items in this group.
        /// </summary>
        public UIGridViewItem[] All { get { return m_collection; } }

        /// <summary>
        /// Groups items belong to same column as one array.
        /// </summary>
        public UIGridViewItemList Column { get { return m_columnList; } }

        /// <summary>
        /// Groups items belong to same row as one array.
        /// </summary>
        public UIGridViewItemList Row { get { return m_rowList; } }

        /// <summary>
        /// Header that contains all items.
        /// </summary>
        public UIGridViewHeader AllHeader { get { return m_allHeader; } }

        /// <summary>
        /// Headers that correspond to each array in <see cref="Column"/>.
        /// </summary>
        public UIGridViewHeader[] ColumnHeader { get { return m_columnHeader; } }

        /// <summary>
        /// Headers that correspond to each array in <see cref="Row"/>.
        /// </summary>
        public UIGridViewHeader[] RowHeader { get { return m_rowHeader; } }

        /// <summary>
        /// Indicates if all items are selected.
        /// </summary>
        public bool AllSelected
        {
            get {
                // The check runs over whichever header set is shorter: column headers when the
                // grid is taller than wide, otherwise row headers. Either set covers every item,
                // so both give the same answer when headers track their items.
                if (m_dimension.Width < m_dimension.Height)
                    return !ColumnHeader.Any(header => !header.Selected);
                else
                    return !RowHeader.Any(header => !header.Selected);
            }
            set {
                UIGridViewHeader header;
                // Setting goes through the shorter header set, just as the getter reads it, so
                // each item is written once.
                if (m_dimension.Width < m_dimension.Height)
                    for (int i = 0; i < ColumnHeader.Length; i++) {
                        header = ColumnHeader[i];
                        header.Selected = value;
                    }
                else
                    for (int i = 0; i < RowHeader.Length; i++) {
                        header = RowHeader[i];
                        header.Selected = value;
                    }

            }
        }

        /// <summary>
        /// Indicates if any one item is selected.
        /// </summary>
        public bool AnySelected
        {
            get {
                // This scans the shorter set of groups and stops at the first selected one.
                if (m_dimension.Width < m_dimension.Height) {
                    for (int i = 0; i < m_dimension.Width; i++)
                        if (Column[i].AnySelected)
                            return true;
                } else {
                    for (int i = 0; i < m_dimension.Height; i++)
                        if (Row[i].AnySelected)
                            return true;
                }
                // An empty grid has nothing selected.
                return false;
            }
        }

        /// <summary>
        /// Number of items in this group.
        /// </summary>
        public int Count { get { return m_collection.Length; } }

        /// <summary>
        /// Gets a item object from index. Second overload provides access by position.
        /// The indexed item matches the one on GUI if the distance is measured from left-bottom corner.
        /// </summary>
        /// <param name="index">index of the item.</param>
        /// <returns>Returned item object.</returns>
        public UIGridViewItem this[int index] { get { return m_collection[index]; } }

        /// <summary>
        /// Gets a item object from position.
        /// The indexed item matches the one on GUI if the distance is measured from left-bottom corner.
        /// </summary>
        /// <param name="position">column and row number of the item.</param>
        /// <returns>Returned item object.</returns>
        public UIGridViewItem this[Point position] { get { return this[position.X, position.Y]; } }

        /// <summary>
        /// Gets a item object from index.
        /// The indexed item matches the one on GUI if the distance is measured from left-bottom corner.
        /// </summary>
        /// <param name="column">column number of the item.</param>
        /// <param name="row">row number of the item.</param>
        /// <returns>Returned item object.</returns>
        public UIGridViewItem this[int column, int row] { get { return m_collection[column + row * m_dimension.Width]; } }

        /// <summary>
        /// Indexer to access a group of items in a square that takes point1 and point2 for diagonal corners.
        /// </summary>
        /// <param name="point1">Point 1.</param>
        /// <param name="point2">Point 2.</param>
        /// <returns>An array of items.</returns>
        public UIGridViewItem[] this[Point point1, Point point2]
        {
            get {
                int left = Math.Min(point1.X, point2.X);
                int right = Math.Max(point1.X, point2.X);
                int bottom = Math.Min(point1.Y, point2.Y);
                int top = Math.Max(point1.Y, point2.Y);

                // The result holds (right - left + 1) * (top - bottom + 1) items in row-major
                // order, bottom row first. For example, corners (1,0) and (2,1) in a 4-column grid
                // give 2 * 2 = 4 items: indices 1, 2, 5, 6.
                UIGridViewItem[] matrix = new UIGridViewItem[(right - left + 1) * (top - bottom + 1)];
                // The corners are not bounds-checked. A column past Width - 1 wraps into the next
                // row, and a row past Height - 1 throws IndexOutOfRangeException.
                for (int mat = 0, col_row = left + bottom * m_dimension.Width; mat < matrix.Length; mat++, col_row++) {
                    matrix[mat] = m_collection[col_row];
                    // When the walk reaches the right edge of the rectangle, skip ahead to the
                    // left edge of the next row. With Width 4, left 1 and right 2, index 2
                    // advances by 4 - 1 - 1 = 2, and the loop increment then brings it to 5.
                    if (col_row % m_dimension.Width == right)
                        col_row += m_dimension.Width-1-(right-left);
                }
                return matrix;
            }
        }

        /// <summary>
        /// Occurs when any of the items in this group changes its selected value.
        /// </summary>
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged
        {
            // A handler added here is attached to every item and header that exists at that
            // moment. Everything is built in the constructor, so this covers the whole grid.
            add {
                // The lock keeps concurrent add and remove calls from interleaving across the many
                // subscriptions.
                lock (eventLock) {
                    foreach (UIGridViewItem item in m_collection)
                        item.SelectedChanged += value;
                    foreach (UIGridViewHeader header in m_columnHeader)
                        header.SelectedChanged += value;
                    foreach (UIGridViewHeader header in m_rowHeader)
                        header.SelectedChanged += value;
                    m_allHeader.SelectedChanged += value;
                }
            }
            // Removal goes through the same set of items and headers as add, so the subscriptions
            // match.
            remove {
                lock (eventLock) {
                    foreach (UIGridViewItem item in m_collection)
                        item.SelectedChanged -= value;
                    foreach (UIGridViewHeader header in m_columnHeader)
                        header.SelectedChanged -= value;
                    foreach (UIGridViewHeader header in m_rowHeader)
                        header.SelectedChanged -= value;
                    m_allHeader.SelectedChanged -= value;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p">Properties of the grid view.</param>
        public UIGridViewItemCollection(UIGridViewProperties p)
        {
            int i;

            // Width is the number of columns and Height is the number of rows. Every index
            // calculation in this class depends on this.
            m_dimension = new Size(p.NumOfColumns, p.NumOfRows);

            m_collection = new UIGridViewItem[m_dimension.Width * m_dimension.Height];
            for (i = 0; i < m_collection.Length; i++) {
                m_collection[i] = new UIGridViewItem(p);
                // Position is (column, row), taken from the linear index. With Width 4, index 6
                // becomes (2, 1).
                m_collection[i].Position = new Point(i % m_dimension.Width, i / m_dimension.Width);
            }

            // Both lists share the same item objects, so a selection made through a column shows
            // up in the rows as well.
            m_columnList = new UIGridViewItemList(m_collection, m_dimension, true);
            m_rowList = new UIGridViewItemList(m_collection, m_dimension, false);

            m_columnHeader = new UIGridViewHeader[m_dimension.Width];
            for (i = 0; i < m_columnHeader.Length; i++) {
                m_columnHeader[i] = new UIGridViewHeader(Column[i]);
                // A row of -1 marks a column header as sitting outside the item area.
                m_columnHeader[i].Position = new Point(i, -1);
            }

            m_rowHeader = new UIGridViewHeader[m_dimension.Height];
            for (i = 0; i < m_rowHeader.Length; i++) {
                m_rowHeader[i] = new UIGridViewHeader(Row[i]);
                // A column of -1 marks a row header as sitting outside the item area.
                m_rowHeader[i].Position = new Point(-1, i);
            }

            // The all-header is built from the column and row headers, so it has to come after
            // both of them.
            m_allHeader = new UIGridViewHeader(m_columnHeader, m_rowHeader);
            m_allHeader.Position = new Point(-1, -1);
        }

        #endregion
    }
}
