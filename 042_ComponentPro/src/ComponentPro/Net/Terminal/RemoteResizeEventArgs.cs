using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides information about terminal resize event.
    /// </summary>
    [Serializable]
    public class RemoteResizeEventArgs : EventArgs
    {
        /// <summary>
        /// Set in the constructor and changeable through the properties, so handlers can adjust the
        /// size.
        /// </summary>
        int columns;
        int rows;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteResizeEventArgs"/> class.
        /// </summary>
        /// <param name="columns">New number of columns.</param>
        /// <param name="rows">New number of rows.</param>
        public RemoteResizeEventArgs(int columns, int rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        /// <summary>
        /// Gets or sets the new number of columns.
        /// </summary>
        public int Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        /// <summary>
        /// Gets or sets the new number of rows.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            set { rows = value; }
        }
    }
}
