using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // TelnetTerminalControl and SshTerminalControl shown in a form (examples/Terminal "control", behind its licence
    // check through tests/LicensedTerminalExample, under the X display in DISPLAY or an xvfb-run of its own): the login
    // and the command are typed into the control as X key presses (xdotool, tests/hosts/x11-tools), the output shows
    // on the control's screen, and the control saves the screen.
    public class TerminalControlTests
    {
        static string Run(string arguments, out string output)
        {
            string exe = ExampleLicenceTests.Exe("tests/LicensedTerminalExample", "LicensedTerminalExample");
            bool display = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"));
            var info = new ProcessStartInfo(display ? "mono" : "xvfb-run", (display ? "" : "-a mono ") + "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                string error = null;
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) error += e.Data + "\n"; };
                process.BeginErrorReadLine();
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                Assert.True(process.ExitCode == 0, output + error);
            }
            return output;
        }

        [Fact]
        public void ControlsShowTypedCommandsOutputAndSaveTheScreen()
        {
            string saved = Path.Combine(Path.GetTempPath(), "terminal-control-" + Guid.NewGuid().ToString("N") + ".txt");
            string output;
            try
            {
                Run("control telnet 127.0.0.1 " + TelnetTests.TelnetPort + " termuser term-pw \"termuser$ \" \"printf '\\033[1;32m%s\\033[0m %s\\n' typed into-telnet\" \"" + saved + "\"", out output);
                // the typed command is echoed, its output follows, then the prompt
                Assert.Contains("termuser$ printf", output);
                Assert.Contains("\ntyped into-telnet", output);
                string text = File.ReadAllText(saved);
                Assert.Contains("\ntyped into-telnet", text);
                Assert.Contains("login: termuser", text);

                Run("control ssh 127.0.0.1 13022 cpsftp cpsftp-pw \"$ \" \"echo ssh-$((6*7))\" \"" + saved + "\"", out output);
                Assert.Contains("\nssh-42", output);
                Assert.Contains("\nssh-42", File.ReadAllText(saved));
            }
            finally
            {
                File.Delete(saved);
            }
        }
    }
}
