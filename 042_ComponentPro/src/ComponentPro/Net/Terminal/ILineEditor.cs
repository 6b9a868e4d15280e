/*
 * Builds text one appended character at a time; IsComplete reports when Text is finished.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface ILineEditor
    {
        void Append(char character);

        string Text { get; }

        bool IsComplete { get; }

        TerminalSettings Settings { get; set; }
    }
}
