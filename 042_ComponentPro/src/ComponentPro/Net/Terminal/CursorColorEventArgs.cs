/*
 * Reports a cursor colour change to handlers. It carries the cursor's new fore and back colours,
 * which handlers may overwrite. It also carries read-only facts about the cell under the cursor:
 * that cell's own colours, whether it is selected, and whether the cursor blinks. Colours are
 * plain integers taken exactly as the caller passes them. Only code in this assembly can create
 * it, and it is marked serializable.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides information of console cursor color changes.
    /// </summary>
    [Serializable]
    public class CursorColorEventArgs : EventArgs
    {
        private int backColor;
        private bool blink;
        private int cellBackColor;
        private int cellForeColor;
        private int foreColor;
        private bool isSelected;

        /// <summary>
        /// Selection defaults to false when it is not passed, so callers that ignore selection
        /// report an unselected cell.
        /// </summary>
        internal CursorColorEventArgs(
            bool noBlink,
            int cellFore,
            int cellBack,
            int fore,
            int back,
            bool selected = false)
        {
            // The caller passes a no-blink flag, so it is inverted here; noBlink true gives Blink
            // false.
            Blink = !noBlink;
            CellForeColor = cellFore;
            CellBackColor = cellBack;
            ForeColor = fore;
            BackColor = back;
            IsSelected = selected;
        }

        /// <summary>
        /// Gets or sets the new background color of the cursor.
        /// </summary>
        /// <value>The background color.</value>
        public int BackColor
        {
            get { return this.backColor; }
            // Writable so a handler can replace the colour; the raiser can read the new value back
            // from this object after the event.
            set { this.backColor = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the cursor should blink.
        /// </summary>
        /// <value><c>true</c> if the cursor should blink; otherwise, <c>false</c>.</value>
        public bool Blink
        {
            get { return this.blink; }
            private set { this.blink = value; }
        }

        /// <summary>
        /// Gets the color of the cell background of character under the cursor.
        /// </summary>
        /// <value>The cell color of the background.</value>
        public int CellBackColor
        {
            get { return this.cellBackColor; }
            private set { this.cellBackColor = value; }
        }

        /// <summary>
        /// Gets the color of the cell foreground of the character under the cursor.
        /// </summary>
        /// <value>The cell color of the foreground.</value>
        public int CellForeColor
        {
            get { return this.cellForeColor; }
            private set { this.cellForeColor = value; }
        }

        /// <summary>
        /// Gets or sets the new foreground color of the cursor.
        /// </summary>
        /// <value>The foreground color.</value>
        public int ForeColor
        {
            get { return this.foreColor; }
            // As with BackColor, a handler may change this value.
            set { this.foreColor = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the cell under the cursor is selected.
        /// </summary>
        /// <value><c>true</c> if the cell under the cursor is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return this.isSelected; }
            private set { this.isSelected = value; }
        }
    }
}
