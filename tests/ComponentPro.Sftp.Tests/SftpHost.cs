using System;
using System.IO;
using System.Reflection;
using ComponentPro.Licensing.Sftp;
using ComponentPro.Net;

namespace ComponentPro.Sftp.Tests
{
    /// <summary>
    /// tests/hosts/openssh: sshd on 127.0.0.1:13022, user cpsftp (home /home/cpsftp), client keys in /tmp/cp-openssh.
    /// Each test works in a folder of its own under the home folder, made and removed on the local disk.
    /// </summary>
    static class SftpHost
    {
        public const string Host = "127.0.0.1";
        public const int Port = 13022;
        public const string User = "cpsftp";
        public const string Password = "cpsftp-pw";
        public const string Home = "/home/cpsftp";

        /// <summary>
        /// The tests begin behind the licence checks: they set the Sftp manager's state, and the common manager's (which
        /// the FileSystem's disk side checks), to licensed themselves.
        /// </summary>
        public static void AcceptLicence()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            typeof(UltimateLicenseManager).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        }

        public static ComponentPro.Net.Sftp Connect()
        {
            AcceptLicence();
            ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp();
            client.Connect(Host, Port);
            client.Authenticate(User, Password);
            return client;
        }

        /// <summary>A new empty folder under the home folder that the test user may write to; gives its name.</summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Home, name);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            Chown(path);
            return path;
        }

        /// <summary>Runs the example (examples/Sftp) in this process, behind the licence state the tests set; gives its output.</summary>
        public static string RunExample(int expectedExitCode, params string[] jobArgs)
        {
            return RunExampleOn(Port, expectedExitCode, jobArgs);
        }

        /// <summary>As RunExample, against the host on the given port (13023: proftpd's mod_sftp).</summary>
        public static string RunExampleOn(int port, int expectedExitCode, params string[] jobArgs)
        {
            AcceptLicence();
            string[] args = new string[4 + jobArgs.Length];
            new[] { Host, port.ToString(), User, Password }.CopyTo(args, 0);
            jobArgs.CopyTo(args, 4);
            if (jobArgs[0].StartsWith("key:") || jobArgs[0].StartsWith("kbd:"))
            {
                args[3] = jobArgs[0];
                Array.Copy(jobArgs, 1, args, 4, jobArgs.Length - 1);
                Array.Resize(ref args, args.Length - 1);
            }
            MethodInfo main = Assembly.Load("SftpExample").GetType("ComponentPro.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            int code;
            try
            {
                code = (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            if (code != expectedExitCode)
                throw new Xunit.Sdk.XunitException("exit code " + code + ": " + output);
            return output.ToString();
        }

        public static void Chown(string path)
        {
            System.Diagnostics.Process.Start("chown", "-R " + User + " " + path).WaitForExit();
        }
    }
}
