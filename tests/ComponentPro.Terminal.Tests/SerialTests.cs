using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // The serial channel on the pty of tests/hosts/serial (socat, a bash on the other end); the example, behind its
    // licence check through tests/LicensedTerminalExample, opens it as its serial port, with the host's pty stand-in
    // preloaded (Mono's SerialPort sets modem lines a pty lacks).
    public class SerialTests
    {
        [Fact]
        public void RunsACommandOverTheSerialPort()
        {
            string exe = ExampleLicenceTests.Exe("tests/LicensedTerminalExample", "LicensedTerminalExample");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" serial /tmp/cp-serial/port 'serial$ ' 'echo $((6*7)); (exit 4)'")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["LD_PRELOAD"] = "/tmp/cp-serial/libptylines.so";
            using (Process example = Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                Assert.Equal(0, example.ExitCode);
                Assert.Equal("42\n\nexit code: 4\n", output.Replace("\r", ""));
            }
        }
    }
}
