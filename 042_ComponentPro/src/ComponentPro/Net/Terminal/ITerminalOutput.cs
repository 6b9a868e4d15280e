/*
 * Writes text or byte ranges, flushes them, and sets a timeout in milliseconds.
 */
namespace ComponentPro.Net.Terminal
{
    internal interface ITerminalOutput
    {
        void Flush();

        void Write(string text);

        void Write(byte[] buffer, int offset, int count);

        void SetTimeout(int milliseconds);

        bool IsOpen { get; }

        bool IsDisposed { get; }
    }
}
