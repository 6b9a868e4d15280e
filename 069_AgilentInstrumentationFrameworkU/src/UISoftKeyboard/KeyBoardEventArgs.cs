/*
 * Event data that carries one pressed key's text as a string, set once in the constructor and read
 * through KeyboardKeyPress.
 */
using System;
using System.Windows.Forms;

namespace Agilent.Instrumentation.Framework.UI.UISoftKeyboard
{
    public class KeyBoardEventArgs : EventArgs
    {
        private readonly string KeyBoardKeyPressed_Value;

        public string KeyboardKeyPress
        {
            get { return KeyBoardKeyPressed_Value; }
        }

        public KeyBoardEventArgs(String NumpadPressed)
        {
            KeyBoardKeyPressed_Value = NumpadPressed;
        }
    }
}
