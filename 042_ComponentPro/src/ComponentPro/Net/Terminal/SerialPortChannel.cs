using System;
using System.IO;
using System.IO.Ports;
using ComponentPro.Diagnostics;
using ComponentPro.Net.Terminal;

// Written from the callers of 042's SerialShellChannel (the shell channel over a serial port, which nothing in the
// parts creates): the serial connection it is made from (SerialPortChannel: its port, and the shell it opens, as
// TelnetClient opens one over Telnet), the received-bytes buffer it fills and reads (ManagedMemoryStream) and its trace.
namespace ComponentPro.Net.Terminal
{
    /// <summary>A terminal connection over a serial port (on Unix, a tty path such as /dev/ttyS0 or a pty).</summary>
    public class SerialPortChannel
    {
        private readonly SerialPort port;
        private int timeout = 60000;

        public SerialPortChannel(string portName, int baudRate)
            : this(new SerialPort(portName, baudRate))
        {
        }

        public SerialPortChannel(SerialPort port)
        {
            if (port == null)
                throw new ArgumentNullException("port");
            // the licence check of the assembly's other connections (TelnetClient, SshClient)
            LicenseValidator.Validate();
            this.port = port;
        }

        /// <summary>The serial port; the shell opens it when it is not open yet, and closes it.</summary>
        public SerialPort Port
        {
            get { return port; }
        }

        /// <summary>The timeout in milliseconds of the shells it creates.</summary>
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        /// <summary>Opens the port and returns a shell on it.</summary>
        public TerminalShell CreateShell()
        {
            return new SerialTerminalShell(new SerialShellChannel(this)) { Timeout = timeout };
        }

        private sealed class SerialTerminalShell : TerminalShell
        {
            internal SerialTerminalShell(ShellChannel channel)
                : base(channel)
            {
            }
        }
    }
}

/// <summary>A first-in first-out byte buffer: Write appends, Read takes from the front, Length is what is left to read.</summary>
internal class ManagedMemoryStream
{
    private byte[] data = new byte[4096];
    private int start;
    private int end;

    public long Length
    {
        get { return end - start; }
    }

    public void Write(byte[] buffer, int offset, int count)
    {
        if (end + count > data.Length)
        {
            byte[] grown = new byte[Math.Max(data.Length, end - start + count) * 2];
            Buffer.BlockCopy(data, start, grown, 0, end - start);
            end -= start;
            start = 0;
            data = grown;
        }
        Buffer.BlockCopy(buffer, offset, data, end, count);
        end += count;
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        count = Math.Min(count, end - start);
        Buffer.BlockCopy(data, start, buffer, offset, count);
        start += count;
        if (start == end)
            start = end = 0;
        return count;
    }
}

internal partial class SerialShellChannel
{
    private void Trace(TraceEventType level, string format, params object[] args)
    {
        if (XTrace.Default.ShouldLog(level))
            XTrace.Default.WriteLine(this, level, "Serial", format, args);
    }

    private void Trace(TraceEventType level, string message, byte[] data, int offset, int count)
    {
        if (XTrace.Default.ShouldLog(level))
            XTrace.Default.WriteLine(this, level, "Serial", message, data, offset, count);
    }
}
