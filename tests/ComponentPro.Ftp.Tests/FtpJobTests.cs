/*
 * Integration tests that drive the Ftp client through real FTP sessions on loopback servers. They
 * cover transfers in both connection modes, throttling, resume, TLS, proxies, async events,
 * server-to-server copy, compression, checksums, multi-part download and web requests. Each test
 * opens its own session with Open and works in a fresh directory from NewDir, so tests leave files
 * behind but never touch each other's. Parallel runs are turned off for the assembly because the
 * tests share the servers and process-wide state: the console streams, the TZ variable and the
 * certificate cache.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Ftp.Tests
{
    // The jobs of the Ftp client against the proftpd host (tests/hosts/proftpd): 127.0.0.1:12021 plain and explicit
    // TLS, 12990 implicit TLS; user ftptest/ftptest.
    public class FtpJobTests
    {
        const string Host = "127.0.0.1";

        /// <summary>
        /// Returns a session that is already connected and logged in. The 20-second timeout and the
        /// certificate handler are set before Connect because the TLS handshake, and so
        /// CertificateReceived, happens inside Connect. Passing false for accept makes the handler
        /// refuse the server certificate.
        /// </summary>
        static Net.Ftp Open(int port = 12021, SslSecurityMode security = SslSecurityMode.None, bool accept = true)
        {
            CommonLicence.Accept();
            Net.Ftp ftp = new Net.Ftp();
            ftp.Timeout = 20000;
            ftp.CertificateReceived += (s, e) => e.Accept = accept;
            ftp.Connect(Host, port, security);
            ftp.Authenticate("ftptest", "ftptest");
            return ftp;
        }

        static string NewDir(Net.Ftp ftp)
        {
            // The GUID in N format is 32 hex digits without hyphens, and its first 8 give names
            // such as job3f2a9c1b. Entering the directory makes every relative path in the test
            // resolve inside it.
            string dir = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ftp.CreateDirectory(dir);
            ftp.SetCurrentDirectory(dir);
            return dir;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PutListGetRenameDeleteInPassiveAndActiveMode(bool passive)
        {
            Net.Ftp ftp = Open();
            ftp.Passive = passive;
            string home = ftp.GetCurrentDirectory();
            string dir = NewDir(ftp);
            // With a home of /, TrimEnd leaves an empty string and the expected path is /job….
            // With /srv/ it is /srv/job…, so a trailing slash on the home never doubles.
            Assert.Equal(home.TrimEnd('/') + "/" + dir, ftp.GetCurrentDirectory());
            byte[] data = Encoding.ASCII.GetBytes("hello ftp job\n");
            // UploadFile returns the byte count, which is 14 for this text.
            Assert.Equal(data.Length, ftp.UploadFile(new MemoryStream(data), "a.txt"));
            ftp.CreateDirectory("sub");
            FileInfoCollection list = ftp.ListDirectory();
            // Names are sorted before comparing, so the test does not rely on the order in which
            // the server lists them.
            Assert.Equal(new[] { "a.txt", "sub" }, list.Cast<FileInfoBase>().Select(i => i.Name).OrderBy(n => n).ToArray());
            Assert.True(list.Cast<FileInfoBase>().Single(i => i.Name == "sub").IsDirectory);
            Assert.Equal(data.Length, list.Cast<FileInfoBase>().Single(i => i.Name == "a.txt").Length);
            ftp.Rename("a.txt", "b.txt");
            MemoryStream back = new MemoryStream();
            ftp.DownloadFile("b.txt", back);
            Assert.Equal(data, back.ToArray());
            ftp.DeleteFile("b.txt");
            ftp.DeleteDirectory("sub");
            // The empty listing shows both entries are gone before dir itself is removed from its
            // parent by its relative name.
            Assert.Empty(ftp.ListDirectory());
            ftp.SetCurrentDirectory("..");
            ftp.DeleteDirectory(dir);
            ftp.Disconnect();
            Assert.Equal(RemoteFileSystemState.Closed, ftp.State);
        }

        [Fact]
        public void AnActiveModeDownloadIsAsQuickAsAPassiveOne()
        {
            // 300 KB: the accepted data socket took about 4 s, curl 0.04 s
            Net.Ftp ftp = Open();
            NewDir(ftp);
            // Passive is switched off only after the upload, so the timed download is the one
            // transfer over an actively opened data connection.
            ftp.UploadFile(new MemoryStream(new byte[300000]), "big.bin");
            ftp.Passive = false;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            Assert.Equal(300000, ftp.DownloadFile("big.bin", new MemoryStream()));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 1000);
            ftp.Disconnect();
        }

        [Fact]
        public void MaxUploadAndDownloadSpeedThrottleTransfers()
        {
            // 150 KB at 100 KB/s: more than a second each way (unthrottled on loopback: a few ms)
            Net.Ftp ftp = Open();
            NewDir(ftp);
            byte[] data = new byte[150 * 1024];
            // 150 * 1024 = 153600 bytes at 100 takes about 1.5 s, inside the 1000 to 10000 ms
            // window. The upload limit is cleared before the download limit is set, so each timing
            // sees one limit.
            ftp.MaxUploadSpeed = 100;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            ftp.UploadFile(new MemoryStream(data), "slow.bin");
            Assert.InRange(watch.ElapsedMilliseconds, 1000, 10000);
            ftp.MaxUploadSpeed = 0;
            ftp.MaxDownloadSpeed = 100;
            watch.Restart();
            Assert.Equal(data.Length, ftp.DownloadFile("slow.bin", new MemoryStream()));
            Assert.InRange(watch.ElapsedMilliseconds, 1000, 10000);
            ftp.Disconnect();
        }

        [Fact]
        public void ResumeDownloadAndUploadContinueAtTheLengthAlreadyThere()
        {
            Net.Ftp ftp = Open();
            NewDir(ftp);
            // Casting 0..4999 to byte repeats 0..255. A resume that starts at a wrong offset
            // therefore leaves bytes out of place and fails the whole-array comparison.
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
            string local = Path.GetTempFileName();
            // GetTempFileName creates an empty file, which is filled with the first 1200 bytes.
            // Resuming the 5000-byte r.bin then transfers 5000 - 1200 = 3800.
            File.WriteAllBytes(local, data.Take(1200).ToArray());
            ftp.UploadFile(new MemoryStream(data), "r.bin");
            Assert.Equal(5000 - 1200, ftp.ResumeDownloadFile("r.bin", local));
            Assert.Equal(data, File.ReadAllBytes(local));

            ftp.UploadFile(new MemoryStream(data.Take(3000).ToArray()), "u.bin");
            // local now holds all 5000 bytes and u.bin holds 3000, so the resumed upload sends the
            // remaining 2000.
            Assert.Equal(2000, ftp.ResumeUploadFile(local, "u.bin"));
            MemoryStream back = new MemoryStream();
            ftp.DownloadFile("u.bin", back);
            Assert.Equal(data, back.ToArray());
            // complete copies transfer nothing, and a longer copy on the receiving side is reported as -1
            Assert.Equal(0, ftp.ResumeDownloadFile("r.bin", local));
            Assert.Equal(0, ftp.ResumeUploadFile(local, "u.bin"));
            // A 6000-byte local copy is longer than the 5000-byte r.bin. Below, a 50-byte local
            // file is shorter than the 100-byte short.bin. Both cases give -1.
            File.WriteAllBytes(local, new byte[6000]);
            Assert.Equal(-1, ftp.ResumeDownloadFile("r.bin", local));
            ftp.UploadFile(new MemoryStream(new byte[100]), "short.bin");
            File.WriteAllBytes(local, new byte[50]);
            Assert.Equal(-1, ftp.ResumeUploadFile(local, "short.bin"));
            ftp.Disconnect();
        }

        [Theory]
        [InlineData(12021, SslSecurityMode.Explicit)]
        [InlineData(12990, SslSecurityMode.Implicit)]
        public void TlsSessionsTransferOverProtectedDataConnections(int port, SslSecurityMode security)
        {
            Net.Ftp ftp = Open(port, security);
            // Both explicit and implicit sessions must report a secured connection right after
            // login.
            Assert.True(ftp.IsConnectionSecured);
            NewDir(ftp);
            byte[] data = Encoding.ASCII.GetBytes("secret");
            ftp.UploadFile(new MemoryStream(data), "s.txt");
            MemoryStream back = new MemoryStream();
            ftp.DownloadFile("s.txt", back);
            Assert.Equal(data, back.ToArray());
            Assert.Single(ftp.ListDirectory());
            ftp.Disconnect();
        }

        [Theory]
        [InlineData(FtpProxyType.Socks5, 11080)]
        [InlineData(FtpProxyType.HttpConnect, 18888)]
        public void ConnectionsGoThroughASocksOrHttpConnectProxy(FtpProxyType type, int proxyPort)
        {
            // the dante and tinyproxy hosts (tests/hosts/dante, tests/hosts/tinyproxy, credentials tester/secret)
            CommonLicence.Accept();
            Net.Ftp ftp = new Net.Ftp();
            // Only the HTTP CONNECT proxy is given credentials; SOCKS5 is used without any.
            FtpProxy proxy = type == FtpProxyType.HttpConnect
                ? new FtpProxy(type, Host, proxyPort, new System.Net.NetworkCredential("tester", "secret"))
                : new FtpProxy(type, Host, proxyPort);
            // The socket factory is set before Connect, so the connection is opened through the
            // proxy. This session does not go through Open, so it keeps the default timeout and
            // has no certificate handler.
            ftp.SetSocketFactory(proxy);
            ftp.Connect(Host, 12021);
            ftp.Authenticate("ftptest", "ftptest");
            NewDir(ftp);
            ftp.UploadFile(new MemoryStream(new byte[] { 1, 2, 3 }), "p.bin");
            // The new directory holds only p.bin, so Single takes it and its length must be 3.
            Assert.Equal(3, ftp.ListDirectory().Cast<FileInfoBase>().Single().Length);
            ftp.Disconnect();
        }

        [Fact]
        public void UploadFileAsyncReportsProgressAndCompletionAndCancelStopsIt()
        {
            // program 121's Upload button: UploadFileAsync with Progress, UploadFileCompleted, Cancel
            Net.Ftp ftp = Open();
            NewDir(ftp);
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, new byte[300000]);
            System.Collections.Generic.List<float> progress = new System.Collections.Generic.List<float>();
            ExtendedAsyncCompletedEventArgs<long> completed = null;
            System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
            // The list is locked because Progress handlers may run on a thread other than the
            // test's while the asynchronous upload works.
            ftp.Progress += (s, e) => { lock (progress) progress.Add((float)e.Percentage); };
            ftp.UploadFileCompleted += (s, e) => { completed = e; done.Set(); };
            ftp.UploadFileAsync(local, "async.bin", null);
            // WaitOne returns false after 20 s, which fails the test instead of letting it hang.
            Assert.True(done.WaitOne(20000));
            Assert.Null(completed.Error);
            Assert.Equal(300000, completed.Result);
            Assert.Equal(300000, ftp.GetFileLength("async.bin"));
            // 121's progress bar moves during the data
            Assert.Contains(progress, p => p > 0 && p < 100);

            // The event is reset so the second wait blocks until the cancelled upload completes.
            // completed is then overwritten by that second completion.
            done.Reset();
            // 20000000 bytes keep the upload running long enough for the cancel to land in the
            // middle of the data.
            File.WriteAllBytes(local, new byte[20000000]);
            bool cancelled = false;
            // This handler is added next to the first one. The cancelled flag makes it call Cancel
            // only once, on the first Uploading report.
            ftp.Progress += (s, e) => { if (!cancelled && e.State == TransferState.Uploading) { cancelled = true; ftp.Cancel(); } };
            ftp.UploadFileAsync(local, "cancelled.bin", null);
            Assert.True(done.WaitOne(20000));
            // the completion tells a cancel (Common's AsyncHelper: Cancelled set, the cancel as Error), not a failure
            Assert.True(completed.Cancelled);
            // the session goes on after the canceled transfer
            Assert.Equal(300000, ftp.GetFileLength("async.bin"));
            ftp.Disconnect();
        }

        [Fact]
        public void TheExamplesUploadAsyncCancelsAfterItsDelayAs121sCancelButtonDoes()
        {
            Net.Ftp ftp = Open();
            // The directory is made with a separate session, which is closed before the example's
            // Main opens its own.
            string dir = NewDir(ftp);
            ftp.Disconnect();
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, new byte[20000000]);
            // Main is non-public and static, so it is reached by reflection on the loaded
            // FtpExample assembly.
            System.Reflection.MethodInfo main = System.Reflection.Assembly.Load("FtpExample").GetType("FtpExample.Program")
                .GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main takes its arguments by position and must return 0. The remote name puts
                // big.bin inside the new directory.
                Assert.Equal(0, main.Invoke(null, new object[] { new[] { Host, "12021", "plain", "ftptest", "ftptest", "upload-async", local, dir + "/big.bin", "0" } }));
            }
            finally
            {
                // The console is restored in finally, so a throwing Main does not leave later
                // output captured.
                Console.SetOut(console);
            }
            Assert.Contains("Upload canceled.", output.ToString());
        }

        [Fact]
        public void DataTransfersReportTheirPercentageUnderTheStatesProgram120Reads()
        {
            // program 120's Progress handler: the percentage of FileUpload and FileDownload, as put and get run
            Net.Ftp ftp = Open();
            NewDir(ftp);
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, new byte[300000]);
            System.Collections.Generic.List<float> up = new System.Collections.Generic.List<float>();
            System.Collections.Generic.List<float> down = new System.Collections.Generic.List<float>();
            // Only the FileUpload and FileDownload states are recorded; reports in other states
            // are ignored.
            ftp.Progress += (s, e) =>
            {
                if (e.State == TransferState.FileUpload)
                    up.Add(e.Percentage);
                if (e.State == TransferState.FileDownload)
                    down.Add(e.Percentage);
            };
            ftp.UploadFile(local, "up.bin");
            ftp.DownloadFile("up.bin", local + ".back");
            Assert.Contains(up, p => p > 0 && p < 100);
            Assert.Contains(down, p => p > 0 && p < 100);
            ftp.Disconnect();
        }

        [Fact]
        public void FolderTreesCopyBetweenTheDiskAndTheServerThroughTheFileSystemTransfer()
        {
            Net.Ftp ftp = Open();
            NewDir(ftp);
            // The GUID in N format gives a local tree name that no earlier run used.
            string local = Path.Combine(Path.GetTempPath(), "ftptree" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(local, "d"));
            File.WriteAllText(Path.Combine(local, "1.txt"), "one");
            File.WriteAllText(Path.Combine(local, "d", "2.txt"), "second");
            // 1.txt holds one (3 bytes) and d/2.txt holds second (6 bytes). The upload therefore
            // counts 2 files and 3 + 6 = 9 bytes, and the download of tree into a sibling local
            // folder moves the same 9.
            FileSystemTransferStatistics up = ftp.Upload(local, "tree");
            Assert.Equal(2, up.FilesProcessed);
            Assert.Equal(9, up.TotalBytesTransferred);
            string back = local + "back";
            FileSystemTransferStatistics down = ftp.Download("tree", back);
            Assert.Equal(9, down.TotalBytesTransferred);
            Assert.Equal("second", File.ReadAllText(Path.Combine(back, "d", "2.txt")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(back, "1.txt")));
            ftp.Disconnect();
        }

        [Fact]
        public void RecursiveWorkWithAMaskEntersTheSubfolders()
        {
            // program 120's calc -r DIR/*.txt and del -r DIR/*.txt: the subfolders are walked though their names do not match
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.CreateDirectory("t");
            ftp.CreateDirectory("t/sub");
            ftp.UploadFile(new MemoryStream(new byte[10]), "t/a.txt");
            ftp.UploadFile(new MemoryStream(new byte[100]), "t/sub/b.txt");
            ftp.UploadFile(new MemoryStream(new byte[1000]), "t/sub/c.bin");
            // t/a.txt (10) + t/sub/b.txt (100) = 110; the 1000 bytes of c.bin are left out by the
            // mask.
            Assert.Equal(110, ftp.GetDirectorySize("t", true, "*.txt"));
            ftp.Delete("t", true, null, false, true, true, "*.txt");
            // Only c.bin remains in t/sub. The .txt files at both levels were deleted, while sub,
            // still holding a file, stays.
            Assert.Equal(new[] { "c.bin" }, ftp.ListDirectory("t/sub").Cast<FileInfoBase>().Select(i => i.Name).ToArray());
            ftp.Disconnect();
        }

        [Fact]
        public void DeletingFilesByAMaskKeepsTheirFolder()
        {
            // program 120's del m/*.txt
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.CreateDirectory("m");
            ftp.UploadFile(new MemoryStream(new byte[1]), "m/a.txt");
            ftp.UploadFile(new MemoryStream(new byte[1]), "m/b.txt");
            // This call differs from the recursive one above only in its fifth argument, which is
            // false here. Afterwards m still exists and is empty.
            ftp.Delete("m", true, null, false, false, true, "*.txt");
            Assert.True(ftp.DirectoryExists("m"));
            Assert.Empty(ftp.ListDirectory("m"));
            ftp.Disconnect();
        }

        [Fact]
        public void TheServerTimeDifferenceDoesNotDependOnTheClientsTimeZone()
        {
            // the server is this machine: its clock differs by the second MDTM rounds to at most
            Net.Ftp ftp = Open();
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Clearing the cached time zone data makes the runtime read the changed TZ. The
            // finally block restores the variable, removing it if it was unset, and clears the
            // cache again.
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // A difference within 2 s either way shows that no time zone offset entered the
                // calculation.
                Assert.InRange(ftp.GetServerTimeDifference().TotalSeconds, -2, 2);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
            ftp.Disconnect();
        }

        [Fact]
        public void ItemInfoOfAFileHoldsItsModificationTime()
        {
            // GetItemInfo reads MLST; MDTM gives the same time
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.UploadFile(new MemoryStream(new byte[7]), "i.txt");
            FileInfoBase info = ftp.GetItemInfo("i.txt");
            Assert.Equal(7, info.Length);
            Assert.Equal(ftp.GetLastWriteTime("i.txt"), info.LastWriteTime);
            ftp.Disconnect();
        }

        [Fact]
        public void RemoteCopyMovesAFileBetweenTwoServers()
        {
            // FXP: 12021 sends, 12022 (the second server) stores; both log in to the same home
            Net.Ftp source = Open();
            // The second server, on 12022, receives the copy. The target enters the same directory
            // name that NewDir created through the source.
            Net.Ftp target = Open(12022);
            string dir = NewDir(source);
            target.SetCurrentDirectory(dir);
            byte[] data = Encoding.ASCII.GetBytes("server to server");
            source.UploadFile(new MemoryStream(data), "fxp.txt");
            source.RemoteCopy(target, "fxp.txt", "copy.txt");
            MemoryStream back = new MemoryStream();
            target.DownloadFile("copy.txt", back);
            Assert.Equal(data, back.ToArray());
            source.Disconnect();
            target.Disconnect();
        }

        [Fact]
        public void RemoteCopyBetweenTwoTlsSessionsProtectsTheirDataConnection()
        {
            // both sessions explicit TLS with PROT P: the servers make the TLS handshake between themselves (SSCN)
            Net.Ftp source = Open(12021, SslSecurityMode.Explicit);
            Net.Ftp target = Open(12022, SslSecurityMode.Explicit);
            // Both timeouts drop to 5 s, so a stalled handshake between the servers fails quickly
            // instead of after 20 s.
            source.Timeout = target.Timeout = 5000;
            string dir = NewDir(source);
            target.SetCurrentDirectory(dir);
            byte[] data = Encoding.ASCII.GetBytes("secure server to server");
            source.UploadFile(new MemoryStream(data), "fxp.txt");
            source.RemoteCopy(target, "fxp.txt", "copy.txt");
            MemoryStream back = new MemoryStream();
            target.DownloadFile("copy.txt", back);
            Assert.Equal(data, back.ToArray());
            // the source's own transfers go on as before
            back = new MemoryStream();
            source.DownloadFile("fxp.txt", back);
            Assert.Equal(data, back.ToArray());
            source.Disconnect();
            target.Disconnect();
        }

        [Fact]
        public void ModeZTransfersCompressedDataBothWays()
        {
            // 12023: the server with mod_deflate
            Net.Ftp ftp = Open(12023);
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            // Each event carries either a command or a response, so lines records the session's
            // dialogue in order.
            ftp.CommandResponse += (s, e) => lines.Add(e.Command ?? e.Response);
            ftp.TransferMode = FtpTransferMode.Zlib;
            NewDir(ftp);
            // The 26-character line repeated 4000 times gives 104000 bytes of highly repetitive
            // text.
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("compressible line of text\n", 4000)));
            ftp.UploadFile(new MemoryStream(data), "z.txt");
            MemoryStream back = new MemoryStream();
            ftp.DownloadFile("z.txt", back);
            Assert.Equal(data, back.ToArray());
            Assert.Single(ftp.ListDirectory());
            // The line after the MODE Z command is the server's reply, which must be a 200
            // acceptance.
            Assert.StartsWith("200", lines[lines.IndexOf("MODE Z") + 1]);
            ftp.TransferMode = FtpTransferMode.Stream;
            // The size check runs in stream mode and must still give the uncompressed 104000.
            Assert.Equal(data.Length, ftp.GetFileLength("z.txt"));
            ftp.Disconnect();
        }

        [Fact]
        public void RawCommandsSiteAndSystemNameReadTheServersReplies()
        {
            Net.Ftp ftp = Open();
            // SendCommand writes the command, and ReadResponse then reads its reply, here code
            // 200.
            ftp.SendCommand("NOOP");
            Assert.Equal(200, ftp.ReadResponse().Code);
            Assert.StartsWith("UNIX", ftp.GetSystemName());
            Assert.StartsWith("214", ftp.Site("HELP"));
            ftp.Disconnect();
        }

        [Fact]
        public void FileChecksumsComeFromTheServersDigestCommands()
        {
            // 12021 loads mod_digest: XCRC, XMD5, XSHA1, whole files and ranges
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.UploadFile(new MemoryStream(Encoding.ASCII.GetBytes("hello")), "h.txt");
            // The supported types come in this order and SHA256 is not among them, so asking for
            // it below throws FtpException.
            Assert.Equal(new[] { FileChecksumType.Crc, FileChecksumType.MD5, FileChecksumType.SHA1 }, ftp.GetSupportedChecksumTypes());
            // The digests are lowercased so the comparison does not depend on the case ToString
            // uses.
            Assert.Equal("3610a686", ftp.GetFileChecksum(FileChecksumType.Crc, "h.txt").ToString().ToLowerInvariant());
            Assert.Equal("5d41402abc4b2a76b9719d911017c592", ftp.GetFileChecksum(FileChecksumType.MD5, "h.txt").ToString().ToLowerInvariant());
            Assert.Equal("aaf4c61ddcc5e8a2dabede0f3b482cd9aea9434d", ftp.GetFileChecksum(FileChecksumType.SHA1, "h.txt").ToString().ToLowerInvariant());
            // The last two arguments restrict the CRC to a part of the five bytes, which gives a
            // value unlike the whole file's.
            Assert.Equal("1d57a06e", ftp.GetFileChecksum(FileChecksumType.Crc, "h.txt", 1, 2).ToString().ToLowerInvariant());
            Assert.Throws<FtpException>(() => ftp.GetFileChecksum(FileChecksumType.SHA256, "h.txt"));
            ftp.Disconnect();
        }

        [Fact]
        public void MultiPartDownloadJoinsThePartsOfSeveralConnections()
        {
            Net.Ftp ftp = Open(12021, SslSecurityMode.Explicit);
            NewDir(ftp);
            // 100001 bytes do not split evenly into 3 parts, so the part boundaries are uneven.
            // The i * 7 pattern makes neighbouring bytes differ, so a misplaced part fails the
            // comparison.
            byte[] data = Enumerable.Range(0, 100001).Select(i => (byte)(i * 7)).ToArray();
            ftp.UploadFile(new MemoryStream(data), "m.bin");
            string local = Path.GetTempFileName();
            MultiPartDownloadResult completed = null;
            // The remote path is built from the current directory, so it names the file in full
            // rather than relative to this session. The result returned is the same object the
            // completion callback received.
            MultiPartDownloadResult result = ftp.MultiPartDownload(ftp.GetCurrentDirectory() + "/m.bin", local, 3, e => { }, r => completed = r);
            Assert.Same(result, completed);
            Assert.Null(result.Exceptions);
            Assert.Equal(data.Length, result.Length);
            Assert.Equal(data, File.ReadAllBytes(local));
            // a missing file fails before any part starts
            Assert.Throws<FtpException>(() => ftp.MultiPartDownload("missing.bin", local, 2, null, null));
            ftp.Disconnect();
        }

        [Theory]
        [InlineData(12021, SslSecurityMode.Explicit)]
        [InlineData(12990, SslSecurityMode.Implicit)]
        public void MultiPartDownloadOverTlsStopsEachPartAtItsEnd(int port, SslSecurityMode security)
        {
            // 3 MB in 4 parts: each part but the last stops while the server still sends
            Net.Ftp ftp = Open(port, security);
            NewDir(ftp);
            // 3000000 bytes in 4 parts gives 750000 bytes per part. Adding i / 977 keeps the byte
            // pattern from repeating every 256 bytes, so a part written at a wrong offset shows
            // up.
            byte[] data = Enumerable.Range(0, 3000000).Select(i => (byte)(i * 13 + i / 977)).ToArray();
            ftp.UploadFile(new MemoryStream(data), "m3.bin");
            string local = Path.GetTempFileName();
            MultiPartDownloadResult result = ftp.MultiPartDownload(ftp.GetCurrentDirectory() + "/m3.bin", local, 4, e => { }, r => { });
            Assert.Null(result.Exceptions);
            Assert.Equal(data, File.ReadAllBytes(local));
            // The remote file keeps its full length after the parts stop early.
            Assert.Equal(data.Length, ftp.GetFileLength("m3.bin"));
            ftp.Disconnect();
        }

        [Fact]
        public void FtpUrlsUploadAndDownloadThroughWebRequestCreate()
        {
            Net.Ftp ftp = Open();
            string dir = NewDir(ftp);
            System.Net.WebRequest.RegisterPrefix("ftp://", Net.FtpWebRequest.Creator);
            string url = "ftp://" + Host + ":12021/" + dir + "/web.txt";
            byte[] data = Encoding.ASCII.GetBytes("through a web request");
            System.Net.WebRequest put = System.Net.WebRequest.Create(url);
            Assert.IsType<Net.FtpWebRequest>(put);
            put.Credentials = new System.Net.NetworkCredential("ftptest", "ftptest");
            put.Method = "PUT";
            // Disposing the request stream ends the upload, so the server's length can be checked
            // right after.
            using (Stream output = put.GetRequestStream())
                output.Write(data, 0, data.Length);
            Assert.Equal(data.Length, ftp.GetFileLength("web.txt"));
            System.Net.WebRequest get = System.Net.WebRequest.Create(url);
            get.Credentials = put.Credentials;
            MemoryStream back = new MemoryStream();
            using (System.Net.WebResponse response = get.GetResponse())
                response.GetResponseStream().CopyTo(back);
            Assert.Equal(data, back.ToArray());
            get = System.Net.WebRequest.Create(url + ".missing");
            get.Credentials = put.Credentials;
            // A file that does not exist surfaces as a WebException from GetResponse.
            Assert.Throws<System.Net.WebException>(() => get.GetResponse());
            ftp.Disconnect();
        }

        [Fact]
        public void AppendFileAddsToTheEndAndUploadUniqueFileReturnsTheServersName()
        {
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.UploadFile(new MemoryStream(Encoding.ASCII.GetBytes("first ")), "ap.txt");
            // From xxsecond, the range starting at 2 with length 6 is second. So 6 bytes are
            // appended after first, and the file reads first second.
            Assert.Equal(6, ftp.AppendFile(new MemoryStream(Encoding.ASCII.GetBytes("xxsecond")), "ap.txt", 2, 6));
            MemoryStream back = new MemoryStream();
            ftp.DownloadFile("ap.txt", back);
            Assert.Equal("first second", Encoding.ASCII.GetString(back.ToArray()));
            // The server chooses the stored name. The test checks only that it differs from ap.txt
            // and holds the 3 bytes.
            string name = ftp.UploadUniqueFile(new MemoryStream(new byte[] { 1, 2, 3 }));
            Assert.NotEqual("ap.txt", name);
            Assert.Equal(3, ftp.GetFileLength(name));
            ftp.Disconnect();
        }

        [Fact]
        public void ListRawNameAsyncAndKeepAliveAsyncRaiseTheirCompletedEvents()
        {
            Net.Ftp ftp = Open();
            NewDir(ftp);
            ftp.UploadFile(new MemoryStream(new byte[1]), "n1.txt");
            string[] names = null;
            bool alive = false;
            // The countdown starts at 2, so Wait returns only after both completed events have
            // signalled.
            System.Threading.CountdownEvent done = new System.Threading.CountdownEvent(2);
            ftp.ListRawNameCompleted += (s, e) => { names = e.Result; done.Signal(); };
            ftp.KeepAliveCompleted += (s, e) => { alive = e.Error == null; done.Signal(); };
            // The new directory holds only n1.txt, so the raw listing has one line, which ends
            // with a blank and the name.
            Assert.EndsWith(" n1.txt", Assert.Single(ftp.ListRawNameAsync("state").Result));
            ftp.KeepAliveAsync().Wait();
            Assert.True(done.Wait(10000));
            Assert.EndsWith(" n1.txt", Assert.Single(names));
            Assert.True(alive);
            ftp.Disconnect();
        }

        [Fact]
        public void ARejectedServerCertificateStopsTheConnection()
        {
            // Certificates accepted by earlier tests are remembered for the process: the cache is emptied first.
            Type validator = typeof(ComponentPro.Net.ProxyType).Assembly.GetType("ComponentPro.Security.CertificateReceivedValidator");
            ((System.Collections.Hashtable)validator.GetField("acceptedCertificates", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // Open with accept false makes the certificate handler refuse, so connecting over
            // explicit TLS throws; any exception type passes.
            Assert.ThrowsAny<Exception>(() => Open(12021, SslSecurityMode.Explicit, false));
        }
    }
}
