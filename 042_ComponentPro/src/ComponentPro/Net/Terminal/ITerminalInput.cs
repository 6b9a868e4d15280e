/*
 * Buffers incoming bytes: Append adds them, and Read, Peek and TryReadChar take them back out
 * under the given Encoding.
 */
using System.Text;

namespace ComponentPro.Net.Terminal
{
    internal interface ITerminalInput
    {
        void Reset();

        void Append(byte[] buffer, int offset, int count);

        int Read(byte[] buffer, int offset, int count);

        int Peek(int index);

        bool TryReadChar(out char character, out int length);

        bool HasData();

        int Available { get; }

        Encoding Encoding { get; }

        /// <summary>
        /// The value is nullable, so an implementation can report that it has no timeout.
        /// </summary>
        int? Timeout { get; }

        bool IsOpen { get; }

        bool IsDisposed { get; }
    }
}
