/*
 * Covers streamed and split ZIP output. The first test writes two entries through RealTimeZip into
 * memory, one from a file and one from a MemoryStream. It reads them back in order by scanning
 * item headers, then opens the same bytes as an ordinary Zip archive to check content and the
 * file's time stamp. The second test splits a stored archive into volumes of at most 20000 bytes
 * and extracts b.bin from them intact.
 */
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>RealTimeZip on a stream, and an archive split into volumes.</summary>
    public class StreamAndVolumeTests
    {
        public StreamAndVolumeTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        [Fact]
        public void RealTimeZip_writes_to_a_stream_and_reads_back_item_by_item()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                // The seconds value is even because ZIP's DOS time keeps seconds in 2-second
                // steps; an odd value would not come back equal.
                var stamp = new System.DateTime(2020, 5, 6, 7, 8, 10);
                File.SetLastWriteTime(Path.Combine(src, "a.txt"), stamp);
                var written = new MemoryStream();
                using (var zip = new RealTimeZip(written))
                {
                    // Open(true) is used on the writing side and Open(false) on the reading side;
                    // Close ends the writing before the bytes are copied out.
                    zip.Open(true);
                    zip.AddFile(Path.Combine(src, "a.txt"), "a.txt");
                    zip.AddFile(new MemoryStream(Encoding.UTF8.GetBytes("from a stream")), "s/x.txt");
                    zip.Close();
                }
                // A fresh stream over a copy of the bytes starts at position 0, ready to be read.
                var read = new MemoryStream(written.ToArray());
                using (var zip = new RealTimeZip(read))
                {
                    zip.Open(false);
                    var items = new System.Collections.Generic.List<string>();
                    ArchiveItem item;
                    // FindNextItemHeader returns null after the last item; ExtractFile reads the
                    // data of the item it has just found.
                    while ((item = zip.FindNextItemHeader()) != null)
                    {
                        var data = new MemoryStream();
                        zip.ExtractFile(data);
                        items.Add(item.FullName + "=" + Encoding.UTF8.GetString(data.ToArray()));
                    }
                    // Items come back in the order they were written, and "s/x.txt" gains a
                    // leading slash.
                    Assert.Equal(new[] { "/a.txt=alpha text", "/s/x.txt=from a stream" }, items.ToArray());
                }
                // The archive the stream holds is an ordinary ZIP file.
                File.WriteAllBytes(dir["rt.zip"], written.ToArray());
                // The bytes are saved to rt.zip and opened by the ordinary Zip archiver.
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["rt.zip"]);
                    string text;
                    zip.ExtractFileToString("/s/x.txt", out text);
                    Assert.Equal("from a stream", text);
                    Assert.Equal(stamp, zip.GetItemInfo("/a.txt").LastWriteTime);
                }
            }
        }

        [Fact]
        public void Split_archive_is_written_in_volumes_and_read_back()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                Directory.CreateDirectory(dir["vol"]);
                string archive = dir["vol/split.zip"];
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.SpanningMode = SpanningMode.Splitting;
                    zip.VolumeSettings.VolumeSize = VolumeSize.Custom;
                    // b.bin alone is 65659 stored bytes, more than three times 20000, so the split
                    // needs at least four volumes.
                    zip.VolumeSettings.CustomVolumeSize = 20000;
                    zip.CompressionMethod = CompressionMethod.None;
                    zip.Create(archive);
                    zip.AddFiles(src, "/");
                }
                string[] volumes = Directory.GetFiles(dir["vol"]);
                Assert.True(volumes.Length > 3);
                // No volume file may exceed the custom size.
                Assert.All(volumes, v => Assert.True(new FileInfo(v).Length <= 20000));
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    // The splitting mode is set again for reading so that Open treats the archive
                    // as a set of volumes.
                    zip.SpanningMode = SpanningMode.Splitting;
                    zip.Open(archive);
                    zip.ExtractAll(dir["x"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["x/b.bin"]));
            }
        }
    }
}
