/*
 * Serves fixed replies to one-line queries over loopback TCP, for tests. The constructor starts
 * the listener on a port the system picks, then starts a background thread that accepts one
 * connection at a time. For each connection the thread reads up to the first newline, records the
 * query and its stripped line end, writes the reply function's text as ASCII and closes the
 * connection. Dispose stops the listener, which breaks the blocked accept and ends the thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ComponentPro.WhoIs.Tests
{
    /// <summary>
    /// A WHOIS responder (RFC 3912) on 127.0.0.1 and a free port: it reads one query line (keeping its line end), answers with the
    /// reply function's text and closes the connection.
    /// </summary>
    sealed class WhoIsResponder : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port; Port reads the real one, which is valid once
        /// Start has run in the constructor.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Func<string, string> reply;
        readonly Thread thread;
        /// <summary>
        /// Queries and LineEnds grow together, one pair per connection, and both are written under
        /// a lock on Queries.
        /// </summary>
        public readonly List<string> Queries = new List<string>();
        public readonly List<string> LineEnds = new List<string>();

        public WhoIsResponder(Func<string, string> reply)
        {
            this.reply = reply;
            // The listener starts before the thread, so Port is valid as soon as the constructor
            // returns.
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StringBuilder line = new StringBuilder();
                        int read;
                        // Reads one byte at a time so that nothing after the newline is consumed,
                        // and turns each byte into one char; if the client closes before a
                        // newline, the line is whatever bytes arrived.
                        while ((line.Length == 0 || line[line.Length - 1] != '\n') && (read = stream.ReadByte()) >= 0)
                            line.Append((char)read);
                        // TrimEnd strips every trailing CR and LF, so "abc\r\n" gives the query
                        // "abc" and the line end "\r\n", and "abc" with no newline gives the line
                        // end "".
                        string query = line.ToString().TrimEnd('\r', '\n');
                        lock (Queries)
                        {
                            Queries.Add(query);
                            LineEnds.Add(line.ToString().Substring(query.Length));
                        }
                        byte[] data = Encoding.ASCII.GetBytes(reply(query));
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// A loopback port with nothing listening on it.
        /// </summary>
        public static int ClosedPort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
