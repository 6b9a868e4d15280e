/*
 * Builds two damaged copies of one stored archive and checks the archiver's recovery options on
 * them. MakeDamaged writes ok.zip, then cut.zip, which keeps only the bytes before the first
 * central directory header, and flipped.zip, in which one data byte of b.bin is inverted. The
 * first test opens cut.zip by scanning local headers and extracts b.bin from flipped.zip despite
 * its bad CRC. The second rebuilds cut.zip with Repair and opens the result with the scanning
 * option off. The third checks that both damaged files are refused when the options are off. Each
 * test calls MakeDamaged in its own TempDir.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>
    /// Damaged archives: one whose central directory and end record are cut off, and one with a byte of an entry's
    /// stored data flipped. OpenCorruptedArchives opens the first by scanning the local headers; ExtractCorruptedFiles
    /// extracts the entry of the second whose CRC fails. Without them the archiver refuses.
    /// </summary>
    public class DamagedArchiveTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the licence is accepted before each one.
        /// </summary>
        public DamagedArchiveTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        /// <summary>
        /// Latin-1 maps each byte 0-255 to the char with the same code, so an index into the
        /// decoded text is also a byte offset into the archive.
        /// </summary>
        static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        /// <summary>Makes a stored archive of the source with an empty file, a copy cut before its central directory and a copy with
        /// b.bin's byte 40000 flipped; returns b.bin's bytes.</summary>
        static byte[] MakeDamaged(TempDir dir)
        {
            string src = dir.MakeSource();
            File.WriteAllText(Path.Combine(src, "empty.txt"), "");
            using (var zip = new ComponentPro.Compression.Zip())
            {
                // With no compression, b.bin's bytes sit verbatim in the archive, which the byte
                // search below needs in order to find them.
                zip.CompressionMethod = CompressionMethod.None;
                zip.Create(dir["ok.zip"]);
                zip.AddFiles(src, "/");
            }
            byte[] archive = File.ReadAllBytes(dir["ok.zip"]);
            byte[] data = File.ReadAllBytes(Path.Combine(src, "b.bin"));
            string text = Latin1.GetString(archive);
            // This is the first central directory header signature; every byte before it belongs
            // to a local header or to entry data.
            int directory = text.IndexOf("PK\u0001\u0002", StringComparison.Ordinal);
            // Dropping everything from that offset on removes both the central directory and the
            // end record.
            File.WriteAllBytes(dir["cut.zip"], archive.Take(directory).ToArray());
            // Finds b.bin's 16 bytes at offset 40000 inside the archive text and inverts the first
            // of them with XOR 0xFF, so exactly one stored data byte changes.
            archive[text.IndexOf(Latin1.GetString(data, 40000, 16), StringComparison.Ordinal)] ^= 0xFF;
            File.WriteAllBytes(dir["flipped.zip"], archive);
            return data;
        }

        [Fact]
        public void Opens_a_cut_archive_and_extracts_an_entry_whose_crc_fails()
        {
            using (var dir = new TempDir())
            {
                byte[] data = MakeDamaged(dir);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.OpenCorruptedArchives = true;
                    zip.Open(dir["cut.zip"]);
                    zip.ExtractAll(dir["x"]);
                }
                // Every entry comes back from the cut copy, including the directory entry and the
                // zero-length file.
                Assert.Equal(data, File.ReadAllBytes(dir["x/b.bin"]));
                Assert.Equal("alpha text", File.ReadAllText(dir["x/a.txt"]));
                Assert.Equal("gamma in a sub folder", File.ReadAllText(dir["x/sub/c.txt"]));
                Assert.True(File.Exists(dir["x/empty.txt"]));
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.ExtractCorruptedFiles = true;
                    zip.Open(dir["flipped.zip"]);
                    zip.ExtractFile("/b.bin", dir["bad.bin"]);
                }
                // Applying the same flip to the original data gives exactly what extraction must
                // write when the CRC check is skipped.
                data[40000] ^= 0xFF;
                Assert.Equal(data, File.ReadAllBytes(dir["bad.bin"]));
            }
        }

        [Fact]
        public void Repairs_a_cut_archive_into_a_new_one()
        {
            using (var dir = new TempDir())
            {
                byte[] data = MakeDamaged(dir);
                using (var zip = new ComponentPro.Compression.Zip())
                    zip.Repair(dir["cut.zip"], dir["fixed.zip"]);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    // With scanning off, Open only succeeds if Repair wrote a complete central
                    // directory and end record.
                    zip.OpenCorruptedArchives = false;
                    zip.Open(dir["fixed.zip"]);
                    zip.ExtractAll(dir["x"]);
                }
                Assert.Equal(data, File.ReadAllBytes(dir["x/b.bin"]));
                Assert.Equal("alpha text", File.ReadAllText(dir["x/a.txt"]));
                Assert.Equal("gamma in a sub folder", File.ReadAllText(dir["x/sub/c.txt"]));
                Assert.True(File.Exists(dir["x/empty.txt"]));
                string test = ZipJobsTests.Tool("/usr/bin/unzip", "-t " + dir["fixed.zip"]);
                // Tool returns null when unzip is absent; otherwise "0:" means unzip -t exited
                // with code 0.
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }

        [Fact]
        public void Without_the_options_a_damaged_archive_is_refused()
        {
            using (var dir = new TempDir())
            {
                MakeDamaged(dir);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.OpenCorruptedArchives = false;
                    // Throws demands exactly ZipException, not a subclass.
                    var error = Assert.Throws<ZipException>(() => zip.Open(dir["cut.zip"]));
                    Assert.Contains("is damaged", error.Message);
                }
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["flipped.zip"]);
                    // Exception.ToString includes inner exceptions, so the text is found even when
                    // it sits on a wrapped exception.
                    var error = Assert.ThrowsAny<Exception>(() => zip.ExtractFile("/b.bin", dir["bad.bin"]));
                    Assert.Contains("Invalid checksum", error.ToString());
                }
            }
        }
    }
}
