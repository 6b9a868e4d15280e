/*
 * Serves a single SOCKS4a CONNECT on a loopback port. It reads the eight-byte header, the user id
 * and the host name, records the name in RequestedHost, connects to a loopback address of that
 * name, and then copies bytes both ways. A bad header or a name without a loopback address gets
 * the refusal reply, and any exception ends the session silently.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// A loopback SOCKS4a responder (dante serves SOCKS4 and 5 but not 4a): it takes one CONNECT
    /// whose host name follows the 0.0.0.x marker, resolves it to a loopback address, and relays.
    /// </summary>
    internal sealed class Socks4aServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public Socks4aServer()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string RequestedHost { get; private set; }

        /// <summary>
        /// Turns end of stream into EndOfStreamException, so a short request ends Serve through its
        /// catch.
        /// </summary>
        private static byte ReadByte(Stream stream)
        {
            int b = stream.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        /// <summary>
        /// Reads bytes up to the terminating NUL, which is consumed and not kept; each byte becomes
        /// one char.
        /// </summary>
        private static string ReadString(Stream stream)
        {
            StringBuilder text = new StringBuilder();
            byte b;
            while ((b = ReadByte(stream)) != 0) text.Append((char)b);
            return text.ToString();
        }

        private void Serve()
        {
            try
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] head = new byte[8];
                    for (int i = 0; i < 8; i++) head[i] = ReadByte(stream);
                    ReadString(stream); // user id
                    // Bytes 4 to 6 being zero with byte 7 non-zero form the 0.0.0.x address that
                    // marks a host name after the user id.
                    bool marker = head[4] == 0 && head[5] == 0 && head[6] == 0 && head[7] != 0;
                    RequestedHost = marker ? ReadString(stream) : null;
                    // Only a loopback address of the named host is used; without a name,
                    // "invalid." is looked up instead, so the header's own address is never
                    // connected to.
                    IPAddress address = Array.Find(Dns.GetHostAddresses(RequestedHost ?? "invalid."), IPAddress.IsLoopback);
                    if (head[0] != 4 || head[1] != 1 || address == null)
                    {
                        stream.Write(new byte[] { 0, 91, 0, 0, 0, 0, 0, 0 }, 0, 8);
                        return;
                    }
                    using (TcpClient target = new TcpClient())
                    {
                        // The port is big-endian in bytes 2 and 3: 0x30 and 0x39 give 48 × 256 +
                        // 57 = 12345.
                        target.Connect(address, (head[2] << 8) + head[3]);
                        stream.Write(new byte[] { 0, 90, 0, 0, 0, 0, 0, 0 }, 0, 8);
                        NetworkStream targetStream = target.GetStream();
                        // Copying from target to client runs on its own thread while this thread
                        // copies from client to target; leaving the using block disposes the
                        // target connection.
                        new Thread(() => { try { targetStream.CopyTo(stream); } catch (Exception) { } }) { IsBackground = true }.Start();
                        stream.CopyTo(targetStream);
                    }
                }
            }
            catch (Exception) { }
        }

        public void Dispose() => listener.Stop();
    }
}
