using System;
using System.Reflection;
using ComponentPro.Licensing.Ssh;
using ComponentPro.Net.Terminal;

namespace TerminalExample
{
    /// <summary>
    /// Runs the terminal unit's jobs from the command line:
    ///   telnet HOST PORT USER PASSWORD PROMPT COMMAND [async]
    /// logs in through the Telnet login and password prompts, waits for the shell prompt, runs the command and prints
    /// its output and exit code (read with "echo $?");
    ///   telnet-tls HOST PORT USER PASSWORD PROMPT COMMAND [CERTFILE]
    /// does the same over TLS (implicit), trusting the server certificate in CERTFILE (a self-signed test certificate);
    ///   ssh-exec HOST PORT USER PASSWORD COMMAND
    /// runs the command on an SSH exec channel and prints its output and exit status;
    ///   ssh-shell HOST PORT USER PASSWORD COMMAND
    /// opens an SSH shell, lets the shell be detected (its prompt and exit code marker), runs the command and prints
    /// its output and exit code;
    ///   telnet-script HOST PORT USER PASSWORD PROMPT COMMAND TEXT
    /// logs in, sends the command and waits (TerminalScript.WaitFor) until TEXT shows on the terminal screen, prints
    /// where it stands, then reads to the prompt (ReadUntilPrompt) and prints what came;
    ///   vt HOST PORT USER PASSWORD PROMPT COMMAND [SAVEFILE]
    /// attaches a VirtualTerminal (80x25) to a Telnet connection, logs in, runs the command, waits for the prompt and
    /// prints the screen's rows, the cursor and the cells that are not plain (colours, bold, underline); with SAVEFILE
    /// it saves the screen (.txt, .html, .ans or .png);
    ///   control telnet|ssh HOST PORT USER PASSWORD PROMPT COMMAND SAVEFILE
    /// shows a TelnetTerminalControl or SshTerminalControl in a form, connects (and for SSH authenticates), types the
    /// login (Telnet) and the command into the control as key presses, waits until the output shows on the control's
    /// screen, prints the screen and saves it with the control's Save (.txt, .html, .ans or .png).
    ///   serial PORT PROMPT COMMAND
    /// opens the serial port (a tty path), waits for the shell's prompt, runs the command and prints its output and
    /// exit code;
    ///   ymodem-send HOST PORT USER PASSWORD PROMPT FILE...
    /// logs in over Telnet, starts rb in the remote shell and sends the files with YMODEM;
    ///   ymodem-receive HOST PORT USER PASSWORD PROMPT DIRECTORY REMOTEFILE...
    /// logs in over Telnet, starts sb with the remote files and receives them with YMODEM into the directory;
    ///   ssh-tunnel HOST PORT USER PASSWORD LOCALPORT TARGETHOST TARGETPORT SECONDS
    /// forwards 127.0.0.1:LOCALPORT through the SSH server to TARGETHOST:TARGETPORT for the seconds.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                return RunJob(args);
            }
            catch (UltimateLicenseException ex)
            {
                Console.Error.WriteLine("Licence: " + ex.Message);
                return 3;
            }
        }

        private static int RunJob(string[] args)
        {
            if (args.Length >= 7 && args[0].StartsWith("ymodem-"))
            {
                Licence();
                return Ymodem(args);
            }
            if (args.Length == 9 && args[0] == "ssh-tunnel")
            {
                Licence();
                return Tunnel(args);
            }
            if (args.Length >= 6 && args[0].StartsWith("ssh-"))
            {
                Licence();
                return Ssh(args);
            }
            if (args.Length >= 9 && args[0] == "control")
            {
                Licence();
                return ControlJob(args);
            }
            if (args.Length >= 7 && args[0] == "vt")
            {
                Licence();
                return VirtualTerminalJob(args);
            }
            if (args.Length == 4 && args[0] == "serial")
            {
                Licence();
                return Serial(args);
            }
            if (args.Length < 6 || (args[0] != "telnet" && args[0] != "telnet-tls" && (args[0] != "telnet-script" || args.Length < 8)))
            {
                Console.Error.WriteLine("usage: TerminalExample telnet HOST PORT USER PASSWORD PROMPT COMMAND [async]");
                Console.Error.WriteLine("       TerminalExample telnet-tls HOST PORT USER PASSWORD PROMPT COMMAND [CERTFILE]");
                Console.Error.WriteLine("       TerminalExample ssh-exec|ssh-shell HOST PORT USER PASSWORD COMMAND");
                Console.Error.WriteLine("       TerminalExample telnet-script HOST PORT USER PASSWORD PROMPT COMMAND TEXT");
                Console.Error.WriteLine("       TerminalExample vt HOST PORT USER PASSWORD PROMPT COMMAND [SAVEFILE]");
                Console.Error.WriteLine("       TerminalExample control telnet|ssh HOST PORT USER PASSWORD PROMPT COMMAND SAVEFILE");
                Console.Error.WriteLine("       TerminalExample serial PORT PROMPT COMMAND");
                Console.Error.WriteLine("       TerminalExample ymodem-send HOST PORT USER PASSWORD PROMPT FILE...");
                Console.Error.WriteLine("       TerminalExample ymodem-receive HOST PORT USER PASSWORD PROMPT DIRECTORY REMOTEFILE...");
                Console.Error.WriteLine("       TerminalExample ssh-tunnel HOST PORT USER PASSWORD LOCALPORT TARGETHOST TARGETPORT SECONDS");
                return 2;
            }
            Licence();
            TelnetClient client = args[0] == "telnet-tls"
                ? new TelnetClient(args[1], int.Parse(args[2]), ComponentPro.Net.SecurityMode.Implicit)
                : new TelnetClient(args[1], int.Parse(args[2]));
            client.Timeout = 20000;
            bool async = args.Length > 7 && args[7] == "async";
            if (args[0] == "telnet-tls" && args.Length > 7)
                TrustCertificate(args[7], args[1]);
            TerminalShell shell = async ? client.CreateShellAsync().Result : client.CreateShell();
            try
            {
                Console.Write(shell.ReadToEnd("login:"));
                shell.SendCommand(args[3]);
                shell.ReadToEnd("Password:");
                shell.SendPassword(args[4]);
                shell.SetPrompt(args[5], ShellPromptType.RegularText);
                shell.ReadToEnd();
                if (args[0] == "telnet-script")
                {
                    Script(shell, args[5], args[6], args[7]);
                    return 0;
                }
                string output = async ? shell.ExecuteCommandAsync(args[6], (sender, e) => { }, null).Result : shell.ExecuteCommand(args[6]);
                Console.WriteLine(output);
                Console.WriteLine("exit code: " + shell.ExecuteCommand("echo $?").Trim());
                shell.SendCommand("exit");
            }
            finally
            {
                shell.Close();
            }
            return 0;
        }

        private static void Script(TerminalShell shell, string prompt, string command, string text)
        {
            var script = new ComponentPro.Net.TerminalScript(shell, 80, 25) { Prompt = prompt, Timeout = 20000 };
            shell.WriteRawData(command + "\n");
            ScriptEvent onScreen = ScriptEvent.TextOnScreen(text);
            ScriptMatch match = script.WaitFor(onScreen);
            System.Drawing.Point position = match.GetPosition(onScreen);
            Console.WriteLine("found \"" + text + "\" at row " + position.Y + ", column " + position.X);
            Console.Write(script.ReadUntilPrompt());
        }

        private static int VirtualTerminalJob(string[] args)
        {
            var client = new TelnetClient(args[1], int.Parse(args[2])) { Timeout = 20000 };
            using (var terminal = new VirtualTerminal(client, 80, 25))
            {
                terminal.ShellTimeout = 20000;
                terminal.WaitFor(ScriptEvent.FromString("login:"));
                terminal.SendCommand(args[3]);
                terminal.WaitFor(ScriptEvent.FromString("Password:"));
                terminal.SendCommand(args[4]);
                terminal.Prompt = args[5];
                terminal.WaitFor(ScriptEvent.Prompt);
                terminal.SendCommand(args[6]);
                terminal.ReadUntilPrompt();
                TerminalScreen screen = terminal.Screen;
                string[] rows = screen.GetRegionText(0, 0, screen.Columns, screen.Rows);
                for (int row = 0; row < rows.Length; row++)
                    if (rows[row].Trim().Length > 0) Console.WriteLine("row " + row + ": " + rows[row].TrimEnd());
                Console.WriteLine("cursor: row " + screen.CursorTop + ", column " + screen.CursorLeft);
                for (int row = 0; row < screen.Rows; row++)
                    for (int column = 0; column < screen.Columns; column++)
                    {
                        TerminalCell cell = screen.GetCell(column, row);
                        if (cell.ForeColor >= 0 || cell.BackColor >= 0 || cell.Bold || cell.Underline != ConsoleUnderline.None)
                            Console.WriteLine(string.Format("cell {0},{1} '{2}' fore {3} back {4}{5}{6}", row, column, cell.Character,
                                cell.ForeColor, cell.BackColor, cell.Bold ? " bold" : "", cell.Underline != ConsoleUnderline.None ? " underline" : ""));
                    }
                if (args.Length > 7)
                {
                    string extension = System.IO.Path.GetExtension(args[7]).ToLowerInvariant();
                    terminal.Save(args[7], extension == ".html" ? ScreenshotFileFormat.Html : extension == ".ans" ? ScreenshotFileFormat.Ansi
                        : extension == ".png" ? ScreenshotFileFormat.Png : ScreenshotFileFormat.Text);
                    Console.WriteLine("saved " + args[7]);
                }
                terminal.SendCommand("exit");
            }
            return 0;
        }

        private static ScreenshotFileFormat FormatOf(string path)
        {
            string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
            return extension == ".html" ? ScreenshotFileFormat.Html : extension == ".ans" ? ScreenshotFileFormat.Ansi
                : extension == ".png" ? ScreenshotFileFormat.Png : ScreenshotFileFormat.Text;
        }

        private static int ControlJob(string[] args)
        {
            bool telnet = args[1] == "telnet";
            TerminalControl control = telnet ? (TerminalControl)new TelnetTerminalControl() : new SshTerminalControl();
            var form = new System.Windows.Forms.Form { Text = "TerminalExample", ClientSize = control.Size };
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            form.Controls.Add(control);
            int result = 1;
            form.Shown += (sender, e) => System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    if (telnet)
                    {
                        ((TelnetTerminalControl)control).Connect(args[2], int.Parse(args[3]));
                        WaitForScreen(control, "login:");
                        Type(form, control, args[4]);
                        WaitForScreen(control, "Password:");
                        Type(form, control, args[5]);
                    }
                    else
                    {
                        var ssh = (SshTerminalControl)control;
                        ssh.HostKeyVerifying += (s, k) => k.Accept = true;
                        ssh.Connect(args[2], int.Parse(args[3]));
                        ssh.Authenticate(args[4], args[5]);
                    }
                    WaitForScreen(control, args[6]);
                    int commandRow = control.Screen.CursorTop;
                    Type(form, control, args[7]);
                    // the command's output ends with the next prompt, below the command
                    string screen = WaitForScreen(control, args[6], commandRow);
                    Console.WriteLine(screen.TrimEnd());
                    control.Save(args[8], FormatOf(args[8]));
                    Console.WriteLine("saved " + args[8]);
                    result = 0;
                }
                catch (Exception error)
                {
                    Console.Error.WriteLine(error);
                }
                finally
                {
                    form.BeginInvoke(new Action(form.Close));
                }
            });
            System.Windows.Forms.Application.Run(form);
            return result;
        }

        /// <summary>Types the text and Enter into the control as key presses.</summary>
        /// <summary>Types the text and Enter into the control as key presses of the X display (xdotool).</summary>
        private static void Type(System.Windows.Forms.Form form, TerminalControl control, string text)
        {
            form.Invoke(new Action(() =>
            {
                form.Activate();
                control.Focus();
            }));
            string window = Run("xdotool", "search --name ^TerminalExample$").Trim().Split('\n')[0];
            // typed as the keyboard would (XTEST) into the focused window: keys sent to a window (--window) lose Shift
            Run("xdotool", "windowfocus --sync " + window);
            Run("xdotool", "type --delay 10 -- " + Quote(text));
            Run("xdotool", "key Return");
        }

        /// <summary>Quotes an argument of a command line: backslashes before a quote are doubled and the quote escaped.</summary>
        private static string Quote(string argument)
        {
            return "\"" + System.Text.RegularExpressions.Regex.Replace(argument, "(\\\\*)(\"|$)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value.Length > 0 ? "\\\"" : "")) + "\"";
        }

        private static string Run(string program, string arguments)
        {
            var info = new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>Waits until the control's screen shows the text on the cursor's row, below the given row; returns the screen.</summary>
        private static string WaitForScreen(TerminalControl control, string text, int belowRow = -1)
        {
            int start = Environment.TickCount;
            while (true)
            {
                TerminalScreen screen = control.Screen;
                string[] rows = screen.GetRegionText(0, 0, screen.Columns, screen.Rows);
                int row = screen.CursorTop;
                if (row > belowRow && rows[row].TrimEnd().EndsWith(text.TrimEnd())) return string.Join("\n", rows, 0, row + 1);
                if (Environment.TickCount - start > 20000) throw new TimeoutException("\"" + text + "\" did not show on the screen:\n" + string.Join("\n", rows));
                System.Threading.Thread.Sleep(50);
            }
        }

        private static int Serial(string[] args)
        {
            TerminalShell shell = new SerialPortChannel(args[1], 115200) { Timeout = 20000 }.CreateShell();
            try
            {
                shell.SetPrompt(args[2], ShellPromptType.RegularText);
                shell.ReadToEnd();
                Console.WriteLine(shell.ExecuteCommand(args[3]));
                Console.WriteLine("exit code: " + shell.ExecuteCommand("echo $?").Trim());
            }
            finally
            {
                shell.Close();
            }
            return 0;
        }

        private static int Ymodem(string[] args)
        {
            TerminalShell shell = new TelnetClient(args[1], int.Parse(args[2])) { Timeout = 20000 }.CreateShell();
            try
            {
                shell.ReadToEnd("login:");
                shell.SendCommand(args[3]);
                shell.ReadToEnd("Password:");
                shell.SendPassword(args[4]);
                shell.SetPrompt(args[5], ShellPromptType.RegularText);
                shell.ReadToEnd();
                if (args[0] == "ymodem-send")
                {
                    shell.SendCommand("rb");
                    using (FileSender sender = shell.Transfers.StartSender())
                    {
                        for (int i = 6; i < args.Length; i++)
                        {
                            sender.Send(args[i]);
                            Console.WriteLine("sent " + args[i]);
                        }
                        sender.Finish();
                    }
                }
                else
                {
                    shell.SendCommand("sb " + string.Join(" ", args, 7, args.Length - 7));
                    using (FileReceiver receiver = shell.Transfers.StartReceiver())
                    {
                        while (receiver.ReadNext())
                        {
                            string path = System.IO.Path.Combine(args[6], System.IO.Path.GetFileName(receiver.FileName));
                            receiver.Receive(path);
                            Console.WriteLine("received " + receiver.FileName + " (" + receiver.Length + " bytes) to " + path);
                        }
                    }
                }
                shell.ReadToEnd();
            }
            finally
            {
                shell.Close();
            }
            return 0;
        }

        private static int Tunnel(string[] args)
        {
            using (SshClient client = new SshClient())
            {
                client.HostKeyVerifying += (sender, e) => e.Accept = true;
                client.Connect(args[1], int.Parse(args[2]));
                client.Authenticate(args[3], args[4]);
                SshTunnel tunnel = new SshTunnel(client, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, int.Parse(args[5])), args[6], int.Parse(args[7]));
                Console.WriteLine("forwarding " + tunnel.LocalEndPoint + " to " + args[6] + ":" + args[7]);
                System.Threading.Thread.Sleep(int.Parse(args[8]) * 1000);
                tunnel.Close();
            }
            return 0;
        }

        private static int Ssh(string[] args)
        {
            using (SshClient client = new SshClient())
            {
                // the test host's key is new to this machine: the example shows it and accepts it
                client.HostKeyVerifying += (sender, e) =>
                {
                    Console.Error.WriteLine("host key accepted");
                    e.Accept = true;
                };
                client.Connect(args[1], int.Parse(args[2]));
                client.Authenticate(args[3], args[4]);
                TerminalShell shell = args[0] == "ssh-exec" ? client.CreateShell(args[5]) : client.CreateShell(true);
                try
                {
                    string output = args[0] == "ssh-exec" ? shell.ReadToEnd() : shell.ExecuteCommand(args[5]);
                    Console.WriteLine(output);
                    Console.WriteLine("exit code: " + shell.GetExitCode());
                }
                finally
                {
                    shell.Close();
                }
            }
            return 0;
        }

        /// <summary>
        /// Trusts the certificate for the host as a user accepting it once would: the host name with the
        /// certificate's hash joins the verifier's accepted certificates.
        /// </summary>
        private static void TrustCertificate(string path, string host)
        {
            byte[] hash = new System.Security.Cryptography.X509Certificates.X509Certificate2(path).GetCertHash();
            Type validator = typeof(ComponentPro.Net.WebProxyEx).Assembly.GetType("ComponentPro.Security.CertificateReceivedValidator");
            ((System.Collections.Hashtable)validator.GetField("acceptedCertificates", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))[host + ":" + Convert.ToBase64String(hash)] = true;
        }

        /// <summary>
        /// Sets the licence key. The terminal's licence manager refuses the placeholder key; the job goes on to the
        /// unit's own check, which every client and channel runs before it connects, and Main reports its refusal.
        /// </summary>
        private static void Licence()
        {
            try
            {
                UltimateLicenseManager.SetLicenseKey("{TrialLicenseKey}");
            }
            catch (UltimateLicenseException)
            {
                // the check before the connection decides on the licence state the manager holds
            }
        }
    }
}
