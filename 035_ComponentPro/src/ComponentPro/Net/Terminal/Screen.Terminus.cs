using System;
using System.Drawing;
using System.Security;
using ComponentPro.Resources;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Represents the virtual screen of the terminal.
    /// </summary>
    public class Screen
    {
        /// <summary>
        /// Every accessor checks row and column against the current terminus size, which SetSize
        /// can change between calls.
        /// </summary>
        private Terminus _terminus;
        private CombinedOutputStream _channel;
        private VirtualTerminal _terminal;

        /// <summary>
        /// Internal.
        /// </summary>
        internal Screen(Terminus terminus, CombinedOutputStream channel)
        {
            _terminus = terminus;
            _channel = channel;
        }

        /// <summary>
        /// Internal.
        /// </summary>
        internal void SetTerminal(VirtualTerminal terminal)
        {
            _terminal = terminal;
        }

        /// <summary>
        /// Gets the row the cursor is currently on.
        /// </summary>
        public int CursorRow { get { return _terminus.CursorRow; } }

        /// <summary>
        /// Gets the column the cursor is currently on.
        /// </summary>
        public int CursorColumn { get { return _terminus.CursorColumn; } }

        /// <summary>
        /// Gets a value that indicates whether the cursor is visible on the current screen.
        /// </summary>
        public bool CursorVisible
        {
            get
            {
                // A style value of zero means no cursor styling at all: it reads as invisible and
                // the setter ignores changes.
                TerminalCursorStyles styles = _terminus.CursorStyles;
                return (int)styles != 0 && (styles & TerminalCursorStyles.Invisible) != TerminalCursorStyles.Invisible;
            }
            set
            {
                TerminalCursorStyles styles = _terminus.CursorStyles;
                if ((int)styles == 0)
                    return;

                if (value)
                {
                    // XOR clears the Invisible bit only because the check above proved it was set.
                    if ((styles & TerminalCursorStyles.Invisible) == TerminalCursorStyles.Invisible)
                        styles ^= TerminalCursorStyles.Invisible;
                }
                else
                {
                    if ((styles & TerminalCursorStyles.Invisible) != TerminalCursorStyles.Invisible)
                        styles |= TerminalCursorStyles.Invisible;
                }
                _terminus.CursorStyles = styles;
            }
        }

        /// <summary>
        /// Gets the character at the specified cell on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <returns>The character at the specified cell on the screen.</returns>
        public Char GetCharacter(int row, int column)
        {
            // Rows and columns are zero-based and must be below the current Rows and Columns.
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            return _terminus.GetCharacter(row, column);
        }

        /// <summary>
        /// Gets the foreground color of the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <returns>The foreground color of the specified cell character.</returns>
        public Color GetForegroundColor(int row, int column)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            return _terminus.GetForegroundColor(row, column);
        }

        /// <summary>
        /// Sets the foreground color of the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <param name="value">the foreground color of the specified cell character.</param>
        public void SetForegroundColor(int row, int column, Color value)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            _terminus.SetForegroundColor(row, column, value);
        }

        /// <summary>
        /// Gets the background color of the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <returns>The background color of the specified cell character.</returns>
        public Color GetBackgroundColor(int row, int column)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            return _terminus.GetBackgroundColor(row, column);
        }

        /// <summary>
        /// Sets the background color of the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <param name="value">the background color of the specified cell character.</param>
        public void SetBackgroundColor(int row, int column, Color value)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            _terminus.SetBackgroundColor(row, column, value);
        }

        /// <summary>
        /// Gets the styles applied to the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <returns>The cursor style.</returns>
        public TerminalCursorStyles GetScreenStyle(int row, int column)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            return _terminus.GetCharStyle(row, column);
        }

        /// <summary>
        /// Sets the style of the specified cell character on the screen.
        /// </summary>
        /// <param name="row">The row of the cell.</param>
        /// <param name="column">The column of the cell.</param>
        /// <param name="value">The character style.</param>
        public void SetCharacterStyle(int row, int column, TerminalCursorStyles value)
        {
            if (row < 0 || row >= _terminus.Rows)
                throw new ArgumentOutOfRangeException("row", row, "Value out of range.");
            if (column < 0 || column >= _terminus.Columns)
                throw new ArgumentOutOfRangeException("column", column, "Value out of range.");

            _terminus.SetCharStyle(row, column, value);
        }
    }
}
