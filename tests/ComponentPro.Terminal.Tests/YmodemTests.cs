/*
 * Runs YMODEM batch transfers in both directions between the client and the remote receiver and
 * sender programs, and checks each file by MD5 on both ends. Each test opens a fresh shell in an
 * emptied working directory. It starts the remote program with SendCommand, hands the session to a
 * sender or receiver from Transfers, and only after ReadToEnd goes back to ExecuteCommand for the
 * checks.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Net.Terminal;
using Xunit;

namespace ComponentPro.Terminal.Tests
{
    // YMODEM through the shell of tests/hosts/telnetd, against lrzsz's rb and sb in the remote shell.
    public class YmodemTests
    {
        /// <summary>
        /// xunit builds one instance per test, so this licence call runs again before every test.
        /// </summary>
        public YmodemTests()
        {
            Licence.Set(1);
        }

        // bytes that Telnet escapes (IAC, CR LF, CR NUL) and YMODEM frames (SOH, EOT, CAN, SUB)
        private static byte[] Data(int length)
        {
            byte[] data = new byte[length];
            // Seeding with the length makes the content repeatable: the same length always gives
            // the same bytes.
            new Random(length).NextBytes(data);
            byte[] special = { 255, 255, 13, 10, 13, 0, 1, 4, 24, 24, 26, 13 };
            // The markers start at the middle, so they fit only when length is 23 or more; for 70
            // they fill bytes 35 to 46.
            Buffer.BlockCopy(special, 0, data, length / 2, special.Length);
            return data;
        }

        private static string Md5(byte[] data)
        {
            // Lowercase hex without dashes is the form md5sum prints, so both sides can be
            // compared as strings.
            return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private static TerminalShell Shell()
        {
            TerminalShell shell = TelnetTests.Login(new TelnetClient("127.0.0.1", TelnetTests.TelnetPort) { Timeout = 20000 });
            // Removing and recreating the directory means files from an earlier run can't satisfy
            // the checks.
            shell.ExecuteCommand("rm -rf ~/ymodem; mkdir ~/ymodem; cd ~/ymodem");
            return shell;
        }

        [Fact]
        public void SendsFilesToRb()
        {
            TerminalShell shell = Shell();
            try
            {
                byte[] first = Data(3000), second = Data(70);
                // Making the last byte zero lets the md5sum check show whether the receiver kept
                // the exact length of the tail.
                first[first.Length - 1] = 0;
                // The remote receiver has to be running before StartSender takes over the session.
                shell.SendCommand("rb");
                // With 1 KB blocks, the 3000 bytes take three blocks with the last only partly
                // filled, and the 70-byte file fits in one.
                shell.Transfers.BlockSize = FileTransferBlockSize.OneKilobyte;
                using (FileSender sender = shell.Transfers.StartSender())
                {
                    sender.Send(new MemoryStream(first), "first.bin", first.Length, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
                    sender.Send(new MemoryStream(second), "second.bin", second.Length, null);
                    sender.Finish();
                    Assert.True(sender.IsFinished);
                }
                // Reads off what is left of the transfer session, so it isn't taken as the output
                // of md5sum.
                shell.ReadToEnd();
                // Carriage returns are removed because the terminal ends lines with CR LF, while
                // the expected string uses bare LF.
                Assert.Equal(Md5(first) + "  first.bin\n" + Md5(second) + "  second.bin", shell.ExecuteCommand("md5sum first.bin second.bin").Replace("\r", "").Trim());
                // TZ=UTC makes date print the modification time in UTC, to match the UTC time
                // given to Send.
                Assert.Equal("2020-01-02 03:04:05", shell.ExecuteCommand("TZ=UTC date -r first.bin '+%F %T'").Trim());
            }
            finally
            {
                shell.Close();
            }
        }

        [Fact]
        public void ReceivesFilesFromSb()
        {
            TerminalShell shell = Shell();
            try
            {
                shell.ExecuteCommand("head -c 20000 /dev/urandom > a.bin");
                shell.ExecuteCommand("printf 'x\\r\\n\\377\\030y\\032\\032' > b.bin");
                // The sums are taken before the transfer, in the same format as the string built
                // from the received files below.
                string sums = shell.ExecuteCommand("md5sum a.bin b.bin").Replace("\r", "").Trim();
                shell.SendCommand("sb a.bin b.bin");
                string received = "";
                using (FileReceiver receiver = shell.Transfers.StartReceiver())
                {
                    // ReadNext gives true for each file of the batch and false once the batch has
                    // ended.
                    while (receiver.ReadNext())
                    {
                        MemoryStream file = new MemoryStream();
                        receiver.Receive(file);
                        // The length the sender announced must equal the bytes Receive wrote.
                        Assert.Equal(file.Length, receiver.Length);
                        received += Md5(file.ToArray()) + "  " + receiver.FileName + "\n";
                    }
                    Assert.True(receiver.IsFinished);
                }
                shell.ReadToEnd();
                Assert.Equal(sums, received.Trim());
            }
            finally
            {
                shell.Close();
            }
        }
    }
}
