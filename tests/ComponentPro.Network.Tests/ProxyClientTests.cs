using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// ProxyClient through the hosts of tests/hosts: dante (SOCKS4/4a/5, 127.0.0.1:11080) and
    /// tinyproxy (HTTP CONNECT with Basic credentials tester/secret, 127.0.0.1:18888).
    /// </summary>
    public class ProxyClientTests
    {
        private const int SocksPort = 11080;
        private const int HttpPort = 18888;

        private static string RoundTrip(ProxyClient client, string text)
        {
            NetworkStream stream = client.GetStream();
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
            byte[] reply = new byte[data.Length];
            int read = 0;
            while (read < reply.Length)
            {
                int n = stream.Read(reply, read, reply.Length - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
            return Encoding.ASCII.GetString(reply);
        }

        [Theory]
        [InlineData(ProxyType.Socks4, SocksPort, "127.0.0.1")]
        [InlineData(ProxyType.Socks5, SocksPort, "localhost")]
        [InlineData(ProxyType.HttpConnect, HttpPort, "127.0.0.1")]
        [InlineData(ProxyType.None, 0, "127.0.0.1")]
        public void ConnectsThroughProxyAndExchangesData(ProxyType type, int proxyPort, string target)
        {
            using (EchoServer server = new EchoServer())
            using (ProxyClient client = new ProxyClient(type, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", proxyPort, "tester", "secret", null))
            {
                client.Timeout = 10000;
                client.Connect(target, server.Port);
                Assert.True(client.Connected);
                Assert.Equal("hello through " + type, RoundTrip(client, "hello through " + type));
            }
        }

        [Fact]
        public void Socks4aPassesTheHostNameToTheProxy()
        {
            using (EchoServer server = new EchoServer())
            using (Socks4aServer proxy = new Socks4aServer())
            using (ProxyClient client = new ProxyClient(ProxyType.Socks4A, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", proxy.Port, "tester", null, null))
            {
                client.Connect("localhost", server.Port);
                Assert.Equal("localhost", proxy.RequestedHost);
                Assert.Equal("hello through Socks4A", RoundTrip(client, "hello through Socks4A"));
            }
        }

        [Fact]
        public void ConnectAsyncCompletesTheTaskThroughSocks5()
        {
            using (EchoServer server = new EchoServer())
            using (ProxyClient client = new ProxyClient(ProxyType.Socks5, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", SocksPort, null, null, null))
            {
                Assert.True(client.ConnectAsync(new IPEndPoint(IPAddress.Loopback, server.Port)).Wait(15000));
                Assert.Equal("async", RoundTrip(client, "async"));
            }
        }

        [Fact]
        public void HttpProxyRefusalCarriesTheStatusCode()
        {
            using (EchoServer server = new EchoServer())
            using (ProxyClient client = new ProxyClient(ProxyType.HttpConnect, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", HttpPort, null, null, null))
            {
                ProxySocketException error = Assert.Throws<ProxySocketException>(() => client.Connect("127.0.0.1", server.Port));
                Assert.Equal(ProxySocketExceptionStatus.ProtocolError, error.Status);
                Assert.Equal(407, error.ErrorCode);
                Assert.False(client.Connected);
            }
        }

        [Theory]
        [InlineData(ProxyType.Socks4)]
        [InlineData(ProxyType.Socks5)]
        public void SocksRefusalOfAClosedTargetIsAProtocolError(ProxyType type)
        {
            int closedPort;
            using (EchoServer server = new EchoServer()) closedPort = server.Port;
            using (ProxyClient client = new ProxyClient(type, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", SocksPort, null, null, null))
            {
                ProxySocketException error = Assert.Throws<ProxySocketException>(() => client.Connect("127.0.0.1", closedPort));
                Assert.Equal(ProxySocketExceptionStatus.ProtocolError, error.Status);
            }
        }

        [Theory]
        [InlineData(ProxyType.Socks4, (byte)0x00)]
        [InlineData(ProxyType.Socks5, (byte)0x05)]
        public void ProxyClosingBeforeItsFullReplyFailsTheConnect(ProxyType type, byte firstReplyByte)
        {
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            try
            {
                Task.Run(() =>
                {
                    using (TcpClient peer = proxy.AcceptTcpClient())
                    {
                        peer.GetStream().Read(new byte[64], 0, 64);
                        peer.GetStream().Write(new[] { firstReplyByte }, 0, 1);
                    }
                });
                using (ProxyClient client = new ProxyClient(type, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port, null, null, null))
                {
                    Task connect = Task.Run(() => client.Connect("127.0.0.1", 9));
                    Assert.ThrowsAny<System.Exception>(() => connect.Wait(15000));
                }
            }
            finally
            {
                proxy.Stop();
            }
        }

        [Fact]
        public void ConnectWhileConnectedIsRefusedAndSettingsAreLocked()
        {
            using (EchoServer server = new EchoServer())
            using (ProxyClient client = new ProxyClient())
            {
                client.Connect("127.0.0.1", server.Port);
                SocketException error = Assert.Throws<SocketException>(() => client.Connect("127.0.0.1", server.Port));
                Assert.Equal(SocketError.IsConnected, error.SocketErrorCode);
                Assert.Throws<System.InvalidOperationException>(() => client.ProxyType = ProxyType.Socks5);
                client.Disconnect();
                client.ProxyType = ProxyType.Socks5;
            }
        }

        [Fact]
        public void AcceptedSocks4ConnectionOutlivesTheListeningSocket()
        {
            // A SOCKS4 responder of the test's own (dante refuses bind replies): it grants the control connection,
            // then the BIND twice (bound, then the peer's arrival) and relays "hi" from the peer.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            try
            {
                byte[] granted = { 0, 90, 0, 21, 127, 0, 0, 1 };
                Task.Run(() =>
                {
                    using (TcpClient control = proxy.AcceptTcpClient())
                    {
                        control.GetStream().Read(new byte[64], 0, 64);
                        control.GetStream().Write(granted, 0, 8);
                        using (TcpClient bind = proxy.AcceptTcpClient())
                        {
                            bind.GetStream().Read(new byte[64], 0, 64);
                            bind.GetStream().Write(granted, 0, 8);
                            bind.GetStream().Write(granted, 0, 8);
                            bind.GetStream().Write(Encoding.ASCII.GetBytes("hi"), 0, 2);
                            bind.GetStream().Read(new byte[64], 0, 64);
                        }
                    }
                });
                int proxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port;
                ProxySocket control = new ProxySocket(ProxyType.Socks4, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", proxyPort, null, null, null);
                control.Connect("127.0.0.1", 21);
                ProxySocket listening = new ProxySocket(ProxyType.Socks4, ProxyHttpConnectAuthMethod.Basic, "127.0.0.1", proxyPort, null, null, null);
                listening.Listen(control);
                IStreamSocket accepted = listening.Accept();
                listening.Close();
                byte[] data = new byte[2];
                Assert.Equal(2, accepted.Receive(data, 0, 2, SocketFlags.None));
                Assert.Equal("hi", Encoding.ASCII.GetString(data));
                accepted.Close();
                control.Close();
            }
            finally
            {
                proxy.Stop();
            }
        }
    }
}
