/*
 * Converts a single key press, or a whole text string, into a string, guided by settable
 * TerminalSettings.
 */
using System;

namespace ComponentPro.Net.Terminal
{
    internal interface IKeyTranslator
    {
        string Translate(ConsoleKeyInfo key);

        string Translate(string text);

        TerminalSettings Settings { get; set; }
    }
}
