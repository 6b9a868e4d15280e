/*
 * A test peer for the command server that connects over TCP to a loopback port, writes ASCII
 * commands ended by '\r', and reads byte by byte up to the next '\r'.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Agilent.Instrumentation.Framework.RemoteInterface.Tests
{
    /// <summary>A remote peer: sends commands ended by '\r' and reads replies, which the server frames as "\n...\r".</summary>
    internal sealed class RemoteClient : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public RemoteClient(int port)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    // A fresh TcpClient is made for each attempt because a failed one is closed in
                    // the catch.
                    client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port);
                    break;
                }
                catch (SocketException)
                {
                    client.Close();
                    // Attempts repeat every 200 ms, and the last SocketException is rethrown once
                    // 30 seconds have passed.
                    if (DateTime.UtcNow > until)
                        throw;
                    Thread.Sleep(200);
                }
            }
            stream = client.GetStream();
            // A reply that never comes makes a read fail after 10 seconds instead of hanging the
            // test.
            stream.ReadTimeout = 10000;
        }

        public void Send(string command)
        {
            byte[] b = Encoding.ASCII.GetBytes(command + "\r");
            stream.Write(b, 0, b.Length);
        }

        /// <summary>Reads up to and including the next '\r'.</summary>
        public string ReadReply()
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                int c = stream.ReadByte();
                // A closed connection throws, carrying whatever part of the reply had been read.
                if (c < 0)
                    throw new EndOfStreamException(sb.ToString());
                sb.Append((char)c);
                if (c == '\r')
                    return sb.ToString();
            }
        }

        /// <summary>
        /// The next '\r'-ended text is taken as this command's answer, so an event pushed in
        /// between would be returned instead.
        /// </summary>
        public string Ask(string command)
        {
            Send(command);
            return ReadReply();
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
