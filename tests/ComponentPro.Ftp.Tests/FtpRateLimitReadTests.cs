using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    // The read throttle the Ftp client puts over a data connection (MaxDownloadSpeed), on a loopback socket.
    public class FtpRateLimitReadTests
    {
        [Fact]
        public void ThrottledReadReturnsAShortReplyWithoutWaitingForMore()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (Socket peer = listener.AcceptSocket())
                {
                    listener.Stop();
                    // The peer sends a short reply and then waits, keeping the connection open.
                    peer.Send(new byte[] { 1, 2, 3, 4, 5 });
                    RateLimitStream stream = new RateLimitStream(client.GetStream()) { MaximumReadKilobytesPerSecond = 100 };
                    Task<int> read = Task.Run(() => stream.Read(new byte[4096], 0, 4096));
                    bool returned = read.Wait(5000);
                    peer.Close();
                    Assert.True(returned, "Read waited for more than the peer sent");
                    Assert.Equal(5, read.Result);
                }
            }
        }
    }
}
