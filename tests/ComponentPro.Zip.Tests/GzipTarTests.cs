using System;
using System.IO;
using System.Linq;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>
    /// GZIP, TAR and TGZ archives made by the unit and by Debian's gzip and tar (tests/hosts/zip-tools/packages.txt),
    /// each read by the other.
    /// </summary>
    public class GzipTarTests
    {
        const string GzipTool = "/usr/bin/gzip";
        const string TarTool = "/usr/bin/tar";

        public GzipTarTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        static string Tool(string path, string arguments)
        {
            return ZipJobsTests.Tool(path, arguments);
        }

        static void AssertSameTree(string expected, string actual)
        {
            var names = Directory.GetFiles(expected, "*", SearchOption.AllDirectories).Select(f => f.Substring(expected.Length)).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(names, Directory.GetFiles(actual, "*", SearchOption.AllDirectories).Select(f => f.Substring(actual.Length)).OrderBy(n => n, StringComparer.Ordinal).ToArray());
            foreach (string name in names)
                Assert.Equal(File.ReadAllBytes(expected + name), File.ReadAllBytes(actual + name));
        }

        [Fact]
        public void Gzip_one_file_and_back()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var gzip = new Gzip())
                {
                    gzip.Create(dir["b.bin.gz"]);
                    gzip.AddFile(Path.Combine(src, "b.bin"), "b.bin");
                }
                using (var gzip = new Gzip(dir["b.bin.gz"]))
                {
                    Assert.Equal("/b.bin", gzip.ListAll().Cast<ArchiveItem>().Single().FullName);
                    gzip.Extract(dir["back.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["back.bin"]));
                string test = Tool(GzipTool, "-t " + dir["b.bin.gz"]);
                Assert.True(test == null || test.StartsWith("0:"), test);

                // One made by gzip, read back by the unit.
                if (Tool(GzipTool, "-k " + Path.Combine(src, "a.txt")) != null)
                {
                    using (var gzip = new Gzip(Path.Combine(src, "a.txt.gz")))
                        gzip.Extract(dir["a.txt"]);
                    Assert.Equal("alpha text", File.ReadAllText(dir["a.txt"]));
                }
            }
        }

        [Fact]
        public void Gzip_takes_one_file_and_refuses_a_damaged_archive()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var gzip = new Gzip())
                {
                    gzip.Create(dir["a.gz"]);
                    gzip.AddFile(Path.Combine(src, "b.bin"), "b.bin");
                    var second = Assert.Throws<ZipException>(() => gzip.AddFile(Path.Combine(src, "a.txt"), "a.txt"));
                    Assert.Equal(ZipExceptionStatus.ShouldCreateSeparateArchivers, second.Status);
                }
                byte[] data = File.ReadAllBytes(dir["a.gz"]);
                data[data.Length - 8] ^= 0xFF; // the CRC-32 of the trailer
                File.WriteAllBytes(dir["a.gz"], data);
                using (var gzip = new Gzip(dir["a.gz"]))
                {
                    Exception error = Assert.ThrowsAny<Exception>(() => gzip.Extract(new MemoryStream()));
                    while (error != null && !(error is ZipException))
                        error = error.InnerException;
                    Assert.Equal(ZipExceptionStatus.DecompressionFailed, Assert.IsType<ZipException>(error).Status);
                }
            }
        }

        [Fact]
        public void Tar_create_and_extract()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var tar = new Tar())
                {
                    tar.Create(dir["out.tar"]);
                    tar.AddFiles(src, "/");
                }
                Directory.CreateDirectory(dir["by-tar"]);
                string extracted = Tool(TarTool, "-xf " + dir["out.tar"] + " -C " + dir["by-tar"]);
                if (extracted != null)
                {
                    Assert.StartsWith("0:", extracted);
                    AssertSameTree(src, dir["by-tar"]);
                }
                using (var tar = new Tar(dir["out.tar"]))
                    tar.ExtractAll(dir["by-unit"]);
                AssertSameTree(src, dir["by-unit"]);

                // One made by tar ("./sub/c.txt" names), read back by the unit.
                if (Tool(TarTool, "-cf " + dir["theirs.tar"] + " -C " + src + " .") != null)
                {
                    using (var tar = new Tar(dir["theirs.tar"]))
                    {
                        Assert.Equal(new[] { "/a.txt", "/b.bin", "/sub", "/sub/c.txt" }, tar.ListAll().Cast<ArchiveItem>().Select(i => i.FullName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
                        tar.ExtractAll(dir["theirs"]);
                    }
                    AssertSameTree(src, dir["theirs"]);
                }
            }
        }

        [Fact]
        public void Tar_names_longer_than_the_header_field_both_ways()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                string deep = Path.Combine(src, new string('d', 80), new string('e', 60));
                Directory.CreateDirectory(deep);
                File.WriteAllText(Path.Combine(deep, "f.txt"), "deep");
                using (var tar = new Tar())
                {
                    tar.Create(dir["long.tar"]);
                    tar.AddFiles(src, "/");
                }
                Directory.CreateDirectory(dir["by-tar"]);
                string extracted = Tool(TarTool, "-xf " + dir["long.tar"] + " -C " + dir["by-tar"]);
                if (extracted == null)
                    return;
                Assert.StartsWith("0:", extracted);
                AssertSameTree(src, dir["by-tar"]);
                // POSIX ustar splits a long path between the prefix and name fields.
                Assert.StartsWith("0:", Tool(TarTool, "--format=ustar -cf " + dir["ustar.tar"] + " -C " + src + " ."));
                using (var tar = new Tar(dir["ustar.tar"]))
                    tar.ExtractAll(dir["theirs"]);
                AssertSameTree(src, dir["theirs"]);
            }
        }

        [Fact]
        public void Tar_stores_an_item_under_the_name_the_incorrect_name_handler_gives()
        {
            using (var dir = new TempDir())
            {
                File.WriteAllText(dir["zhe.txt"], "zhe");
                using (var tar = new Tar())
                {
                    tar.Create(dir["out.tar"]);
                    tar.IncorrectArchiveItemNameDetected += (sender, e) => e.FullName = "/zhe.txt";
                    tar.AddFile(dir["zhe.txt"], "/\u0436.txt");
                }
                using (var tar = new Tar(dir["out.tar"]))
                    Assert.Equal(new[] { "/zhe.txt" }, tar.ListAll().Cast<ArchiveItem>().Select(i => i.FullName).ToArray());
            }
        }

        [Fact]
        public void Tgz_create_and_extract()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                using (var tgz = new Tgz())
                {
                    tgz.Create(dir["out.tgz"]);
                    tgz.AddFiles(src, "/");
                }
                Directory.CreateDirectory(dir["by-tar"]);
                string extracted = Tool(TarTool, "-xzf " + dir["out.tgz"] + " -C " + dir["by-tar"]);
                if (extracted != null)
                {
                    Assert.StartsWith("0:", extracted);
                    AssertSameTree(src, dir["by-tar"]);
                }
                using (var tgz = new Tgz(dir["out.tgz"]))
                    tgz.ExtractAll(dir["by-unit"]);
                AssertSameTree(src, dir["by-unit"]);

                if (Tool(TarTool, "-czf " + dir["theirs.tgz"] + " -C " + src + " .") != null)
                {
                    using (var tgz = new Tgz(dir["theirs.tgz"]))
                        tgz.ExtractAll(dir["theirs"]);
                    AssertSameTree(src, dir["theirs"]);
                }
            }
        }
    }
}
