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

        /// <summary>The tests begin behind the Sftp licence check: they set its manager's state to licensed themselves.</summary>
        public static void AcceptLicence()
        {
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

        public static void Chown(string path)
        {
            System.Diagnostics.Process.Start("chown", "-R " + User + " " + path).WaitForExit();
        }
    }
}
