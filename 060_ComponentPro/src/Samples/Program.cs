/*
 * Lists one remote directory on an SFTP server from the console: Main reads a URL argument of the
 * form user:password@host:port/path plus optional flags, asks for any missing credentials, then
 * connects and authenticates. It changes to the requested path and prints each entry either after
 * the whole listing is returned or, with /i, as each entry arrives through the ListItemReceived
 * event. Both paths print entries through ShowItemInfo, which also adds to the shared static
 * _count, so the totals printed afterwards depend on it.
 */
using System;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;

namespace ComponentPro.Samples
{
    internal class Program
    {
        /// <summary>
        /// Counts printed entries other than "." and ".."; it is never reset, so each run lists
        /// only one directory.
        /// </summary>
        private static int _count = 0;

        [STAThread]
        private static void Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);

            bool showInfo = false;
            bool listAll = false;

            if (args.Length < 1)
            {
                showInfo = true;
            }
            else
            {
                // Starts at 1 because args[0] is always the URL; any unrecognised flag shows the
                // usage text instead of listing.
                for (int i = 1; i < args.Length; i++)
                {
                    string param = args[i];

                    switch (param)
                    {
                        case "/i":
                            listAll = true;
                            break;

                        case "/l":
                            //logs all SFTP communication
                            XTrace.Default.Listeners.Add(new UltimateTextWriterTraceListener(AppDomain.CurrentDomain.BaseDirectory + "SftpList.log"));
                            break;

                        default:
                            showInfo = true;
                            break;
                    }
                }
            }

            if (showInfo)
            {
                Console.WriteLine("Display a list of files and subdirectories on SFTP server\r\n");
                Console.WriteLine("SftpList [username:[password]@]hostname:port/ftppath [/i] [/l]");
                Console.WriteLine("   [username:[password]@]");
                Console.WriteLine("          Specifies username and password to authenticate to the SFTP server.");
                Console.WriteLine("   hostname");
                Console.WriteLine("          Specifies the SFTP server name or IP address.");
                Console.WriteLine("   port");
                Console.WriteLine("          Specifies the SFTP port. i.e 21");
                Console.WriteLine("   ftppath");
                Console.WriteLine("          Specifies the remote path on the server.");
                Console.WriteLine("   [/i]   Show SFTP items instantly - using the ListItemReceived event.");
                Console.WriteLine("   [/l]   Create a communication log file.");
                Console.WriteLine(" ");
                Console.WriteLine("   i.e: SftpList test:test@sftp.example/pub/");
                return;
            }

            // connect to the remote server
            Uri uri = new Uri("sftp://" + args[0]);
            string user;
            string password = null;
            // With no explicit port in the URL, Uri.Port is -1 for this scheme, so the standard
            // SFTP port 22 is used; "host:2222/pub" gives 2222.
            int port = uri.Port == -1 ? 22:uri.Port;

            if (uri.UserInfo.Length == 0)
            {
                // if the user is not included in URL then the program will ask the  user to provide the username.
                Console.Write("Username: ");
                user = Console.ReadLine();
            }
            else
            {
                // Only the parts before and after the first colon are used, so "test:test@host"
                // gives user "test" and password "test".
                string[] opt = uri.UserInfo.Split(':');
                user = opt[0];
                if (opt.Length > 1)
                {
                    // password is also provided in the URL.
                    password = opt[1];
                }
            }

            if (password == null)
            {
                // if the password is not provided in the URL, ask the user to provide it.
                Console.Write("Password: ");
                password = Console.ReadLine();
                // An empty answer becomes null, so Authenticate is called with no password rather
                // than an empty one.
                if (password.Length == 0)
                {
                    password = null;
                }
            }

            Sftp ftp = new Sftp();

            try
            {
                ftp.Connect(uri.Host, port);
                ftp.Authenticate(user, password);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to connect to {0}:{1}. Error: {2}", uri.Host, port, ex.Message);
                // Disconnect is called even after a failed Connect, and the program then stops.
                ftp.Disconnect();
                return;
            }

            // now list the content of the remote path
            try
            {
                // AbsolutePath keeps percent escapes such as %20, so it is unescaped before being
                // sent to the server.
                ftp.SetCurrentDirectory(Uri.UnescapeDataString(uri.AbsolutePath));
                Console.WriteLine(" SFTP server: {0}:{1}\r\n", uri.Host, port);
                Console.WriteLine(" Directory of {0}\r\n", uri.AbsolutePath);

                if (!listAll)
                {
                    ListDirectory(ftp);
                }
                else
                {
                    // The handler must be attached before ListDirectory is called, or entries
                    // would arrive with nobody to print them.
                    ftp.ListItemReceived += new EventHandler<SftpListItemReceivedEventArgs>(ftp_ListItemReceived);
                    ListDirectoryWithEvent(ftp);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to list contents of {0}. Check if the path is correct. Error: {1}", uri.AbsolutePath, ex.Message);
            }

            ftp.Disconnect();
        }

        private static void ListDirectory(Sftp ftp)
        {
            // request a directory listing from the remote directory
            SftpFileInfoCollection items = (SftpFileInfoCollection)ftp.ListDirectory();

            // display the items received
            foreach (SftpFileInfo item in items)
            {
                ShowItemInfo(item);
            }

            Console.WriteLine("{0} items found.", _count);
        }

        private static void ShowItemInfo(SftpFileInfo item)
        {
            // Writes the permission bits as hexadecimal, left-padded with zeros to at least three
            // digits.
            Console.Write(Convert.ToString((int)item.Permissions, 16).PadLeft(3, '0') + " ");
            // The "u" format is "yyyy-MM-dd HH:mm:ssZ"; keeping 16 characters drops the seconds
            // and the Z.
            Console.Write(item.LastWriteTime.ToString("u").Substring(0, 16));
            Console.Write(FormatSize(item.Length).PadLeft(10, ' '));
            Console.Write(" {0}", item.Name);
            Console.WriteLine();
            if ((item.Name != ".") && (item.Name != ".."))
            {
                _count += 1;
            }
        }

        private static void ftp_ListItemReceived(object sender, SftpListItemReceivedEventArgs e)
        {
            // display the items instantly
            ShowItemInfo(e.File);
        }

        private static void ListDirectoryWithEvent(Sftp ftp)
        {
            // The returned collection is ignored here because each entry has already been printed
            // by ftp_ListItemReceived while the listing was received.
            ftp.ListDirectory();
            Console.WriteLine("{0} items found.", _count);
        }

        /// <summary>
        /// formats the size.
        /// </summary>
        /// <param name="size">The size.</param>
        public static string FormatSize(long size)
        {
            // Values under 1024, including negative ones, are shown as whole bytes, for example
            // "512 B".
            if (size < 1024)
            {
                return size + " B"; 
            }
            if (size < 1048576)
                return string.Format("{0:#.#} KB", size / 1024.0f);
            // Sizes of 1073741824 bytes or more are shown in GB, and those between 1048576 and
            // that limit in MB, so 1572864 gives "1.5 MB".
            if (size >= 1073741824)
                return string.Format("{0:#.#} GB", size / 1024.0f / 1024.0f / 1024.0f);
            else
                return string.Format("{0:#.#} MB", size / 1024.0f / 1024.0f);
        }
    }
}
