/*
 * Runs an interactive console FTP client. Main builds one FtpConsoleClient, optionally connects
 * and logs in from the command-line arguments, then hands control to MainLoop, which reads each
 * line, splits it into a command word, parsed arguments and a raw argument string, and dispatches
 * to one handler per command. Every handler works through the single Ftp instance in _client, and
 * most first check that its State is not Closed. Library events feed back into the class: server
 * traffic is echoed, upload and download progress is printed at most about once a second using the
 * shared _operationTime stamp, and TLS certificate events prompt the user. Exceptions from a
 * handler are caught in MainLoop, which drops the connection for some FTP failures and otherwise
 * keeps the session going.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;

namespace FtpSamples
{
    /// <summary>
    /// Holds one Ftp client for the whole run; all commands reuse it, so connection state, remote
    /// current directory, transfer type and the passive flag carry over from one command to the
    /// next.
    /// </summary>
    class FtpConsoleClient
    {
        /// <summary>
        /// Created once in the constructor and never replaced, since it is readonly; after a
        /// disconnect, a later open reuses this same instance, which OpenConnection permits only
        /// when State is Closed.
        /// </summary>
        readonly Ftp _client;

        // to avoid too many frequently called progress events
        DateTime _operationTime = DateTime.MinValue;


        /// <summary>
        /// Sets the library license key, then creates the client and wires all four event handlers
        /// before any connection can be opened, so server echo, progress and certificate prompts
        /// are active from the first Connect call.
        /// </summary>
        public FtpConsoleClient()
        {
            // Set license key for all ComponentPro .NET components.
            ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey("{TrialLicenseKey}");

            _client = new Ftp();
            // The timeout is set once here and is not changed by any command.
            _client.Timeout = 25000;
            // CommandResponse echoes each command sent and each reply received; Progress prints
            // transfer percentages.
            _client.CommandResponse += CommandResponse;
            _client.Progress += Progress;

            // Both certificate handlers are static because they use only the event arguments and
            // the console, not instance state.
            _client.CertificateReceived += _client_CertificateReceived;
            _client.CertificateRequired += _client_CertificateRequired;
        }

        /// <summary>
        /// Application entry point.
        /// </summary>
        /// <param name="args">Optional. It is the FTP server hostname.</param>
        [STAThread]
        static void Main(string[] args)
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("UltimateFtp Console Client Demo");
            Console.WriteLine("UltimateFtp is available at http://www.componentpro.com");
            Console.WriteLine();
            Console.ResetColor();

            // Initializes FtpConsoleClient class instance.
            FtpConsoleClient consoleProgram = new FtpConsoleClient();

            // Opens FTP connection if the host name is specified in
            // command-line parameters.
            if (args.Length > 0)
            {
                // Connection or login failures from the arguments are only printed; the program
                // still enters MainLoop so the user can retry with open.
                try
                {
                    // AuthenticateUser runs only after a successful connect; passing null makes it
                    // prompt for the user name as well as the password.
                    if (consoleProgram.OpenConnection(args))
                    {
                        //Authentificate user
                        consoleProgram.AuthenticateUser(null);
                    }
                }
                catch (Exception ex)
                {
                    ConsoleUtil.WriteError(ex.Message);
                }
            }

            // Goes into the commands input loop
            consoleProgram.MainLoop();
        }

        /// <summary>
        /// Retrieves command line parameters. The number of command line parameter
        /// should not be less than min, and not greater than max. Among them the
        /// number of parameters with option should not be less than minopts,
        /// and not greater than maxopts. The number of other parameters
        /// should not be less than minparams, and not greater than maxparams.
        /// Options should begin with "-". Parameters should not begin with "-".
        /// </summary>
        /// <param name="parameters">Original parameters</param>
        /// <param name="min">Minimum number of command line parameters</param>
        /// <param name="max">Maximum number of command line parameters</param>
        /// <param name="minopts">Minimum number of options</param>
        /// <param name="maxopts">Maximum number of options</param>
        /// <param name="outOptions">Output parameters as options</param>
        /// <param name="minparams">Minimum number of parameters</param>
        /// <param name="maxparams">Maximum number of parameters</param>
        /// <param name="outParams">Output parameters</param>
        /// <returns>Whether valid or not</returns>
        private static bool GetOptionsAndParams(string[] parameters,
                                                int min, int max,
                                                int minopts, int maxopts,
                                                out string[] outOptions,
                                                int minparams, int maxparams,
                                                out string[] outParams)
        {
            // Splits arguments by a leading '-' into options and plain parameters, keeping input
            // order, and checks the total and each group's count against the given ranges. A null
            // input is valid only when min is 0, and then both outputs are null.
            if (parameters == null)
            {
                outOptions = null;
                outParams = null;

                return (min == 0);
            }

            // The total is checked first; chmod passes min 2 and max 3, so four arguments fail
            // here before any splitting.
            if ((parameters.Length < min) || (parameters.Length > max))
            {
                outOptions = null;
                outParams = null;

                return false;
            }

            // list0 collects options and list1 plain parameters; both are sized to the total so
            // neither list has to grow.
            List<string> list0 = new List<string>(parameters.Length);
            List<string> list1 = new List<string>(parameters.Length);

            foreach (string parameter in parameters)
            {
                // Only the first character decides: '-r' is an option, 'a-b' a parameter. Example:
                // '-r 644 /pub' gives options ['-r'] and parameters ['644', '/pub'].
                if (parameter[0] == '-')
                {
                    list0.Add(parameter);
                }
                else
                {
                    list1.Add(parameter);
                }
            }

            // Both groups must fit their ranges; with del's limits (0 to 1 options, exactly 1
            // parameter) 'del -r a b' fails because it has two parameters.
            if ((list0.Count >= minopts) && (list0.Count <= maxopts) &&
                (list1.Count >= minparams) && (list1.Count <= maxparams))
            {
                // An empty group comes back as null rather than an empty array, which is why
                // callers test whats != null before reading whats[0].
                outOptions =
                    (list0.Count == 0 ? null : list0.ToArray());
                outParams =
                    (list1.Count == 0 ? null : list1.ToArray());

                return true;
            }
            else
            {
                outOptions = null;
                outParams = null;

                return false;
            }
        }

        /// <summary>
        /// It read from terminal and hide the input.
        /// </summary>
        /// <returns>String as insecure string</returns>
        public static String ReadLine()
        {
            // Reads a password key by key without echo, printing '*' for each kept character, and
            // returns the text once Enter is pressed; the result is an ordinary string.
            StringBuilder lString = new StringBuilder();
            bool lEnter = false;
            while (!lEnter)
            {
                // ReadKey(true) suppresses the console echo, so the typed characters never appear
                // on screen.
                ConsoleKeyInfo lKeyInfo = Console.ReadKey(true);
                switch (lKeyInfo.Key)
                {
                    case ConsoleKey.Backspace:
                        {
                            // Backspace on an empty buffer does nothing, so the cursor cannot move
                            // back over the prompt.
                            if (lString.Length > 0)
                            {
                                // Drops the last character, then writes backspace, space,
                                // backspace to overwrite the '*' on screen and leave the cursor in
                                // place.
                                lString = lString.Remove(lString.Length - 1, 1);
                                // Write back space
                                Console.Write(lKeyInfo.KeyChar);
                                Console.Write(" ");
                                Console.Write(lKeyInfo.KeyChar);
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }

                    case ConsoleKey.Enter:
                        {
                            lEnter = true;
                            break;
                        }

                    default:
                        {
                            // Keeps printable characters and Tab; other keys whose KeyChar is
                            // below space, such as arrows, are ignored.
                            if (lKeyInfo.KeyChar >= ' ' ||
                               lKeyInfo.Key == ConsoleKey.Tab)
                            {
                                lString = lString.Append(lKeyInfo.KeyChar);
                                Console.Write("*");
                            }

                            break;
                        }
                }
            }
            // Ends the line, since Enter itself was not echoed.
            Console.WriteLine();
            return lString.ToString();
        }

        /// <summary>
        /// Handler for the client's CommandResponse event: an event carrying a command prints that
        /// command, otherwise the server's response is printed, both in dark gray to set them apart
        /// from the program's own messages.
        /// </summary>
        public void CommandResponse(object sender, CommandResponseEventArgs e)
        {
            // Displays command and it's response
            if (e.Command != null)
            {
                ConsoleUtil.WriteLine(ConsoleColor.DarkGray, e.Command);
            }
            else
            {
                ConsoleUtil.WriteLine(ConsoleColor.DarkGray, e.Response);
            }
        }

        /// <summary>
        /// Reports transfer progress. During FileUpload and FileDownload it prints only when more
        /// than one second has passed since _operationTime, then resets the stamp; transfer
        /// commands set the stamp to their start time, so the first report comes about a second in.
        /// Other states print nothing.
        /// </summary>
        public void Progress(object sender, FileSystemProgressEventArgs e)
        {
            // show progress every second
            switch (e.State)
            {
                case TransferState.FileUpload:
                case TransferState.FileDownload:
                    // Example: events 0.4 s and 0.9 s after the stamp are skipped; one at 1.2 s
                    // prints and becomes the new stamp, so the next print needs another full
                    // second.
                    if ((DateTime.Now - _operationTime).TotalSeconds <= 1.0)
                    {
                        break;
                    }

                    ConsoleUtil.WriteInfo("{0:00.0}% completed.", e.Percentage);
                    _operationTime = DateTime.Now;
                    break;

                // Completion states print 100% at once, without throttling, so the last value
                // shown is 100 even when intermediate reports were skipped.
                case TransferState.FileUploadComplete:
                case TransferState.FileDownloadComplete:
                    //All is finished. Show the complete state.
                    ConsoleUtil.WriteInfo("{0:00.0}% completed.", 100.0f);
                    break;
            }
        }

        /// <summary>
        /// Prints most of the command words MainLoop accepts as a fixed table; the cd.., cd\ and
        /// cd/ shortcuts are not listed.
        /// </summary>
        static void ShowHelp()
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("!         disconnect   rmdir       timedif");
            Console.WriteLine("?         exit         user        ccc");
            Console.WriteLine("ascii     help         chmod       connect");
            Console.WriteLine("active    ls           get         del");
            Console.WriteLine("binary    mkdir        put         cls");
            Console.WriteLine("bye       open         rget        ren");
            Console.WriteLine("cd        passive      rput        calc");
            Console.WriteLine("close     pwd          putdir      ");
            Console.WriteLine("dir       quit         getdir");
            Console.ResetColor();
        }

        /// <summary>
        /// Used by the close and disconnect commands and by Quit; prints an error instead of
        /// calling Disconnect when no connection exists.
        /// </summary>
        private void CloseConnection()
        {
            // Disconnect from the FTP and discard the data connection. 
            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            ConsoleUtil.WriteInfo("Disconnecting...");
            _client.Disconnect();
        }

        /// <summary>
        /// Connects using up to three arguments: host, optional port and optional security mode.
        /// With no arguments it prompts and splits the typed line the same way. Returns true only
        /// when Connect returns without throwing; every failure prints a message and returns false,
        /// so callers skip authentication.
        /// </summary>
        private bool OpenConnection(string[] parameters)
        {
            // Open the connection to FTP server.

            try
            {
                // Check whether the client is connected or not.
                if (_client.State != RemoteFileSystemState.Closed)
                {
                    ConsoleUtil.WriteError("Already connected. Disconnect first.");
                    return false;
                }

                string hostname;

                // Prompt user for input if input is invalid.
                if (parameters == null || parameters.Length == 0)
                {
                    ConsoleUtil.WriteInfo(
                        "Usage: hostname [port] [security]\r\n" +
                        "   port       The server port (eg. 21)\r\n" +
                        "   security   This can be explicit(ex) or implicit(im).");

                    // Repeats until a non-blank line is entered; whitespace-only input counts as
                    // empty.
                    do
                    {
                        Console.Write("Connect to: ");

                        hostname = Console.ReadLine();
                        if (hostname.Trim().Length == 0)
                        {
                            ConsoleUtil.WriteError("Host name cannot be empty");
                        }

                    } while (hostname.Trim().Length == 0);

                    // Parses the input host.

                    parameters = ConsoleUtil.ParseParams(hostname);
                    // The typed line is split like a command line, so 'host 990 im' yields three
                    // arguments, just as the command-line form does.
                    if (parameters.Length == 0)
                    {
                        ConsoleUtil.WriteError("Host cannot be empty");
                        return false;
                    }
                }

                // Check whether the input parameters is valid.

                if (parameters.Length > 3)
                {
                    // More than three arguments are rejected before anything is parsed.
                    ConsoleUtil.WriteInfo(
                        "Usage: hostname [port] [security]\r\n" +
                        "   port    The server port (eg. 21)\r\n" +
                        "   security   This can be explicit(ex) or implicit(im).");
                    return false;
                }

                hostname = parameters[0];

                // Security defaults to None; port is always set by one of the cases below, since
                // only one to three arguments reach this point.
                int port = 0;
                SslSecurityMode security = SslSecurityMode.None;

                // Retrieve port from input.

                switch (parameters.Length)
                {
                    case 1:
                        // Only the host given: the standard FTP port 21 is used with no security.
                        port = 21;
                        break;

                    case 2:

                        try
                        {
                            // Non-numeric input throws and is mapped to -1, so the range check
                            // below rejects it along with 0 and values above 65535.
                            port = int.Parse(parameters[1]);
                        }
                        catch
                        {
                            port = -1;
                        }

                        if (port <= 0 || port > 65535)
                        {
                            ConsoleUtil.WriteError("Invalid port number.");
                            return false;
                        }

                        break;

                    case 3:

                        try
                        {
                            port = int.Parse(parameters[1]);
                        }
                        catch
                        {
                            port = -1;
                        }

                        if (port <= 0 || port > 65535)
                        {
                            ConsoleUtil.WriteError("Invalid port number.");
                            return false;
                        }

                        // Retrieve security type.
                        if ((String.Compare(parameters[2],
                            "implicit", true) == 0)
                            || (String.Compare(parameters[2],
                            "im") == 0))
                        {
                            // 'implicit' and 'explicit' match ignoring case, while 'im' and 'ex'
                            // use the case-sensitive overload, so 'IM' matches neither. Any other
                            // third argument leaves SslSecurityMode.None, e.g. 'host 21 tls'
                            // connects with None.
                            security = SslSecurityMode.Implicit;
                        }
                        else if ((String.Compare(parameters[2],
                            "explicit", true) == 0)
                           || (String.Compare(parameters[2],
                            "ex") == 0))
                        {
                            security = SslSecurityMode.Explicit;
                        }

                        break;
                }

                //Connect to ftp server.
                _client.Connect(hostname, port, security);

                // Reached only after Connect returned without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // Connection errors are reported here rather than thrown, so Main and MainLoop see
                // just false.
                ConsoleUtil.WriteError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps one verification status value to a message line; CertificateReceived calls it once
        /// for each flag found in the combined status. Values not listed fall back to the enum
        /// name.
        /// </summary>
        private static string GetCertProblem(
            CertificateVerificationStatus status,
            int code)
        {
            // See the API Reference for details.
            switch (status)
            {
                case CertificateVerificationStatus.Expired:
                    return "Server's certificate has expired or is not valid yet.";

                case CertificateVerificationStatus.Revoked:
                    return "Server's certificate has been revoked.";

                case CertificateVerificationStatus.UnknownCertificationAuthority:
                    return "Server's certificate was issued by an unknown authority.";

                case CertificateVerificationStatus.UntrustedAuthority:
                    return "Server's certificate was issued by an untrusted authority.";

                case CertificateVerificationStatus.NotVerified:
                    return "Server's certificate does not chain up to a trusted root authority.";

                case CertificateVerificationStatus.Malformed:
                    return "Server's certificate is malformed.";

                case CertificateVerificationStatus.HostNameMismatch:
                    return "Server hostname does not match the certificate.";

                case CertificateVerificationStatus.VerificationFailure:
                    // Only this case uses the error code, printed in hexadecimal: a code of 255
                    // appears as 'ff'.
                    return string.Format(
                        "Error {0:x} encountered while validating server's certificate.",
                        code);

                default:
                    return status.ToString();
            }
        }

        /// <summary>
        /// Offers the current user's personal certificates for client authentication. An empty
        /// store sets Certificates to null; otherwise the user picks one by number, with 0 meaning
        /// none.
        /// </summary>
        static void _client_CertificateRequired(object sender, CertificateRequiredEventArgs e)
        {
            // Show available client certificates

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // Read-only access is enough because the certificates are only listed and passed on.
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Collection certs = store.Certificates;

            if (certs.Count == 0)
            {
                // Client certificate is not required
                e.Certificates = null;
                return;
            }

            Console.WriteLine("Select certificate:");

            // The loop runs Count + 1 times: entry 0 is the skip choice and entries 1 to Count map
            // to certs[i - 1]; with two certificates the menu shows 0, 1 and 2.
            for (int i = 0; i <= certs.Count; i++)
            {
                if (i == 0)
                {
                    Console.WriteLine(string.Format("{0}. [Nothing, skip this step]", i));
                }
                else
                {
                    Console.WriteLine(string.Format("{0}. {1}", i, certs[i - 1].SubjectName.Name));
                }
            }

            while (true)
            {
                Console.Write(string.Format("Select certificate [0 - {0}]: ", certs.Count));

                int certInd;
                try
                {
                    // Non-numeric or empty input throws; the error is shown and the prompt
                    // repeats.
                    certInd = int.Parse(Console.ReadLine());
                }
                catch
                {
                    Console.WriteLine("ERROR: Wrong certificate index input!");
                    continue;
                }

                // Example with three certificates: input 2 selects certs[1], 0 leaves Certificates
                // unchanged, and 5 or -1 print the range error and ask again.
                if (certInd > 0 && certInd <= certs.Count)
                {
                    // Wraps just the chosen certificate in a new collection for the library to
                    // present.
                    e.Certificates = new X509Certificate2Collection(certs[certInd - 1]);
                    break;
                }
                else if (certInd == 0)
                {
                    // Client certificate is not required
                    break;
                }
                else
                {
                    Console.WriteLine(string.Format("ERROR: You must enter number between 0 and {0}.", certs.Count));
                }
            }
        }

        /// <summary>
        /// Lists every verification problem found in the server certificate, shows its subject,
        /// issuer and validity period, and lets the user trust it permanently, accept it for this
        /// connection, or refuse.
        /// </summary>
        static void _client_CertificateReceived(object sender, CertificateReceivedEventArgs e)
        {
            // Only the first certificate of ServerCertificates is shown.
            X509Certificate2 cert = e.ServerCertificates[0];
            var status = e.Status;

            // Get all verification failures
            var all = (CertificateVerificationStatus[])Enum.GetValues(
                typeof(CertificateVerificationStatus));

            // Status is a combination of flags; each enum value present in it contributes one line
            // from GetCertProblem.
            StringBuilder verificationProblems = new StringBuilder();

            for (int i = 0; i < all.Length; i++)
            {
                // A value is reported when it shares any bit with the remaining status, so Expired
                // combined with Revoked yields two lines.
                if ((status & all[i]) != 0)
                {
                    // Clearing the reported bits means a later enum value whose bits were already
                    // reported is not reported a second time.
                    status ^= all[i];
                    verificationProblems.AppendFormat(
                        "{0}\r\n",
                        GetCertProblem(all[i], e.ErrorCode));
                }
            }

            Console.WriteLine("Issue: " + verificationProblems.ToString());

            // Show other certificate's info
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Subject: " + cert.SubjectName.Name);
            Console.WriteLine("Issuer: " + cert.IssuerName.Name);
            Console.WriteLine("Effective Date: " + cert.NotBefore);
            Console.WriteLine("Expiry Date: " + cert.NotAfter);
            Console.ResetColor();

            Console.Write("Do you want to accept this certificate (Add to trusted list, Yes, No) [a,y,n]?");

            // The answer is trimmed and lower-cased, so ' Y ' counts as y; anything other than a
            // or y sets neither flag.
            string answer = Console.ReadLine().Trim().ToLower();
            if (answer == "a")
            {
                // 'a' sets only AddToTrustedRoot, not Accept.
                e.AddToTrustedRoot = true;
            }
            else if (answer == "y")
            {
                e.Accept = true;
            }
        }

        /// <summary>
        /// Handles ccc: requires an open connection whose control channel is secured, then calls
        /// ClearCommandChannel; the closed check runs first, so 'Not connected.' takes priority.
        /// </summary>
        private void Ccc()
        {
            // Clear FTP command channel for FTP session

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (!_client.IsConnectionSecured)
            {
                ConsoleUtil.WriteError("The control connection is not secured.");
                return;
            }

            _client.ClearCommandChannel();
        }

        /// <summary>
        /// Logs in on the open connection. With no arguments, or null as after open, it asks for
        /// the user name; with exactly one it uses that; more than one prints usage. The password
        /// is always read masked.
        /// </summary>
        private void AuthenticateUser(string[] parameters)
        {
            // Change current user for the FTP session
            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            String userName = null;
            if (parameters == null || parameters.Length == 0)
            {
                // Retrieves user name from input
                Console.Write("User: ");
                // The name is read with echo and is not trimmed.
                userName = Console.ReadLine();
            }
            else
            {
                // Prompt the user with invalid input
                if (parameters.Length != 1)
                {
                    ConsoleUtil.WriteInfo(
                        "Usage: auth [username]");

                    return;
                }

                userName = parameters[0];
            }

            //Retrieve password from input
            Console.Write("Password: ");
            // Uses this class's masked ReadLine, not Console.ReadLine, so the password is not
            // shown.
            string password = ReadLine();

            // Failures from Authenticate are not caught here; from MainLoop they reach its catch
            // block, and from Main they are printed by Main's catch.
            _client.Authenticate(userName, password);
        }

        /// <summary>
        /// Used by pwd and after each cd.
        /// </summary>
        private void ShowCurrentDirectory()
        {
            // Show current directory on the remote server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            // The returned path is not printed here; what the user sees is what the
            // CommandResponse handler echoes.
            _client.GetCurrentDirectory();
        }

        /// <summary>
        /// Implements chmod [-r] mode name. A name with * or ? applies the mode to matching entries
        /// of its directory, recursively with -r; with -r and no wildcard the name is treated as a
        /// directory and every entry under it is matched; otherwise one path's mode is set.
        /// </summary>
        private void SetFilePermissions(string[] parameters)
        {
            // Set file permissions about server or directory.
            // Modify user, group, other restrictions on the file.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            String[] reparams;
            String[] whats;

            // Accepts two or three arguments: at most one option and exactly two plain parameters,
            // mode first, then the path.
            if (!GetOptionsAndParams(parameters, 2, 3, 0, 1, out whats, 2, 2, out reparams))
            {
                ConsoleUtil.WriteInfo(
                    "Usage: chmod [-r] mode names\r\n" +
                    "   -r           Set permissions of specified files from all subdirectories.\r\n" +
                    "   mode         The desired numeric permissions (e.g 644 - This gives the file\r\n" +
                    "                read/write by the owner and only read by everyone else\r\n" +
                    "                (-rw-r--r--)).\r\n" +
                    "   names        Specifies a list of one or more files or directories.\r\n" +
                    "                Wildcards may be used to set multiple files. If a directory\r\n" +
                    "                is specified, all files within the directory will be set.");
                return;
            }

            // Any other option passes validation but leaves recursion off.
            bool flagRecursion = whats != null && whats[0] == "-r";

            // Destination permission value
            string permissionValue = reparams[0];

            // Destination directory
            string dest = reparams[1];

            string destDir = FileSystemPath.GetRemoteDirectoryName(dest);
            string filePattern = FileSystemPath.GetRemoteFileName(dest);

            if (flagRecursion)
            {
                // Example: 'chmod -r 644 /pub' has no wildcard, so all of '/pub' becomes the
                // directory and '*.*' the pattern, reaching the multi-file branch below.
                if (filePattern.IndexOfAny(new char[] { '*', '?' }) == -1)
                {
                    destDir = dest;
                    filePattern = "*.*";
                }
            }

            // The wildcard test is repeated after the -r rewrite, so a recursive request always
            // takes this branch.
            if (filePattern.IndexOfAny(new char[] { '*', '?' }) != -1)
            {
                // Set the permissions value of the destination directory
                // and specified files and directories with wildcards in
                // file name
                _client.SetMultipleFilesPermissions(
                    destDir,
                    permissionValue,
                    flagRecursion,
                    new NameSearchCondition(filePattern));
            }
            else
            {
                // No wildcard and no -r: the mode string is passed unchanged for the single path.
                _client.SetFilePermissions(dest, permissionValue);
            }
        }

        /// <summary>
        /// Used for cd and the root shortcuts. rawParams, not the split arguments, supplies the
        /// path, so names with spaces survive. A null parameters array, as passed for cd/ and cd\,
        /// forces the change; an empty one (plain cd) skips it and only shows the directory.
        /// </summary>
        private void ChangeDirectory(string[] parameters, string rawParams)
        {
            // Change directories on the remote server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters == null || parameters.Length >= 1)
            {
                _client.SetCurrentDirectory(rawParams);
            }

            // Shown after every attempt that did not throw, including the plain cd case.
            ShowCurrentDirectory();
        }

        /// <summary>
        /// Handles cd.. by moving to the parent with '..' and then showing the result.
        /// </summary>
        private void ChangeDirectoryUp()
        {
            // Change to up directory

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            _client.SetCurrentDirectory("..");
            ShowCurrentDirectory();
        }

        /// <summary>
        /// Implements del [-r] name with the same path handling as chmod: a wildcard name deletes
        /// matching entries in its directory, -r without a wildcard deletes everything under the
        /// named directory, and a plain name deletes one file.
        /// </summary>
        private void DeleteFiles(string[] parameters)
        {
            // Deletes one or multiple files from the remote server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            String[] reparams; //deletes parameters
            String[] whats; //redirs

            // Only one remote destination is allowed
            if (!GetOptionsAndParams(parameters, 1, 2, 0, 1, out whats, 1, 1, out reparams))
            {
                ConsoleUtil.WriteInfo(
                    "Usage: del [-r] names\r\n" +
                    "   -r           Delete specified files from all subdirectories.\r\n" +
                    "   names        Specifies a list of one or more files or directories.\r\n" +
                    "                Wildcards may be used to delete multiple files. If a directory\r\n" +
                    "                is specified, all files within the directory will be deleted.");
                return;
            }

            // As in chmod, only the literal option -r turns on recursion.
            bool flagRecursion = whats != null && whats[0] == "-r";

            // Destination to be deleted
            string dest = reparams[0];

            // Separate out the directory part and the name part in the dest.
            string destDir = FileSystemPath.GetRemoteDirectoryName(dest);
            string filePattern = FileSystemPath.GetRemoteFileName(dest);

            if (flagRecursion)
            {
                if (filePattern.IndexOfAny(new char[] { '*', '?' }) == -1)
                {
                    // Example: 'del -r /old' becomes directory '/old' with pattern '*.*', which
                    // triggers the confirmation below.
                    destDir = dest;
                    filePattern = "*.*";
                }
            }

            // Check whether includes wildcard
            if (filePattern.IndexOfAny(new char[] { '*', '?' }) != -1)
            {
                // Prompt the user whether deletes all files and directories.
                if (filePattern == "*.*")
                {
                    // Confirmation is asked only for the exact pattern '*.*'; '*' or '*.txt'
                    // delete without asking.
                    string bIsY;

                    do
                    {
                        Console.Write("Are you sure you want to delete all files [y/n]?");

                        // Only the exact lowercase answers end the loop: 'n' cancels, 'y'
                        // proceeds, and anything else, including 'Y', asks again.
                        bIsY = Console.ReadLine();

                        if (bIsY == "n")
                        {
                            return;
                        }
                    } while (bIsY != "y");
                }

                // Delete multiple files from the destination directory
                // matching the specified file pattern.
                // If flagRecursion is true, it will recursively
                // deletes all sub directories.
                _client.Delete(
                    destDir,
                    true,
                    null,
                    false,
                    flagRecursion,
                    true,
                    filePattern);
            }
            else
            {
                // Deletes a specified single file.
                _client.DeleteFile(dest);
            }
        }

        /// <summary>
        /// Implements calc [-r] name and prints the total through FormatSize. A wildcard name sums
        /// matching entries of its directory; -r without a wildcard sums everything under the named
        /// directory; a plain name is treated as a directory, summed recursively only with -r.
        /// </summary>
        private void CalculateFiles(string[] parameters)
        {
            // Calcuate the total size of the files from the remote server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            String[] reparams;
            String[] whats;

            // Only allow one source file to calculate temporary.
            if (!GetOptionsAndParams(parameters, 1, 2, 0, 1, out whats, 1, 1, out reparams))
            {
                ConsoleUtil.WriteInfo(
                    "Usage: calc [-r] names\r\n" +
                    "   -r           Calculate total size of the specified files from all\r\n" +
                    "                subdirectories.\r\n" +
                    "   names        Specifies a list of one or more files or directories.\r\n" +
                    "                Wildcards may be used to delete multiple files. If a directory\r\n" +
                    "                is specified, all files within the directory will be calculates.");
                return;
            }

            bool flagRecursion = whats != null && whats[0] == "-r";

            // Destination to be calculates
            string dest = reparams[0];

            // Separate out the directory part and the name part in the dest.
            string destDir = FileSystemPath.GetRemoteDirectoryName(dest);
            string filePattern = FileSystemPath.GetRemoteFileName(dest);

            if (flagRecursion)
            {
                if (filePattern.IndexOfAny(new char[] { '*', '?' }) == -1)
                {
                    destDir = dest;
                    filePattern = "*.*";
                }
            }

            long nTotalFileSize;
            // After the -r rewrite, 'calc -r /pub' sums all of '/pub' and its subdirectories with
            // pattern '*.*'.
            if (filePattern.IndexOfAny(new char[] { '*', '?' }) != -1)
            {
                // Calculate total size of multiple files from the destination directory
                // matching the specified file pattern.
                // If flagRecursion is true, files in all sub directories
                // are included.
                nTotalFileSize = _client.GetDirectorySize(
                    destDir,
                    flagRecursion,
                    filePattern);
            }
            else
            {
                // Calculate total size of a directory.
                nTotalFileSize = _client.GetDirectorySize(dest, flagRecursion);
            }

            // A total of 1536 bytes prints as 'Total size: 1.5 KB'.
            ConsoleUtil.WriteInfo("Total size: " + FormatSize(nTotalFileSize));
        }

        /// <summary>
        /// Closes any open connection before the farewell; MainLoop returns right after, which ends
        /// the program.
        /// </summary>
        private void Quit()
        {
            // Quit the program.

            if (_client.State != RemoteFileSystemState.Closed)
            {
                CloseConnection();
            }

            ConsoleUtil.WriteInfo("Thanks for using UltimateFtp .NET");
        }

        /// <summary>
        /// Changing the transfer type needs an open connection here, unlike the passive and active
        /// switches.
        /// </summary>
        private void SwitchToAsciiTransMode()
        {
            // Switch to ASCII transform mode

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            ConsoleUtil.WriteInfo("Transfer type is switched to ASCII.");
            _client.TransferType = FileTransferType.Ascii;
        }

        private void SwitchToBinaryTransMode()
        {
            // Switch to Binary transform mode

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            ConsoleUtil.WriteInfo("Transfer type is switched to BINARY.");
            _client.TransferType = FileTransferType.Binary;
        }

        /// <summary>
        /// Active and passive mode only change a client setting, so unlike most commands they need
        /// no connection and can be set before open.
        /// </summary>
        private void SwitchToActiveMode()
        {
            // Switch to Active download and upload mode

            _client.Passive = false;
            ConsoleUtil.WriteInfo("Passive mode is off.");
        }

        private void SwitchToPassiveMode()
        {
            // Switch to Passive download and upload mode

            _client.Passive = true;
            ConsoleUtil.WriteInfo("Passive mode is on.");
        }

        /// <summary>
        /// Creates one remote directory named by the raw argument text, so 'mkdir new folder'
        /// creates a single directory named 'new folder'.
        /// </summary>
        private void MakeDirectory(string[] parameters, string rawParams)
        {
            // Create a new directory on the remote FTP server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            // The split arguments are used only to detect a missing name.
            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: mkdir dirname");
                return;
            }

            _client.CreateDirectory(rawParams);
        }

        /// <summary>
        /// Implements rmdir [-r] dirname. With any option the two-argument DeleteDirectory overload
        /// is used, passing true only for -r; with no option the one-argument overload is used.
        /// </summary>
        private void RemoveDirectory(string[] parameters)
        {
            // Remove a directory on the remote FTP server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            String[] reparams; // removing parameters
            String[] whats; // redirs

            if (!GetOptionsAndParams(parameters, 1, 2, 0, 1, out whats, 1, 1, out reparams))
            {
                ConsoleUtil.WriteInfo(
                    "Usage: rmdir [-r] dirname\r\n" +
                    "   -r      Removes all directories and files in the specified directory\r\n" +
                    "           in addition to the directory itself. Used to remove a directory tree.");

                return;
            }

            // An option such as '-x' passes validation, so the first branch below runs with
            // flagRecursion false.
            bool flagRecursion = whats != null && whats[0] == "-r";

            string dirname = reparams[0];

            // Removes an exist directory from the remote FTP server
            if (whats != null)
            {
                // Removes all directories and files in the specified directory
                // in addition to the directory itself. 
                _client.DeleteDirectory(dirname, flagRecursion);
            }
            else
            {
                _client.DeleteDirectory(dirname);
            }
        }

        /// <summary>
        /// Prints a long listing: permissions (symbolic and octal) or a type letter, time to the
        /// minute, size, name and symlink target, then a count and total. A non-empty path
        /// temporarily switches the server's current directory and switches back afterwards.
        /// </summary>
        private void ShowFiles(string[] parameters, string rawParams)
        {
            // Shows the files and subdirectories in a specified directory
            // on the remote FTP server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            // Holds the directory to restore; stays null when nothing needs restoring.
            string currentDirectory = null;
            // Resets the progress throttle stamp to now, as the transfer commands do.
            _operationTime = DateTime.Now;

            if (!string.IsNullOrEmpty(rawParams))
            {
                // set path and get file list
                currentDirectory = _client.GetCurrentDirectory();
                // The previous directory is captured first, so the finally block can return to it
                // even if the listing fails.
                _client.SetCurrentDirectory(rawParams);

                // If the target equals the directory already current, nothing needs restoring.
                // Only exact string equality counts, so '/pub' and '/pub/' differ.
                if (currentDirectory == rawParams)
                {
                    currentDirectory = null;
                }
            }

            try
            {
                // The result is cast to FtpFileInfoCollection to reach FTP-specific entry data
                // such as permissions and symlink targets.
                FtpFileInfoCollection ftpFileList = (FtpFileInfoCollection)_client.ListDirectory();

                long lTotalBytes = 0;
                int fileCount = 0;

                // show them
                for (int i = 0; i < ftpFileList.Count; i++)
                {
                    FtpFileInfo rfile = ftpFileList[i];

                    if (rfile.Permissions != FtpFilePermissions.None)
                    {
                        // The octal column comes from Convert.ToString with base 8, padded to
                        // three digits, so a permissions value of 420 prints as '644'.
                        Console.Write(rfile.PermissionsString + " " +
                           Convert.ToString((Int32)rfile.Permissions, 8).PadLeft(3, '0') + " ");
                    }
                    else
                    {
                        // Without permission data the first column falls back to s, d or - and the
                        // octal column to '???'.
                        if (rfile.IsSymlink)
                        {
                            Console.Write("s ");
                        }
                        else if (rfile.IsDirectory)
                        {
                            Console.Write("d ");
                        }
                        else
                        {
                            Console.Write("- ");
                        }

                        Console.Write("??? ");
                    }

                    // Format 'u' yields 'yyyy-MM-dd HH:mm:ssZ'; its first 16 characters keep
                    // 'yyyy-MM-dd HH:mm'.
                    DateTime writeTime = rfile.LastWriteTime;
                    //Added substring to trim seconds from the datetime string
                    Console.Write(writeTime.ToString("u").Substring(0, 16));
                    // Size is right-aligned in a ten-character field.
                    Console.Write(FormatSize(rfile.Length).PadLeft(10, ' '));
                    Console.Write(" {0}", rfile.Name);

                    if (rfile.IsSymlink)
                    {
                        Console.Write(" -> " + rfile.SymlinkPath);
                    }

                    Console.WriteLine();

                    // Every entry's length is added, including '.' and '..', while the count below
                    // skips those two names.
                    lTotalBytes += rfile.Length;

                    if (rfile.Name != "." && rfile.Name != "..")
                    {
                        fileCount++;
                    }
                }

                // show statistics
                ConsoleUtil.WriteInfo(
                    "{0} ftp file(s) found - {1}",
                    fileCount,
                    FormatSize(lTotalBytes));
            }
            finally
            {
                // Restores the earlier directory whether or not the listing threw.
                if (currentDirectory != null)
                {
                    _client.SetCurrentDirectory(currentDirectory);
                }
            }
        }

        /// <summary>
        /// Backs plain ls: prints one name per line for the current directory, with no sizes or
        /// totals. 'ls' with any arguments other than a lone '-l' also lands here and lists the
        /// current directory.
        /// </summary>
        private void ListNameOnly()
        {
            // Lists names of the files and directories
            
            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            _operationTime = DateTime.Now;

            FtpFileInfoCollection ftpFileList = (FtpFileInfoCollection)_client.ListDirectory();
            for (int i = 0; i < ftpFileList.Count; i++)
            {
                Console.WriteLine(ftpFileList[i].Name);
            }
        }

        /// <summary>
        /// Downloads the remote path given as raw text into the process's working directory under
        /// its last name component, so 'get /pub/a.txt' writes 'a.txt'.
        /// </summary>
        private void GetFile(string[] parameters, string rawParams)
        {
            // Downloads a file from remote FTP server to local PC.
            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: get remotePath");
                return;
            }

            try
            {
                _operationTime = DateTime.Now;
                string destPath = rawParams;
                _client.DownloadFile(destPath, Path.GetFileName(destPath));
            }
            catch (Exception ex)
            {
                // FTP errors are rethrown so MainLoop's catch can decide whether to drop the
                // connection; any other error is just printed.
                if (ex is FtpException)
                {
                    throw;
                }

                ConsoleUtil.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// Uses the same local naming as get; ResumeDownloadFile's return value, -1, 0 or a byte
        /// count, selects one of three messages.
        /// </summary>
        private void ResumeGetFile(string[] parameters, string rawParams)
        {
            // Downloads a file from remote location with resume.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: rget remotePath");
                return;
            }

            string remoteFile = rawParams;
            long bytesTransferred = _client.ResumeDownloadFile(
                remoteFile,
                Path.GetFileName(remoteFile));

            switch (bytesTransferred)
            {
                case -1: //invalid resuming position
                    ConsoleUtil.WriteInfo("Local file is larger than remote file");
                    break;
                case 0: //already downloaded.
                    ConsoleUtil.WriteInfo("File has been already downloaded - local file size is equal to remote file size");
                    break;
                default: //Success
                    ConsoleUtil.WriteInfo("{0} byte(s) downloaded", bytesTransferred);
                    break;
            }
        }

        /// <summary>
        /// Uploads a local directory under its last name component as a relative remote name, after
        /// checking that it exists locally, so 'putdir C:\data\logs' uploads as 'logs'.
        /// </summary>
        private void UploadDirectory(string[] parameters, string rawParams)
        {
            // Upload a directory to remote location.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: putdir localPath");
                return;
            }

            string sourceDirectory = rawParams;

            if (!Directory.Exists(sourceDirectory))
            {
                ConsoleUtil.WriteError("Path does not exist.");
                return;
            }

            _operationTime = DateTime.Now;
            string newName = Path.GetFileName(sourceDirectory);
            _client.Upload(sourceDirectory, newName);
        }

        /// <summary>
        /// Downloads a remote directory to a local directory named after its last path component,
        /// relative to the process's working directory; no remote existence check is made here.
        /// </summary>
        private void GetDirectory(string[] parameters, string rawParams)
        {
            // Download a directory form the remote location.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: getdir remotePath");
                return;
            }

            string destDirectory = rawParams;

            _operationTime = DateTime.Now;
            string newName = Path.GetFileName(destDirectory);
            _client.Download(destDirectory, newName);
        }

        /// <summary>
        /// Prints the TimeSpan the client reports between local and server clocks, formatted by
        /// TimeSpan.ToString, e.g. '00:02:30'.
        /// </summary>
        public void GetTimeDif()
        {
            // Get time difference between the local computer and server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            TimeSpan timeDif = _client.GetServerTimeDifference();
            ConsoleUtil.WriteInfo("Time difference between the client PC and the FTP server: " +
                         timeDif.ToString());
        }

        /// <summary>
        /// Uploads a local file under its own file name as a relative remote name; as with get, FTP
        /// errors are rethrown to MainLoop and others printed.
        /// </summary>
        private void UploadFile(string[] parameters, string rawParams)
        {
            // Upload a file to the remote location.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: put localPath");
                return;
            }

            string sourceFile = rawParams;

            try
            {
                _operationTime = DateTime.Now;
                _client.UploadFile(sourceFile, Path.GetFileName(sourceFile));
            }
            catch (Exception ex)
            {
                if (ex is FtpException)
                {
                    throw;
                }

                ConsoleUtil.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// Resumable counterpart of put; the returned count, -1, 0 or bytes sent, picks the
        /// message.
        /// </summary>
        private void ResumePutFile(string[] parameters, string rawParams)
        {
            // Upload a file to remote location with resume.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length == 0)
            {
                ConsoleUtil.WriteInfo(
                    "Usage: rput localPath");
                return;
            }

            _operationTime = DateTime.Now;

            string sourceFile = rawParams;

            long bytesTransferred = _client.ResumeUploadFile(
                sourceFile, Path.GetFileName(sourceFile));

            switch (bytesTransferred)
            {
                case -1: //invalid resuming position
                    ConsoleUtil.WriteInfo("Remote file is larger than local file");
                    break;
                case 0: //already uploaded
                    ConsoleUtil.WriteInfo("File has been already uploaded - remote file size is equal to local file size");
                    break;
                default: //Success
                    ConsoleUtil.WriteInfo("{0} byte(s) uploaded", bytesTransferred);
                    break;
            }
        }

        /// <summary>
        /// Takes exactly two split arguments, old path then new path; unlike get or mkdir it uses
        /// the parsed arguments, not the raw text.
        /// </summary>
        private void RenameFile(string[] parameters)
        {
            // Rename a file or directory on the remote server.

            if (_client.State == RemoteFileSystemState.Closed)
            {
                ConsoleUtil.WriteError("Not connected.");
                return;
            }

            if (parameters.Length != 2)
            {
                ConsoleUtil.WriteInfo(
                     "Usage: ren oldPath newPath");
                return;
            }

            _client.Rename(parameters[0], parameters[1]);
        }

        /// <summary>
        /// Reads and runs commands until a quit word. Each line yields the command word,
        /// otherparams (the remaining parsed arguments) and rawParams (the text after the first
        /// space or tab). Every handler runs inside one try, so a failing command prints its
        /// message and the loop continues.
        /// </summary>
        public void MainLoop()
        {
            //Ftp command loop for input commands.
            while (true)
            {
                //Promtp for command input
                Console.Write("Ftp> ");
                // Trimming first keeps leading blanks from being taken as the command separator
                // below.
                string strInput = Console.ReadLine().Trim();

                //Split command string into command and parameters
                string[] parameters = ConsoleUtil.ParseParams(strInput);

                //Command should not be null
                string command = parameters[0];
                // An empty command word is ignored and the prompt reappears.
                if (command.Length != 0)
                {
                    // Copies everything after the command word; for 'ren a b' otherparams is ['a',
                    // 'b'].
                    string[] otherparams = new string[parameters.Length - 1];
                    //put all but first into another string[] to get params
                    for (int i = 0; i < otherparams.Length; i++)
                    {
                        otherparams[i] = parameters[i + 1];
                    }

                    string strTmp = strInput;

                    // rawParams begins after the first space or tab of the trimmed line.
                    int nPos = strTmp.IndexOfAny(new char[] { '\t', ' ' });
                    string rawParams = string.Empty;

                    if (nPos != -1)
                    {
                        // Surrounding blanks and double quotes are stripped, so a quoted path
                        // keeps its inner spaces: 'get "my file.txt"' gives rawParams 'my
                        // file.txt'.
                        rawParams = strInput.Substring(nPos + 1).Trim(new char[] { '\t', ' ', '"' });
                    }

                    try
                    {
                        // Dispatch user's input to corresponding handlers
                        switch (command)
                        {
                            case "bye":
                            case "!":
                            case "exit":
                            case "quit":
                                // Quit closes any connection, and return ends MainLoop and with it
                                // the program.
                                Quit();
                                return;

                            case "disconnect":
                            case "close":
                                CloseConnection();
                                break;

                            case "connect":
                            case "open":
                                // Same sequence as at startup: authenticate only after a
                                // successful connect.
                                if (OpenConnection(otherparams))
                                {
                                    // Authentificate from input
                                    AuthenticateUser(null);
                                }
                                break;

                            case "user":
                                AuthenticateUser(otherparams);
                                break;

                            case "?":
                            case "help":
                                ShowHelp();
                                break;

                            case "del":
                                DeleteFiles(otherparams);
                                break;

                            case "ccc":
                                Ccc();
                                break;

                            case "ascii":
                                SwitchToAsciiTransMode();
                                break;

                            case "binary":
                                SwitchToBinaryTransMode();
                                break;

                            case "active":
                                SwitchToActiveMode();
                                break;

                            case "passive":
                                SwitchToPassiveMode();
                                break;

                            case "cd":
                                ChangeDirectory(otherparams, rawParams);
                                break;

                            case "cd..":
                                ChangeDirectoryUp();
                                break;

                            // Both root shortcuts pass null parameters, so ChangeDirectory always
                            // changes to '/'.
                            case "cd\\":
                                ChangeDirectory(null, "/");
                                break;

                            case "cd/":
                                ChangeDirectory(null, "/");
                                break;

                            case "pwd":
                                ShowCurrentDirectory();
                                break;

                            case "chmod":
                                SetFilePermissions(otherparams);
                                break;

                            case "mkdir":
                                MakeDirectory(otherparams, rawParams);
                                break;

                            case "rmdir":
                                RemoveDirectory(otherparams);
                                break;

                            case "get":
                                GetFile(otherparams, rawParams);
                                break;

                            case "put":
                                UploadFile(otherparams, rawParams);
                                break;

                            case "rget":
                                ResumeGetFile(otherparams, rawParams);
                                break;

                            case "rput":
                                ResumePutFile(otherparams, rawParams);
                                break;

                            case "putdir":
                                UploadDirectory(otherparams, rawParams);
                                break;

                            case "getdir":
                                GetDirectory(otherparams, rawParams);
                                break;

                            case "timedif":
                                GetTimeDif();
                                break;

                            case "dir":
                                ShowFiles(otherparams, rawParams);
                                break;

                            case "ls":
                                // Only a single '-l' gives the long listing, with a null path so
                                // the current directory is listed without switching.
                                if (otherparams.Length == 1 && otherparams[0] == "-l")
                                {
                                    ShowFiles(null, null);
                                }
                                else
                                {
                                    ListNameOnly();
                                }
                                break;

                            case "cls":
                                Console.Clear();
                                break;

                            case "ren":
                                RenameFile(otherparams);
                                break;

                            case "calc":
                                CalculateFiles(otherparams);
                                break;

                            // Unknown words print an error; nothing is sent to the server.
                            default:
                                ConsoleUtil.WriteError(
                                    string.Format(
                                    "'{0}' is not recognized as a supported command.", command));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        //Get the ftp exception from the catched exception
                        FtpException fe = ex as FtpException;

                        //Show error messages
                        ConsoleUtil.WriteError(ex.Message);

                        // Check whether the connection needs to be closed
                        if (fe != null)
                        {
                            // The connection is dropped only when all hold: the status is
                            // neither StatusUnknown, Canceled nor ProtocolError (the server refused
                            // the command; the session goes on), and the message does not start
                            // with "not supported" (IndexOf returning 0 means a match at the very
                            // start). Any other error leaves the session open.
                            if (fe.Status != FtpExceptionStatus.StatusUnknown &&
                                fe.Status != FtpExceptionStatus.Canceled &&
                                fe.Status != FtpExceptionStatus.ProtocolError &&
                            fe.Message.IndexOf("not supported") != 0)
                            {
                                _client.Disconnect();
                            }
                        }
                    }
                } //Do Nothing if command string is empty.
            }
        }

        /// <summary>
        /// Formats a byte count with binary units and at most one decimal; the '#.#' pattern drops
        /// a zero fraction, so 1024 prints '1 KB'.
        /// </summary>
        public static string FormatSize(long size)
        {
            // Translates size into required display

            if (size < 1024)
            {
                // Below 1024 the exact count is kept: 500 gives '500 B'.
                return size + " B";
            }
            else if (size < 1048576)
            {
                // 1536 / 1024 = 1.5, giving '1.5 KB'.
                return string.Format("{0:#.#} KB", (size) / 1024.0f);
            }
            else if (size >= 1073741824)
            {
                // The GB test comes before the MB fallback; 1073741824, which is 1024 cubed, gives
                // '1 GB'.
                return string.Format("{0:#.#} GB",
                    (size) / 1024.0f / 1024.0f / 1024.0f);
            }

            // Covers 1048576 up to 1073741823: 5242880 gives '5 MB'.
            return string.Format("{0:#.#} MB", (size) / 1024.0f / 1024.0f);
        }
    }
}
