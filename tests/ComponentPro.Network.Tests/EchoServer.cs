/*
 * Accepts loopback TCP connections on a background thread and gives each connection its own
 * thread, which writes back every chunk it reads until the peer closes. Port 0 lets the system
 * choose the port, which Port reads afterwards. Dispose stops the listener, and that ends the
 * accept loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ComponentPro.Network.Tests
{
    /// <summary>
    /// A loopback TCP server that echoes what it receives; the proxies connect to it.
    /// </summary>
    internal sealed class EchoServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public EchoServer()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        private void AcceptLoop()
        {
            try
            {
                // AcceptTcpClient throws once the listener is stopped, and the catches below end
                // the loop quietly.
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Echo(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static void Echo(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    int read;
                    // A read of 0 means the peer closed its side; any error also ends the echo,
                    // and the client is disposed either way.
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        stream.Write(buffer, 0, read);
                }
                catch (Exception) { }
            }
        }

        public void Dispose() => listener.Stop();
    }
}
