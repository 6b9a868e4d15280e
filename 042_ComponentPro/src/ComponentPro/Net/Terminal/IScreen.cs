/*
 * Adds to IScreenBuffer a screen that reads rows, writes text, tracks and saves the cursor, and
 * raises CursorMoved and Changed. BeginUpdate and EndUpdate bracket a batch of changes, and
 * SyncRoot provides a lock object.
 */
using System;
using System.Text;

namespace ComponentPro.Net.Terminal
{
    internal interface IScreen : IScreenBuffer
    {
        /// <summary>
        /// Appends length characters of the row, starting at startColumn, to the caller's builder.
        /// </summary>
        void GetText(int row, int startColumn, int length, StringBuilder output);

        TerminalCell[] GetLine(int row);

        void BeginUpdate();

        void EndUpdate();

        void Reset();

        void Clear();

        void SaveCursor();

        void RestoreCursor();

        void Write(string text);

        TerminalCell[] CurrentLine { get; }

        int CursorColumn { get; }

        int CursorRow { get; }

        object SyncRoot { get; }

        IScreenHost Host { get; set; }

        event EventHandler CursorMoved;

        event EventHandler Changed;
    }
}
