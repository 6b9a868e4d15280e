using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ComponentPro.Dns.Tests
{
    /// <summary>
    /// A UDP server on 127.0.0.1 that answers each query with the datagrams a test gives, built
    /// from the query's bytes (ID and question); with no replies it stays silent.
    /// </summary>
    sealed class FakeDnsServer : IDisposable
    {
        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly Func<byte[], byte[][]> _replies;

        public FakeDnsServer(Func<byte[], byte[][]> replies)
        {
            _replies = replies;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public IPEndPoint EndPoint { get { return (IPEndPoint)_udp.Client.LocalEndPoint; } }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = _udp.Receive(ref client);
                    foreach (byte[] reply in _replies(query))
                        _udp.Send(reply, reply.Length, client);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>The query turned into a reply (QR set, one answer) followed by the answer's bytes.</summary>
        public static byte[] Reply(byte[] query, params byte[] answer)
        {
            List<byte> reply = new List<byte>(query);
            reply[2] |= 0x80;
            reply[7] = 1;
            reply.AddRange(answer);
            return reply.ToArray();
        }

        public void Dispose() { _udp.Close(); }
    }
}
