using System.IO;
using System.Linq;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>Archive rules: one instance opening a second archive, a real-time item of exactly one buffer.</summary>
    public class ArchiveRulesTests
    {
        public ArchiveRulesTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        [Fact]
        public void One_instance_creates_a_second_archive_after_the_first()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Create(dir["1.zip"]);
                    zip.AddFile(Path.Combine(src, "a.txt"), "a.txt");
                    zip.Create(dir["2.zip"]);
                    zip.AddFile(Path.Combine(src, "a.txt"), "b.txt");
                }
                using (var zip = new ComponentPro.Compression.Zip(dir["2.zip"]))
                    Assert.Equal("/b.txt", zip.ListAll().Cast<ArchiveItem>().Single().FullName);
            }
        }

        [Fact]
        public void RealTimeZip_item_of_exactly_one_buffer_is_finished()
        {
            using (var dir = new TempDir())
            {
                var data = new byte[1 << 20]; // the 1 MiB block RealTimeZip deflates at a time
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)(i % 7 + i / 1000);
                using (var file = File.Create(dir["rt.zip"]))
                using (var zip = new RealTimeZip(file))
                {
                    zip.Open(true);
                    zip.AddFile(new MemoryStream(data), "m.bin");
                    zip.Close();
                }
                string test = ZipJobsTests.Tool("/usr/bin/unzip", "-t " + dir["rt.zip"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }
    }
}
