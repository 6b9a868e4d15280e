using System;
using System.IO;
using System.Text;
using ComponentPro.Net;

namespace NetworkExample
{
    /// <summary>
    /// Runs the ProxyClient job named on the command line:
    ///   NetworkExample proxy type proxyHost proxyPort host port text [user [password]]
    ///     type: None, Socks4, Socks4A, Socks5, HttpConnect
    /// It connects to host:port through the proxy, sends the text plus CRLF and prints the first reply line.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 7 || args[0] != "proxy")
            {
                Console.Error.WriteLine("usage: NetworkExample proxy type proxyHost proxyPort host port text [user [password]]");
                return 2;
            }
            ProxyType type = (ProxyType)Enum.Parse(typeof(ProxyType), args[1], true);
            string user = args.Length > 7 ? args[7] : null;
            string password = args.Length > 8 ? args[8] : null;
            using (ProxyClient client = new ProxyClient(type, ProxyHttpConnectAuthMethod.Basic, args[2], int.Parse(args[3]), user, password, null))
            {
                client.Timeout = 15000;
                client.Connect(args[4], int.Parse(args[5]));
                Stream stream = client.GetStream();
                byte[] request = Encoding.ASCII.GetBytes(args[6] + "\r\n");
                stream.Write(request, 0, request.Length);
                Console.WriteLine(new StreamReader(stream, Encoding.ASCII).ReadLine());
            }
            return 0;
        }
    }
}
