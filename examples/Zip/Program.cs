/*
 * Runs one archive job picked by the first command-line argument; the archive path is always the
 * second argument. Each case builds its own archive object in a using block, so the object is
 * disposed even when the job throws. The Open helper builds a Zip for a path and sets a password
 * taken from a position the caller chooses. The exit code is 0 when the job finishes, 2 for too
 * few arguments or an unknown job, and 1 when any exception escapes, after its type name and
 * message go to standard error.
 */
using System;
using System.IO;
using ComponentPro;
using ComponentPro.Compression;
using ComponentPro.Licensing.Common;

namespace ZipExample
{
    /// <summary>
    /// Runs the Zip unit's jobs named on the command line:
    ///   ZipExample create archive.zip folder [store|deflate|bzip2] [password [aes]]
    ///   ZipExample list archive.zip
    ///   ZipExample extract archive.zip folder [password]
    ///   ZipExample extract-damaged archive.zip folder     (opens a damaged archive, extracts what it can)
    ///   ZipExample repair archive.zip [out.zip]           (copies what it can read into out.zip, or back in place)
    ///   ZipExample extract-one archive.zip /item file [password]
    ///   ZipExample cat archive.zip /item [password]
    ///   ZipExample delete archive.zip /item
    ///   ZipExample rename archive.zip /item /newname
    ///   ZipExample add archive.zip file /item
    ///   ZipExample split archive.zip folder volumeBytes
    ///   ZipExample realtime-write archive.zip file...      (writes through a stream, item by item)
    ///   ZipExample realtime-read archive.zip folder
    ///   ZipExample gzip archive.gz file                   (GZIP one file)
    ///   ZipExample gunzip archive.gz file                 (and back)
    ///   ZipExample tar archive.tar folder                 (TAR create)
    ///   ZipExample untar archive.tar folder               (TAR extract)
    ///   ZipExample tgz archive.tgz folder                 (TGZ create)
    ///   ZipExample untgz archive.tgz folder               (TGZ extract)
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The key is set first, before any case builds an archive object.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // Two arguments, the job and the archive, are the least any job takes. Jobs that need
            // more read further into args without their own length check, so a missing argument
            // throws IndexOutOfRangeException, which the catch below turns into exit code 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ZipExample (create|list|extract|extract-damaged|repair|extract-one|cat|delete|rename|add|split|realtime-write|realtime-read|gzip|gunzip|tar|untar|tgz|untgz) archive.zip ...");
                return 2;
            }
            string archive = args[1];
            try
            {
                switch (args[0])
                {
                    case "create":
                        using (var zip = new Zip())
                        {
                            // "store" gives no compression, "bzip2" gives BZIP2, and any other
                            // word falls to Deflate. With only three arguments the Zip's own
                            // default method stays.
                            if (args.Length > 3)
                                zip.CompressionMethod = args[3] == "store" ? CompressionMethod.None : args[3] == "bzip2" ? CompressionMethod.BZIP2 : CompressionMethod.Deflate;
                            // A fifth argument sets the password. The cipher is Aes256 only when a
                            // sixth argument is exactly "aes". For example, "create a.zip docs
                            // deflate pw" sets Password "pw" with PkzipClassic.
                            if (args.Length > 4)
                            {
                                zip.Password = args[4];
                                zip.EncryptionAlgorithm = args.Length > 5 && args[5] == "aes" ? EncryptionAlgorithm.Aes256 : EncryptionAlgorithm.PkzipClassic;
                            }
                            // Create runs before AddFiles, which adds the folder under the archive
                            // root "/". The counts it returns are printed.
                            zip.Create(archive);
                            var statistics = zip.AddFiles(args[2], "/");
                            Console.WriteLine("{0} files, {1} directories added", statistics.FilesProcessed, statistics.DirectoriesProcessed);
                        }
                        break;
                    case "list":
                        using (var zip = new Zip(archive))
                        {
                            // Each line holds the length and the compressed length, each
                            // right-aligned in ten characters, then the last write time and the
                            // item's full name.
                            foreach (ArchiveItem item in zip.ListAll())
                                Console.WriteLine("{0,10} {1,10} {2:yyyy-MM-dd HH:mm} {3}", item.Length, item.CompressedLength, item.LastWriteTime, item.FullName);
                        }
                        break;
                    case "extract":
                        // The password is read from index 3, so "extract a.zip out pw" uses "pw".
                        // With three arguments no password is set.
                        using (var zip = Open(archive, args, 3))
                            zip.ExtractAll(args[2]);
                        break;
                    case "extract-damaged":
                        using (var zip = new Zip())
                        {
                            zip.OpenCorruptedArchives = true;
                            zip.ExtractCorruptedFiles = true;
                            zip.Open(archive);
                            // The output folder is made absolute against the current directory
                            // before extracting.
                            zip.ExtractAll(Path.GetFullPath(args[2]));
                        }
                        break;
                    case "repair":
                        using (var zip = new Zip())
                            zip.Repair(archive, args.Length > 2 ? args[2] : null);
                        break;
                    case "extract-one":
                        // The password moves to index 4 because args[2] is the item and args[3]
                        // the destination file.
                        using (var zip = Open(archive, args, 4))
                            zip.ExtractFile(args[2], args[3]);
                        break;
                    case "cat":
                        using (var zip = Open(archive, args, 3))
                        {
                            string text;
                            // ExtractFileToString hands the item's text back through an out
                            // parameter, and that text is printed.
                            zip.ExtractFileToString(args[2], out text);
                            Console.WriteLine(text);
                        }
                        break;
                    case "delete":
                        // Delete, rename and add open an existing archive through the constructor
                        // and take no password argument.
                        using (var zip = new Zip(archive))
                            zip.DeleteFile(args[2]);
                        break;
                    case "rename":
                        using (var zip = new Zip(archive))
                            zip.Rename(args[2], args[3]);
                        break;
                    case "add":
                        using (var zip = new Zip(archive))
                            zip.AddFile(args[2], args[3]);
                        break;
                    case "split":
                        using (var zip = new Zip())
                        {
                            // All spanning settings are set before Create. The volume size comes
                            // from long.Parse, so a size that is not a number, or is out of range,
                            // throws and exits with 1.
                            zip.SpanningMode = SpanningMode.Splitting;
                            zip.VolumeSettings.VolumeSize = VolumeSize.Custom;
                            zip.VolumeSettings.CustomVolumeSize = long.Parse(args[3]);
                            zip.Create(archive);
                            zip.AddFiles(args[2], "/");
                        }
                        break;
                    case "realtime-write":
                        // File.Create makes the file or truncates it. The stream's using encloses
                        // the RealTimeZip's, so the zip is disposed before the stream. The write
                        // job passes true to Open and the read job passes false.
                        using (var stream = File.Create(archive))
                        using (var zip = new RealTimeZip(stream))
                        {
                            zip.Open(true);
                            // Every argument from index 2 on is a file. Each is added under its
                            // bare file name, so two inputs with the same name in different
                            // folders get the same item name.
                            for (int i = 2; i < args.Length; i++)
                                zip.AddFile(args[i], Path.GetFileName(args[i]));
                            // Close is called while the stream is still open, ahead of both
                            // disposals.
                            zip.Close();
                        }
                        break;
                    case "realtime-read":
                        using (var stream = File.OpenRead(archive))
                        using (var zip = new RealTimeZip(stream))
                        {
                            zip.Open(false);
                            ArchiveItem item;
                            // The loop reads item headers in order until FindNextItemHeader
                            // returns null. Each header is printed by FullName. Only files are
                            // extracted, under item.Name joined to the output folder.
                            while ((item = zip.FindNextItemHeader()) != null)
                            {
                                Console.WriteLine(item.FullName);
                                if (item.IsFile)
                                    zip.ExtractFile(Path.Combine(args[2], item.Name));
                            }
                        }
                        break;
                    case "gzip":
                        using (var gzip = new Gzip())
                        {
                            gzip.Create(archive);
                            // The single file is added under its bare file name.
                            gzip.AddFile(args[2], Path.GetFileName(args[2]));
                        }
                        break;
                    case "gunzip":
                        using (var gzip = new Gzip(archive))
                            gzip.Extract(args[2]);
                        break;
                    case "tar":
                    case "tgz":
                        // For the conditional to compile, one of Tgz and Tar must convert to the
                        // other, so both jobs share this code path.
                        using (var tar = args[0] == "tgz" ? new Tgz() : new Tar())
                        {
                            tar.Create(archive);
                            var statistics = tar.AddFiles(args[2], "/");
                            Console.WriteLine("{0} files, {1} directories added", statistics.FilesProcessed, statistics.DirectoriesProcessed);
                        }
                        break;
                    case "untar":
                    case "untgz":
                        using (var tar = args[0] == "untgz" ? new Tgz(archive) : new Tar(archive))
                        {
                            // The items are listed before anything is extracted.
                            foreach (ArchiveItem item in tar.ListAll())
                                Console.WriteLine("{0,10} {1:yyyy-MM-dd HH:mm} {2}", item.Length, item.LastWriteTime, item.FullName);
                            tar.ExtractAll(Path.GetFullPath(args[2]));
                        }
                        break;
                    default:
                        Console.Error.WriteLine("unknown job: " + args[0]);
                        return 2;
                }
                return 0;
            }
            catch (Exception e)
            {
                // Only the exception's type name and message are shown, with no stack trace.
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Builds a Zip on an existing path and sets Password only when args reaches passwordIndex.
        /// The caller owns the returned Zip and disposes it.
        /// </summary>
        static Zip Open(string archive, string[] args, int passwordIndex)
        {
            var zip = new Zip(archive);
            if (args.Length > passwordIndex)
                zip.Password = args[passwordIndex];
            return zip;
        }
    }
}
