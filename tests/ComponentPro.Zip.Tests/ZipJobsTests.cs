using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ComponentPro.Compression;
using Xunit;

namespace ComponentPro.Zip.Tests
{
    /// <summary>
    /// The Zip archiver's jobs on files the tests make, cross-checked with Debian's unzip and 7z where they are
    /// installed (tests/hosts/zip-tools/packages.txt).
    /// </summary>
    public class ZipJobsTests
    {
        public ZipJobsTests() { ComponentPro.Tests.CommonLicence.Accept(); }

        static ComponentPro.IO.FileSystemTransferStatistics Create(string archive, string source, Action<ComponentPro.Compression.Zip> settings)
        {
            using (var zip = new ComponentPro.Compression.Zip())
            {
                if (settings != null)
                    settings(zip);
                zip.Create(archive);
                var statistics = zip.AddFiles(source, "/");
                zip.Close();
                return statistics;
            }
        }

        static string[] Names(string archive)
        {
            using (var zip = new ComponentPro.Compression.Zip())
            {
                zip.Open(archive);
                return zip.ListAll().Cast<ArchiveItem>().Select(i => i.FullName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        /// <summary>Runs a Debian tool when it is installed; returns null when it is not.</summary>
        internal static string Tool(string path, string arguments)
        {
            if (!File.Exists(path))
                return null;
            var info = new ProcessStartInfo(path, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode + ":" + output;
            }
        }

        [Fact]
        public void Create_list_and_extract_all()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                var statistics = Create(dir["out.zip"], src, null);
                Assert.Equal(3, statistics.FilesProcessed);
                Assert.Equal(1, statistics.DirectoriesProcessed);
                Assert.Equal(new[] { "/a.txt", "/b.bin", "/sub", "/sub/c.txt" }, Names(dir["out.zip"]));
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["out.zip"]);
                    zip.ExtractAll(dir["x"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["x/b.bin"]));
                Assert.Equal("gamma in a sub folder", File.ReadAllText(dir["x/sub/c.txt"]));
                string test = Tool("/usr/bin/unzip", "-t " + dir["out.zip"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }

        [Theory]
        [InlineData(CompressionMethod.None)]
        [InlineData(CompressionMethod.BZIP2)]
        public void Each_method_extracts_one_file_and_to_a_string(CompressionMethod method)
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                Create(dir["m.zip"], src, z => z.CompressionMethod = method);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["m.zip"]);
                    string text;
                    zip.ExtractFileToString("/sub/c.txt", out text);
                    Assert.Equal("gamma in a sub folder", text);
                    zip.ExtractFile("/b.bin", dir["one.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["one.bin"]));
                string test = Tool("/usr/bin/unzip", "-t " + dir["m.zip"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }

        [Fact]
        public void Delete_rename_and_add_to_an_existing_archive()
        {
            using (var dir = new TempDir())
            {
                Create(dir["e.zip"], dir.MakeSource(), null);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["e.zip"]);
                    zip.DeleteFile("/a.txt");
                    zip.Rename("/sub/c.txt", "/sub/renamed.txt");
                }
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["e.zip"]);
                    zip.AddFileFromString("added.txt", "new one");
                }
                Assert.Equal(new[] { "/added.txt", "/b.bin", "/sub", "/sub/renamed.txt" }, Names(dir["e.zip"]));
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["e.zip"]);
                    string text;
                    zip.ExtractFileToString("/sub/renamed.txt", out text);
                    Assert.Equal("gamma in a sub folder", text);
                }
                string test = Tool("/usr/bin/unzip", "-t " + dir["e.zip"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }

        [Fact]
        public void A_folder_entry_added_after_its_files_is_not_empty()
        {
            using (var dir = new TempDir())
            {
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Create(dir["late.zip"]);
                    zip.AddFileFromString("d/1.txt", "one");
                    zip.CreateDirectory("/d");
                    Assert.Throws<ZipException>(() => zip.DeleteDirectory("/d"));
                }
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["late.zip"]);
                    Assert.Throws<ZipException>(() => zip.DeleteDirectory("/d"));
                }
                Assert.Equal(new[] { "/d", "/d/1.txt" }, Names(dir["late.zip"]));
            }
        }

        [Theory]
        [InlineData(EncryptionAlgorithm.PkzipClassic)]
        [InlineData(EncryptionAlgorithm.Aes256)]
        public void Password_opens_the_archive_and_a_wrong_one_fails(EncryptionAlgorithm algorithm)
        {
            using (var dir = new TempDir())
            {
                Create(dir["p.zip"], dir.MakeSource(), z => { z.Password = "secret"; z.EncryptionAlgorithm = algorithm; });
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["p.zip"]);
                    zip.Password = "secret";
                    string text;
                    zip.ExtractFileToString("/sub/c.txt", out text);
                    Assert.Equal("gamma in a sub folder", text);
                }
                // PKZIP's classic header checks a single byte, so one archive in 256 lets a wrong password through to
                // its data: the classic refusal is checked on an archive the unit made whose header refuses "wrong".
                string refusing = algorithm == EncryptionAlgorithm.PkzipClassic
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "classic-secret.zip") : dir["p.zip"];
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(refusing);
                    zip.Password = "wrong";
                    string text;
                    var error = Assert.ThrowsAny<Exception>(() => zip.ExtractFileToString("/sub/c.txt", out text));
                    Assert.Contains("Incorrect Password", error.ToString());
                }
                string test = algorithm == EncryptionAlgorithm.PkzipClassic
                    ? Tool("/usr/bin/unzip", "-P secret -t " + dir["p.zip"])
                    : Tool("/usr/bin/7z", "t -psecret " + dir["p.zip"]);
                Assert.True(test == null || test.StartsWith("0:"), test);
            }
        }

        [Fact]
        public void Reads_an_archive_made_by_Debian_zip_with_longer_local_extra_fields()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                // zip stores a longer "UT" extra field in the local header than in the central directory.
                if (Tool("/bin/sh", "-c \"cd '" + src + "' && /usr/bin/zip -r -q ../deb.zip .\"") == null || !File.Exists(dir["deb.zip"]))
                    return;
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["deb.zip"]);
                    string text;
                    zip.ExtractFileToString("/sub/c.txt", out text);
                    Assert.Equal("gamma in a sub folder", text);
                    zip.ExtractFile("/b.bin", dir["b.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["b.bin"]));
            }
        }

        [Fact]
        public void Reads_an_archive_Debian_zip_made_from_its_standard_input()
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                // Reading its standard input, zip puts both sizes in a Zip64 field of the local header only.
                if (Tool("/bin/sh", "-c \"cd '" + src + "' && /usr/bin/zip -q - - < b.bin > ../piped.zip\"") == null || !File.Exists(dir["piped.zip"]))
                    return;
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["piped.zip"]);
                    zip.ExtractFile("/-", dir["b.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["b.bin"]));
            }
        }

        [Theory]
        [InlineData("/usr/bin/zip -r -q")]
        [InlineData("/usr/bin/7z a -bd")]
        public void Renames_entries_of_an_archive_made_by_Debian_zip_or_7z(string tool)
        {
            using (var dir = new TempDir())
            {
                string src = dir.MakeSource();
                if (Tool("/bin/sh", "-c \"cd '" + src + "' && " + tool + " ../made.zip . >/dev/null\"") == null || !File.Exists(dir["made.zip"]))
                    return;
                foreach (string name in new[] { "/a.txt", "/b.bin", "/sub/c.txt" })
                    using (var zip = new ComponentPro.Compression.Zip())
                    {
                        zip.Open(dir["made.zip"]);
                        zip.Rename(name, name.Replace(".", "-renamed."));
                    }
                string test = Tool("/usr/bin/unzip", "-t " + dir["made.zip"]);
                Assert.True(test.StartsWith("0:"), test);
                using (var zip = new ComponentPro.Compression.Zip())
                {
                    zip.Open(dir["made.zip"]);
                    zip.ExtractFile("/b-renamed.bin", dir["b.bin"]);
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(src, "b.bin")), File.ReadAllBytes(dir["b.bin"]));
            }
        }
    }
}
