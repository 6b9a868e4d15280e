using System;
using System.IO;
using System.Net;
using System.Threading;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace FtpExample
{
    /// <summary>
    /// Runs the Ftp client's jobs that program 120 does not:
    ///   FtpExample [--proxy (Socks5|HttpConnect) host port [--proxy-auth user password]] [--zlib] server port (plain|explicit|implicit) user password job ...
    /// with the jobs
    ///   list [remoteDir]                      the folder's entries
    ///   copy-up localDir remoteDir            a local folder to the server through the FileSystem API
    ///   copy-down remoteDir localDir          a remote folder to the disk through the FileSystem API
    ///   upload-async localFile remoteFile [cancelAfterMs]
    ///                                         program 121's upload: UploadFileAsync with progress and completion; with
    ///                                         cancelAfterMs, 121's Cancel: the first progress after that delay calls Cancel
    ///   fxp server2 port2 sourceFile destFile a file from this server to a second one (same user), server to server
    ///   checksum (Crc|MD5|SHA1) remoteFile    the server's checksum of a file (XCRC, XMD5, XSHA1)
    ///   multipart remoteFile localFile parts  a file downloaded in parts over as many connections
    ///   append localFile remoteFile           a local file appended to a remote one (APPE)
    ///   upload-unique localFile               a local file stored under a name the server chooses (STOU)
    ///   web-get remotePath localFile          an ftp:// download through WebRequest.Create (FtpWebRequest.Creator registered)
    ///   web-put localFile remotePath          an ftp:// upload the same way
    /// --zlib transfers in MODE Z; --proxy connects through a SOCKS5 or HTTP CONNECT proxy.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            int a = 0;
            FtpProxy proxy = null;
            bool zlib = false;
            while (a < args.Length && args[a].StartsWith("--"))
            {
                if (args[a] == "--zlib")
                {
                    zlib = true;
                    a++;
                }
                else if (args[a] == "--proxy" && a + 3 < args.Length)
                {
                    proxy = new FtpProxy((FtpProxyType)Enum.Parse(typeof(FtpProxyType), args[a + 1], true), args[a + 2], int.Parse(args[a + 3]));
                    a += 4;
                }
                else if (args[a] == "--proxy-auth" && proxy != null && a + 2 < args.Length)
                {
                    proxy.UserName = args[a + 1];
                    proxy.Password = args[a + 2];
                    a += 3;
                }
                else
                    return Usage();
            }
            if (args.Length - a < 6)
                return Usage();
            string server = args[a];
            int port = int.Parse(args[a + 1]);
            SslSecurityMode security = args[a + 2] == "explicit" ? SslSecurityMode.Explicit
                : args[a + 2] == "implicit" ? SslSecurityMode.Implicit : SslSecurityMode.None;
            string user = args[a + 3], password = args[a + 4], job = args[a + 5];
            string[] rest = new string[args.Length - a - 6];
            Array.Copy(args, a + 6, rest, 0, rest.Length);

            Ftp ftp = new Ftp();
            try
            {
                if (proxy != null)
                    ftp.SetSocketFactory(proxy);
                // The loopback test servers have self-signed certificates: the example accepts them and says so.
                ftp.CertificateReceived += (s, e) =>
                {
                    Console.WriteLine("Server certificate " + e.ServerCertificate.Subject + ": " + e.Status + ", accepted");
                    e.Accept = true;
                };
                ftp.Connect(server, port, security);
                ftp.Authenticate(user, password);
                if (zlib)
                    ftp.TransferMode = FtpTransferMode.Zlib;
                switch (job)
                {
                    case "list":
                        foreach (FileInfoBase item in rest.Length > 0 ? ftp.ListDirectory(rest[0]) : ftp.ListDirectory())
                            Console.WriteLine("{0,-10} {1,12} {2:yyyy-MM-dd HH:mm} {3}", item.IsDirectory ? "<dir>" : "", item.IsDirectory ? "" : item.Length.ToString(), item.LastWriteTime, item.Name);
                        break;
                    case "copy-up":
                        Report(ftp.Upload(rest[0], rest[1]));
                        break;
                    case "copy-down":
                        Report(ftp.Download(rest[0], rest[1]));
                        break;
                    case "upload-async":
                        return UploadAsync(ftp, rest[0], rest[1], rest.Length > 2 ? int.Parse(rest[2]) : -1);
                    case "fxp":
                        Ftp second = new Ftp();
                        second.CertificateReceived += (s, e) => e.Accept = true;
                        second.Connect(rest[0], int.Parse(rest[1]), security);
                        second.Authenticate(user, password);
                        ftp.RemoteCopy(second, rest[2], rest[3]);
                        Console.WriteLine("Copied {0} to {1}:{2} {3} ({4} bytes there).", rest[2], rest[0], rest[1], rest[3], second.GetFileLength(rest[3]));
                        second.Disconnect();
                        break;
                    case "checksum":
                        Console.WriteLine("{0} {1}", ftp.GetFileChecksum((FileChecksumType)Enum.Parse(typeof(FileChecksumType), rest[0], true), rest[1]), rest[1]);
                        break;
                    case "multipart":
                        MultiPartDownloadResult result = ftp.MultiPartDownload(rest[0], rest[1], int.Parse(rest[2]),
                            e => Console.Error.WriteLine("Part {0} failed ({1}): {2}", e.Part, e.ErrorType, e.Error.Message),
                            r => Console.WriteLine("Completed: {0} bytes.", r.Length));
                        if (result.Exceptions != null)
                            return 1;
                        break;
                    case "append":
                        Console.WriteLine("Appended {0} bytes; {1} is {2} bytes long.", ftp.AppendFile(rest[0], rest[1]), rest[1], ftp.GetFileLength(rest[1]));
                        break;
                    case "upload-unique":
                        Console.WriteLine("Stored as {0}.", ftp.UploadUniqueFile(rest[0]));
                        break;
                    case "web-get":
                    case "web-put":
                        WebRequest.RegisterPrefix("ftp://", ComponentPro.Net.FtpWebRequest.Creator);
                        ComponentPro.Net.FtpWebRequest request = (ComponentPro.Net.FtpWebRequest)WebRequest.Create("ftp://" + server + ":" + port + "/" + rest[job == "web-get" ? 0 : 1].TrimStart('/'));
                        request.Credentials = new NetworkCredential(user, password);
                        request.Security = security;
                        request.Method = job == "web-get" ? "RETR" : "STOR";
                        if (job == "web-put")
                            using (Stream output = request.GetRequestStream())
                                File.OpenRead(rest[0]).CopyTo(output);
                        using (WebResponse response = request.GetResponse())
                        using (Stream input = response.GetResponseStream())
                            if (job == "web-get")
                                using (Stream output = File.Create(rest[1]))
                                    input.CopyTo(output);
                        Console.WriteLine("{0} done.", request.RequestUri);
                        break;
                    default:
                        return Usage();
                }
                ftp.Disconnect();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        static void Report(FileSystemTransferStatistics statistics)
        {
            Console.WriteLine("Transferred {0} files, {1} bytes.", statistics.FilesProcessed, statistics.TotalBytesTransferred);
        }

        /// <summary>
        /// Program 121's Upload button: UploadFileAsync, the progress, UploadFileCompleted; and its Cancel button, pressed
        /// while the transfer runs, when cancelAfter is not negative.
        /// </summary>
        static int UploadAsync(Ftp ftp, string localFile, string remoteFile, int cancelAfter)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            Exception error = null;
            bool cancelled = false, cancelCalled = false;
            long bytes = 0;
            int lastPercent = -25;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            ftp.Progress += (s, e) =>
            {
                int percent = (int)e.Percentage;
                if (percent / 25 != lastPercent / 25)
                    Console.WriteLine("{0}% uploaded", percent);
                lastPercent = percent;
                if (cancelAfter >= 0 && !cancelCalled && e.State == TransferState.Uploading && watch.ElapsedMilliseconds >= cancelAfter)
                {
                    cancelCalled = true;
                    ftp.Cancel();
                }
            };
            ftp.UploadFileCompleted += (s, e) =>
            {
                cancelled = e.Cancelled;
                error = e.Error;
                if (error == null)
                    bytes = e.Result;
                done.Set();
            };
            ftp.UploadFileAsync(localFile, remoteFile, null);
            done.WaitOne();
            ftp.Disconnect();
            if (cancelled)
            {
                Console.WriteLine("Upload canceled.");
                return 0;
            }
            if (error != null)
            {
                Console.Error.WriteLine("Error: " + error.Message);
                return 1;
            }
            Console.WriteLine("Uploaded {0} bytes.", bytes);
            return 0;
        }

        static int Usage()
        {
            Console.Error.WriteLine("Usage: FtpExample [--proxy (Socks5|HttpConnect) host port [--proxy-auth user password]] [--zlib] server port (plain|explicit|implicit) user password (list [dir] | copy-up localDir remoteDir | copy-down remoteDir localDir | upload-async localFile remoteFile [cancelAfterMs] | fxp server2 port2 sourceFile destFile | checksum (Crc|MD5|SHA1) remoteFile | multipart remoteFile localFile parts | append localFile remoteFile | upload-unique localFile | web-get remotePath localFile | web-put localFile remotePath)");
            return 2;
        }
    }
}
