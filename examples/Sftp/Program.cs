// Example: connects to an SFTP server, authenticates by password, private key file or keyboard-interactive, and runs
// one job of ComponentPro.Net.Sftp on the command line's arguments.
using System;
using System.IO;
using System.Threading;
using ComponentPro.IO;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace ComponentPro
{
    /// <summary>
    /// Holds the key that Main passes to LicenseManager.SetLicenseKey before any connection is
    /// made; the Time example reads the same constant.
    /// </summary>
    static class LicenseKey
    {
        public const string Key = "{TrialLicenseKey}";
    }

    static class Program
    {
        /// <summary>
        /// Printed when fewer than five arguments are given, and used as the ArgumentException
        /// message for an unknown job.
        /// </summary>
        const string Usage = "Usage: SftpExample.exe <host> <port> <user> <password | key:<file>[:<passphrase>] | kbd:<password>> [--limit <KB/s>] <job> [args]\n" +
            "jobs: list [path] | exists <path> | length <path> | time <path> | upload <local> <remote> | download <remote> <local> |\n" +
            "      delete <path> | rename <path> <newPath> | mkdir <path> | rmdir <path> | upload-tree <localDir> <remoteDir> |\n" +
            "      download-tree <remoteDir> <localDir> | resume-upload <local> <remote> | resume-download <remote> <local> |\n" +
            "      checksum <path> <Crc|MD5|SHA1|SHA256> | multipart <remote> <local> <[+]parts> (+: a connection each) |\n" +
            "      chmod-tree <remoteDir> <octal> | symlink <link> <target> | space <path> | raw-list <path> | time-difference |\n" +
            "      read-stream <remote> | write-stream <remote> <text> | reuse-scp-upload <local> <remote> |\n" +
            "      async-download <remote> <local> [cancelAfterMs] |\n" +
            "      scp-upload <local> <remote> | scp-download <remote> <local> | scp-upload-tree <localDir> <remoteDir> |\n" +
            "      scp-download-tree <remoteDir> <localDir>";

        static int Main(string[] args)
        {
            // Host, port, user, secret and job are the minimum; "--limit" needs two more.
            if (args.Length < 5)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // Optional flags begin right after the secret at index 4: "--limit 100" sets limit to
            // 100 and moves the job to index 6.
            int next = 4;
            int limit = 0;
            if (args[next] == "--limit")
            {
                limit = int.Parse(args[next + 1]);
                next += 2;
            }
            string job = args[next];
            // Up to three job arguments follow the job; missing ones stay null and each job uses
            // only those it needs.
            string a = args.Length > next + 1 ? args[next + 1] : null;
            string b = args.Length > next + 2 ? args[next + 2] : null;
            string c = args.Length > next + 3 ? args[next + 3] : null;
            try
            {
                // Jobs prefixed "scp-" open their own Scp connection, authenticate with args[3] as
                // a plain password only (no "key:" or "kbd:" handling) and ignore --limit.
                if (job.StartsWith("scp-", StringComparison.Ordinal))
                {
                    using (Scp scp = new Scp())
                    {
                        scp.Connect(args[0], int.Parse(args[1]));
                        scp.Authenticate(args[2], args[3]);
                        RunScp(scp, job, a, b);
                        scp.Disconnect();
                    }
                    return 0;
                }
                using (Sftp client = new Sftp())
                {
                    // The same limit applies to downloads and uploads; without --limit both get 0.
                    client.MaxDownloadSpeed = limit;
                    client.MaxUploadSpeed = limit;
                    client.Connect(args[0], int.Parse(args[1]));
                    Authenticate(client, args[2], args[3]);
                    Run(client, job, a, b, c);
                    client.Disconnect();
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Every failure, including an unknown job, ends here with exit code 2, and the
                // inner exception's message is appended when there is one.
                Console.WriteLine("{0}: {1}{2}", ex.GetType().Name, ex.Message, ex.InnerException == null ? "" : " " + ex.InnerException.Message);
                return 2;
            }
        }

        static void Authenticate(Sftp client, string user, string secret)
        {
            // A secret without a "key:" or "kbd:" prefix is taken as a plain password.
            if (secret.StartsWith("key:", StringComparison.Ordinal))
            {
                // Splitting into at most two parts keeps further colons in the passphrase:
                // "key:id_rsa:pa:ss" gives file "id_rsa" and passphrase "pa:ss"; with no second
                // colon the passphrase is null.
                string[] parts = secret.Substring(4).Split(new[] { ':' }, 2);
                client.Authenticate(user, parts[0], parts.Length > 1 ? parts[1] : null);
            }
            else if (secret.StartsWith("kbd:", StringComparison.Ordinal))
            {
                string password = secret.Substring(4);
                // The server may send several prompts in one round; each one is answered with the
                // same password.
                client.Authenticate(user, (sender, e) =>
                {
                    foreach (KeyboardInteractiveRequest request in e.Requests)
                        request.Response = password;
                });
            }
            else
                client.Authenticate(user, secret);
        }

        static void Run(Sftp client, string job, string a, string b, string c)
        {
            switch (job)
            {
                case "list":
                    // Changing directory first makes ListDirectory list that folder instead of the
                    // starting one.
                    if (a != null)
                        client.SetCurrentDirectory(a);
                    // Subscribed before the listing starts, so each raw line prints as it arrives,
                    // followed by the item count.
                    client.ListItemReceived += (sender, e) => Console.WriteLine(e.RawLine);
                    Console.WriteLine("{0} items.", client.ListDirectory().Count);
                    break;
                case "exists":
                    Console.WriteLine("file: {0}, folder: {1}", client.FileExists(a), client.DirectoryExists(a));
                    break;
                case "length":
                    Console.WriteLine(client.GetFileLength(a));
                    break;
                case "time":
                    Console.WriteLine(client.GetLastWriteTime(a).ToString("u"));
                    break;
                case "upload":
                    Console.WriteLine("{0} bytes uploaded.", client.UploadFile(a, b));
                    break;
                case "download":
                    Console.WriteLine("{0} bytes downloaded.", client.DownloadFile(a, b));
                    break;
                case "delete":
                    client.DeleteFile(a);
                    break;
                case "rename":
                    client.Rename(a, b);
                    break;
                case "mkdir":
                    client.CreateDirectory(a);
                    break;
                case "rmdir":
                    client.DeleteDirectory(a);
                    break;
                case "upload-tree":
                    Report(client.Upload(a, b));
                    break;
                case "download-tree":
                    Report(client.Download(a, b));
                    break;
                case "resume-upload":
                    Console.WriteLine("{0} bytes uploaded.", client.ResumeUploadFile(a, b));
                    break;
                case "resume-download":
                    Console.WriteLine("{0} bytes downloaded.", client.ResumeDownloadFile(a, b));
                    break;
                case "checksum":
                    // The checksum type comes from b and the path from a; the name is parsed
                    // case-insensitively, so "sha256" works.
                    Console.WriteLine(client.GetFileChecksum((FileChecksumType)Enum.Parse(typeof(FileChecksumType), b, true), a));
                    break;
                case "multipart":
                    // The part count comes from c, and int.Parse accepts a leading sign, so "+4"
                    // asks for four parts with a connection each while "4" asks for four parts
                    // without one each.
                    MultiPartDownloadResult result = client.MultiPartDownload(a, b, 0, 0, -1, int.Parse(c), c != null && c.StartsWith("+"), true, null, null);
                    Console.WriteLine("{0} bytes downloaded in {1} parts{2}.", result.Length, int.Parse(c), result.Exceptions == null ? "" : ", with errors");
                    break;
                case "chmod-tree":
                    SftpFileAttributes attributes = new SftpFileAttributes();
                    // The mode is read as octal: "755" becomes 493 (0x1ED) before being cast to
                    // the permission flags.
                    attributes.Permissions = (SftpFilePermissions)Convert.ToInt32(b, 8);
                    Report(client.SetMultipleFilesAttributes(a, attributes, true, null));
                    break;
                case "symlink":
                    client.CreateSymlink(a, b);
                    // Printing the link beside what the server resolves it to confirms the link
                    // was made.
                    Console.WriteLine("{0} -> {1}", a, client.ResolveSymlink(a));
                    break;
                case "space":
                    SftpFileSystemInfo space = client.GetFileSystemInfo(a);
                    Console.WriteLine("total {0}, free {1}, block size {2}", space.TotalSpace, space.FreeSpace, space.BlockSize);
                    break;
                case "raw-list":
                    foreach (string line in client.ListRawName(a))
                        Console.WriteLine(line);
                    break;
                case "time-difference":
                    Console.WriteLine("server clock - ours: {0}", client.GetServerTimeDifference());
                    break;
                case "reuse-scp-upload":
                    using (Scp scp = new Scp())
                    {
                        // The Scp object runs over the SFTP client's already authenticated SSH
                        // connection instead of connecting again.
                        scp.ReuseConnection(client);
                        Console.WriteLine("{0} bytes uploaded over the same SSH connection.", scp.UploadFile(a, b));
                    }
                    break;
                case "read-stream":
                    // Reads the whole remote file as text; disposing the reader also closes the
                    // download stream.
                    using (StreamReader reader = new StreamReader(client.GetDownloadStream(a)))
                        Console.WriteLine(reader.ReadToEnd());
                    break;
                case "write-stream":
                    // Disposing the writer flushes the text and closes the upload stream.
                    using (StreamWriter writer = new StreamWriter(client.GetUploadStream(a)))
                        writer.Write(b);
                    break;
                case "async-download":
                    // Without c the delay is -1, which AsyncDownload treats as never cancelling.
                    AsyncDownload(client, a, b, c == null ? -1 : int.Parse(c));
                    break;
                default:
                    // Main catches this and prints the usage text with exit code 2.
                    throw new ArgumentException(Usage);
            }
        }

        /// <summary>The Scp jobs: one file or a folder tree each way, over "scp -t" and "scp -f".</summary>
        static void RunScp(Scp scp, string job, string a, string b)
        {
            // Any job name not listed here throws with the usage text, which Main turns into exit
            // code 2.
            switch (job)
            {
                case "scp-upload":
                    Console.WriteLine("{0} bytes uploaded.", scp.UploadFile(a, b));
                    break;
                case "scp-download":
                    Console.WriteLine("{0} bytes downloaded.", scp.DownloadFile(a, b));
                    break;
                case "scp-upload-tree":
                    Report(scp.Upload(a, b));
                    break;
                case "scp-mkdir":
                    scp.CreateDirectory(a);
                    break;
                case "scp-download-tree":
                    Report(scp.Download(a, b));
                    break;
                default:
                    throw new ArgumentException(Usage);
            }
        }

        static void Report(FileSystemTransferStatistics statistics)
        {
            // Reads the counts from the statistics a tree transfer returns.
            Console.WriteLine("{0} files, {1} bytes transferred.", statistics.FilesProcessed, statistics.TotalBytesTransferred);
        }

        /// <summary>Downloads through the Task-based method; with a delay given, cancels the download after it.</summary>
        static void AsyncDownload(Sftp client, string remote, string local, int cancelAfter)
        {
            // The download starts immediately and keeps running while this thread sleeps.
            System.Threading.Tasks.Task<long> task = client.DownloadFileAsync(remote, local);
            if (cancelAfter >= 0)
            {
                // A delay of 500, for example, waits half a second and then asks the client to
                // cancel the transfer.
                Thread.Sleep(cancelAfter);
                client.Cancel();
            }
            try
            {
                // Result blocks until the task ends; a failure or cancellation arrives wrapped in
                // AggregateException, and only the inner exception's type name is printed.
                Console.WriteLine("{0} bytes downloaded.", task.Result);
            }
            catch (AggregateException ex)
            {
                Console.WriteLine("Download ended: {0}", ex.InnerException.GetType().Name);
            }
        }
    }
}
