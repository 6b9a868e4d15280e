using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // examples/Terminal as shipped: the placeholder key is refused, and the job stops at the unit's check before it
    // connects. The tests that run the example in a process of their own start it through tests/LicensedTerminalExample.
    public class ExampleLicenceTests
    {
        /// <summary>The built program of the folder under the solution's root, e.g. examples/Terminal.</summary>
        internal static string Exe(string folder, string name)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ComponentPro.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, folder, "bin", "Debug", "net48", name + ".exe");
        }

        [Fact]
        public void ExampleReportsTheRefusedLicenceAndDoesNotConnect()
        {
            var start = new ProcessStartInfo("mono", "\"" + Exe("examples/Terminal", "TerminalExample") + "\" telnet 127.0.0.1 " +
                TelnetTests.TelnetPort + " termuser term-pw \"termuser$ \" \"echo ran\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process example = Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                string error = example.StandardError.ReadToEnd();
                example.WaitForExit();
                Assert.Equal(3, example.ExitCode);
                Assert.StartsWith("Licence: The Terminal license key is missing or invalid", error);
                // no login prompt was read: the client stopped before it connected
                Assert.Equal("", output);
            }
        }
    }
}
