using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>How the archivers treat the streams they are given: RealTimeZip's stream and password, a gzip's sizes.</summary>
    public class StreamRulesTests
    {
        public StreamRulesTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        static string Extract(byte[] archive, string item, string name)
        {
            File.WriteAllBytes(name, archive);
            using (var zip = new ComponentPro.Compression.Zip())
            {
                zip.Open(name);
                string text;
                zip.ExtractFileToString(item, out text);
                return text;
            }
        }

        [Fact]
        public void RealTimeZip_writes_each_archive_to_the_stream_Open_is_given()
        {
            using (var dir = new TempDir())
            {
                var first = new MemoryStream();
                var second = new MemoryStream();
                using (var zip = new RealTimeZip())
                {
                    zip.Open(first, true);
                    zip.AddFile(new MemoryStream(Encoding.UTF8.GetBytes("first text")), "one.txt");
                    zip.Close();
                    zip.Open(second, true);
                    zip.AddFile(new MemoryStream(Encoding.UTF8.GetBytes("second text")), "two.txt");
                    zip.Close();
                }
                Assert.Equal("first text", Extract(first.ToArray(), "/one.txt", dir["1.zip"]));
                Assert.Equal("second text", Extract(second.ToArray(), "/two.txt", dir["2.zip"]));
            }
        }

        [Fact]
        public void RealTimeZip_takes_the_password_the_PasswordNeeded_handler_gives()
        {
            var written = new MemoryStream();
            using (var zip = new RealTimeZip(written))
            {
                zip.Password = "secret";
                zip.Open(true);
                zip.AddFile(new MemoryStream(Encoding.UTF8.GetBytes("hidden text")), "h.txt");
                zip.Close();
            }
            int asked = 0;
            using (var zip = new RealTimeZip(new MemoryStream(written.ToArray())))
            {
                zip.Password = "wrong";
                zip.PasswordNeeded += (sender, e) => { e.Password = "secret"; e.Cancel = ++asked > 2; };
                zip.Open(false);
                Assert.NotNull(zip.FindNextItemHeader());
                var data = new MemoryStream();
                try { zip.ExtractFile(data); } catch (ZipException) { }
                Assert.Equal(1, asked);
                Assert.Equal("hidden text", Encoding.UTF8.GetString(data.ToArray()));
            }
        }

        [Fact]
        public void Gzip_entry_with_a_name_is_renamed_and_stays_whole()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var gzip = new Gzip())
                {
                    gzip.Create(dir["b.gz"]);
                    gzip.AddFile(Path.Combine(src, "b.bin"), "b.bin");
                }
                long length = new FileInfo(dir["b.gz"]).Length;
                using (var gzip = new Gzip(dir["b.gz"]))
                    gzip.Rename("/b.bin", "/c.bin");
                Assert.Equal(length, new FileInfo(dir["b.gz"]).Length);
                using (var gzip = new Gzip(dir["b.gz"]))
                {
                    Assert.Equal("/c.bin", gzip.ListAll().Cast<ArchiveItem>().Single().FullName);
                    gzip.Extract(dir["back.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["back.bin"]));
                string test = ZipJobsTests.Tool("/usr/bin/gzip", "-t " + dir["b.gz"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }
    }
}
