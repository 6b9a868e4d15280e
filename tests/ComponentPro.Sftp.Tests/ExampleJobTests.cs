using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ComponentPro.Sftp.Tests
{
    /// <summary>The jobs of examples/Sftp against the openssh host, one test a job.</summary>
    [Collection("sftp host")]
    public class ExampleJobTests
    {
        static byte[] Data(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 31 + i / 251)).ToArray();
        }

        [Fact]
        public void UploadsAndDownloadsAFolderTree()
        {
            string remote = SftpHost.NewFolder("tree-test");
            string local = Path.Combine(Path.GetTempPath(), "sftp-tree-src");
            if (Directory.Exists(local)) Directory.Delete(local, true);
            Directory.CreateDirectory(Path.Combine(local, "a", "b"));
            File.WriteAllBytes(Path.Combine(local, "top.bin"), Data(70000));
            File.WriteAllText(Path.Combine(local, "a", "b", "deep.txt"), "deep");
            string output = SftpHost.RunExample(0, "upload-tree", local, remote);
            Assert.Contains("2 files", output);
            Assert.Equal(Data(70000), File.ReadAllBytes(Path.Combine(remote, "sftp-tree-src", "top.bin")));
            Assert.Equal("deep", File.ReadAllText(Path.Combine(remote, "sftp-tree-src", "a", "b", "deep.txt")));
            string back = Path.Combine(Path.GetTempPath(), "sftp-tree-back");
            if (Directory.Exists(back)) Directory.Delete(back, true);
            Directory.CreateDirectory(back);
            Assert.Contains("2 files, 70004 bytes transferred.", SftpHost.RunExample(0, "download-tree", remote + "/sftp-tree-src", back));
            Assert.Equal("deep", File.ReadAllText(Path.Combine(back, "sftp-tree-src", "a", "b", "deep.txt")));
        }

        [Fact]
        public void ResumesAnUploadAndADownloadFromWhereTheyStopped()
        {
            string remote = SftpHost.NewFolder("resume-test");
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, Data(100000));
            File.WriteAllBytes(Path.Combine(remote, "part.bin"), Data(100000).Take(40000).ToArray());
            SftpHost.Chown(remote);
            Assert.Contains("60000 bytes uploaded.", SftpHost.RunExample(0, "resume-upload", local, remote + "/part.bin"));
            Assert.Equal(Data(100000), File.ReadAllBytes(Path.Combine(remote, "part.bin")));
            Assert.StartsWith("0 bytes uploaded.", SftpHost.RunExample(0, "resume-upload", local, remote + "/part.bin"));
            string partial = Path.GetTempFileName();
            File.WriteAllBytes(partial, Data(100000).Take(25000).ToArray());
            Assert.Contains("75000 bytes downloaded.", SftpHost.RunExample(0, "resume-download", remote + "/part.bin", partial));
            Assert.Equal(Data(100000), File.ReadAllBytes(partial));
        }

        [Fact]
        public void AuthenticatesWithPemAndOpenSshKeyFilesAndKeyboardInteractive()
        {
            Assert.Contains("items.", SftpHost.RunExample(0, "key:/tmp/cp-openssh/client_rsa.pem", "list"));
            Assert.Contains("items.", SftpHost.RunExample(0, "key:/tmp/cp-openssh/client_ed25519", "list"));
            Assert.Contains("items.", SftpHost.RunExample(0, "key:/tmp/cp-openssh/client_ecdsa_enc.pem:key-pass", "list"));
            Assert.Contains("items.", SftpHost.RunExample(0, "kbd:cpsftp-pw", "list"));
            Assert.DoesNotContain("items.", SftpHost.RunExample(2, "key:/tmp/cp-openssh/client_ecdsa_enc.pem:wrong", "list"));
        }

        [Fact]
        public void ReadsAndWritesRemoteFilesAsStreams()
        {
            string remote = SftpHost.NewFolder("stream-test");
            SftpHost.RunExample(0, "write-stream", remote + "/s.txt", "through a stream");
            Assert.Equal("through a stream", File.ReadAllText(Path.Combine(remote, "s.txt")));
            Assert.Contains("through a stream", SftpHost.RunExample(0, "read-stream", remote + "/s.txt"));
        }

        [Fact]
        public void DownloadsAsyncAndCancels()
        {
            string remote = SftpHost.NewFolder("async-test");
            File.WriteAllBytes(Path.Combine(remote, "big.bin"), Data(3000000));
            string local = Path.GetTempFileName();
            Assert.Contains("3000000 bytes downloaded.", SftpHost.RunExample(0, "async-download", remote + "/big.bin", local));
            Assert.Equal(Data(3000000), File.ReadAllBytes(local));
            Assert.Contains("Download ended: FileSystemOperationCanceledException", SftpHost.RunExample(0, "--limit", "100", "async-download", remote + "/big.bin", local, "300"));
        }

        [Fact]
        public void DownloadsAFileInPartsOverOneConnectionAndOverOneEach()
        {
            string remote = SftpHost.NewFolder("multipart-test");
            File.WriteAllBytes(Path.Combine(remote, "m.bin"), Data(1000003));
            string local = Path.GetTempFileName();
            Assert.Contains("1000003 bytes downloaded in 4 parts.", SftpHost.RunExample(0, "multipart", remote + "/m.bin", local, "4"));
            Assert.Equal(Data(1000003), File.ReadAllBytes(local));
            File.Delete(local);
            Assert.Contains("1000003 bytes downloaded in 3 parts.", SftpHost.RunExample(0, "multipart", remote + "/m.bin", local, "+3"));
            Assert.Equal(Data(1000003), File.ReadAllBytes(local));
        }

        [Fact]
        public void ChecksumsAFileOnAServerWithTheCheckFileExtension()
        {
            string remote = SftpHost.NewFolder("checksum-test");
            File.WriteAllText(Path.Combine(remote, "c.txt"), "checksum me");
            string expected = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.ASCII.GetBytes("checksum me"))).Replace("-", "");
            Assert.Contains(expected, SftpHost.RunExampleOn(13023, 0, "checksum", remote + "/c.txt", "MD5").ToUpperInvariant());
            // proftpd speaks version 4 (OpenSSH 3): its listing carries the type in the attributes and no long name
            Assert.Contains(" c.txt", SftpHost.RunExampleOn(13023, 0, "list", remote));
            Assert.Contains("SftpException", SftpHost.RunExample(2, "checksum", remote + "/c.txt", "MD5"));
        }

        [Fact]
        public void UploadsDownloadsAndMakesFoldersOverVersion4()
        {
            // proftpd's mod_sftp speaks version 4, whose attributes (in OPEN and MKDIR) carry a type byte
            string remote = SftpHost.NewFolder("v4-test");
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, Data(70000));
            Assert.Contains("70000 bytes uploaded.", SftpHost.RunExampleOn(13023, 0, "upload", local, remote + "/up.bin"));
            Assert.Equal(Data(70000), File.ReadAllBytes(Path.Combine(remote, "up.bin")));
            string back = Path.GetTempFileName();
            Assert.Contains("70000 bytes downloaded.", SftpHost.RunExampleOn(13023, 0, "download", remote + "/up.bin", back));
            Assert.Equal(Data(70000), File.ReadAllBytes(back));
            SftpHost.RunExampleOn(13023, 0, "mkdir", remote + "/made");
            Assert.True(Directory.Exists(Path.Combine(remote, "made")));
            SftpHost.RunExampleOn(13023, 0, "write-stream", remote + "/s.txt", "streamed");
            Assert.Contains("streamed", SftpHost.RunExampleOn(13023, 0, "read-stream", remote + "/s.txt"));
        }

        [Fact]
        public void SetsPermissionsOnAFolderTree()
        {
            string remote = SftpHost.NewFolder("chmod-test");
            Directory.CreateDirectory(Path.Combine(remote, "d"));
            File.WriteAllText(Path.Combine(remote, "d", "f.txt"), "f");
            File.WriteAllText(Path.Combine(remote, "g.txt"), "g");
            SftpHost.Chown(remote);
            Assert.Contains("3 files", SftpHost.RunExample(0, "chmod-tree", remote, "700"));
            Assert.Equal("700", Mode(Path.Combine(remote, "d", "f.txt")));
            Assert.Equal("700", Mode(Path.Combine(remote, "g.txt")));
        }

        static string Mode(string path)
        {
            System.Diagnostics.Process stat = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("stat", "-c %a " + path) { RedirectStandardOutput = true, UseShellExecute = false });
            string mode = stat.StandardOutput.ReadToEnd().Trim();
            stat.WaitForExit();
            return mode;
        }

        [Fact]
        public void ReadsSpaceRawListingAndTheServerTimeDifference()
        {
            string remote = SftpHost.NewFolder("info-test");
            File.WriteAllText(Path.Combine(remote, "r.txt"), "raw");
            Assert.Matches(@"total \d+, free \d+, block size \d+", SftpHost.RunExample(0, "space", remote));
            Assert.Matches(@"-rw-r--r-- .* r\.txt", SftpHost.RunExample(0, "raw-list", remote));
            string difference = SftpHost.RunExample(0, "time-difference");
            Assert.True(Math.Abs(TimeSpan.Parse(difference.Substring(difference.IndexOf(": ") + 2).Trim()).TotalSeconds) < 5, difference);
        }

        [Fact]
        public void LimitsTheDownloadAndUploadSpeed()
        {
            string remote = SftpHost.NewFolder("limit-test");
            File.WriteAllBytes(Path.Combine(remote, "f.bin"), Data(200000));
            string local = Path.GetTempFileName();
            DateTime start = DateTime.Now;
            SftpHost.RunExample(0, "--limit", "100", "download", remote + "/f.bin", local);
            Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(1.2), "200 KB at 100 KB/s took " + (DateTime.Now - start));
            Assert.Equal(Data(200000), File.ReadAllBytes(local));
            start = DateTime.Now;
            SftpHost.RunExample(0, "--limit", "100", "upload", local, remote + "/g.bin");
            Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(1.2), "200 KB at 100 KB/s took " + (DateTime.Now - start));
            Assert.Equal(Data(200000), File.ReadAllBytes(Path.Combine(remote, "g.bin")));
        }
    
        [Fact]
        public void ScpUploadsAndDownloadsAFileAndAFolderTree()
        {
            string remote = SftpHost.NewFolder("scp-test");
            string local = Path.Combine(Path.GetTempPath(), "scp-src");
            if (Directory.Exists(local)) Directory.Delete(local, true);
            Directory.CreateDirectory(Path.Combine(local, "inner"));
            File.WriteAllBytes(Path.Combine(local, "one.bin"), Data(50000));
            File.WriteAllText(Path.Combine(local, "inner", "two.txt"), "two");
            Assert.Contains("50000 bytes uploaded.", SftpHost.RunExample(0, "scp-upload", Path.Combine(local, "one.bin"), remote + "/one.bin"));
            Assert.Equal(Data(50000), File.ReadAllBytes(Path.Combine(remote, "one.bin")));
            string back = Path.GetTempFileName();
            Assert.Contains("50000 bytes downloaded.", SftpHost.RunExample(0, "scp-download", remote + "/one.bin", back));
            Assert.Equal(Data(50000), File.ReadAllBytes(back));
            Assert.Contains("2 files, 50003 bytes transferred.", SftpHost.RunExample(0, "scp-upload-tree", local, remote));
            Assert.Equal("two", File.ReadAllText(Path.Combine(remote, "scp-src", "inner", "two.txt")));
            string tree = Path.Combine(Path.GetTempPath(), "scp-back");
            if (Directory.Exists(tree)) Directory.Delete(tree, true);
            Directory.CreateDirectory(tree);
            Assert.Contains("2 files", SftpHost.RunExample(0, "scp-download-tree", remote + "/scp-src", tree));
            Assert.Equal("two", File.ReadAllText(Path.Combine(tree, "scp-src", "inner", "two.txt")));
            Assert.Contains("over the same SSH connection", SftpHost.RunExample(0, "reuse-scp-upload", Path.Combine(local, "one.bin"), remote + "/again.bin"));
            Assert.Equal(Data(50000), File.ReadAllBytes(Path.Combine(remote, "again.bin")));
        }

        [Fact]
        public void ScpKeepsNonAsciiNamesOfFilesAndFolders()
        {
            string remote = SftpHost.NewFolder("scp-names-test");
            string local = Path.Combine(Path.GetTempPath(), "scp-names");
            if (Directory.Exists(local)) Directory.Delete(local, true);
            Directory.CreateDirectory(Path.Combine(local, "Ördner"));
            File.WriteAllText(Path.Combine(local, "Ördner", "Grüße.txt"), "grüße");
            SftpHost.RunExample(0, "scp-upload", Path.Combine(local, "Ördner", "Grüße.txt"), remote + "/Grüße.txt");
            Assert.Equal("grüße", File.ReadAllText(Path.Combine(remote, "Grüße.txt")));
            string back = Path.GetTempFileName();
            SftpHost.RunExample(0, "scp-download", remote + "/Grüße.txt", back);
            Assert.Equal("grüße", File.ReadAllText(back));
            SftpHost.RunExample(0, "scp-upload-tree", local, remote);
            Assert.Equal("grüße", File.ReadAllText(Path.Combine(remote, "scp-names", "Ördner", "Grüße.txt")));
            string tree = Path.Combine(Path.GetTempPath(), "scp-names-back");
            if (Directory.Exists(tree)) Directory.Delete(tree, true);
            Directory.CreateDirectory(tree);
            SftpHost.RunExample(0, "scp-download-tree", remote + "/scp-names", tree);
            Assert.Equal("grüße", File.ReadAllText(Path.Combine(tree, "scp-names", "Ördner", "Grüße.txt")));
        }
    }
}
