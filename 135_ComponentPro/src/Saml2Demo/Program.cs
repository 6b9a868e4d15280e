using System;
using System.IO;
using ComponentPro;
using ComponentPro.Licensing.Common;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using System.Threading;

namespace Saml2Demo
{
    internal class Program
    {
        /// <summary>
        /// -1 means no port has been opened yet; any real port number replaces it on the first
        /// start.
        /// </summary>
        private static int _currentPort = -1;

        private static void Main()
        {
            // The license is set before the server object is created, so it is in place when the
            // server is built.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            
            using (var server = new SftpSshServer())
            {
                // Generate 1024 bit RSA key or use existing saved key.
                SecureShellPrivateKey key = GenerateOrGetServerKey();
                server.HostKeyStorage.Add(key);

                // Create directory for user home directory. This example will create or use \root directory in the current .exe path
                string rootPath = AppDomain.CurrentDomain.BaseDirectory + "root";
                Directory.CreateDirectory(rootPath);

                // Add new user. All users should be added to Users collection.
                AddUser(server, "test", "test", Path.GetFullPath(rootPath));

                // Start the server
                StartServer(server, 2222, true);

                // Keep the app running
                while (true)
                {
                    // This loop never ends, so the server runs until the process is closed.
                    Thread.Sleep(1000);
                }
            }
        }

        private static void StartServer(SftpSshServer server, int port, bool start)
        {
            // We should run and stop server, open and close ports for changes
            // in port numer, protocol and state to take effect.
            if (start)
            {
                // Close current port if it is different then requested port
                bool portChanged = false;
                // On the first start there is no earlier port to close, so the requested port is
                // only recorded and marked for opening.
                if (_currentPort == -1)
                {
                    _currentPort = port;
                    portChanged = true;
                }
                else
                {
                    if (port != _currentPort)
                    {
                        // The old port is closed before switching, so the server does not keep
                        // listening on both.
                        server.ClosePort(_currentPort);
                        _currentPort = port;
                        portChanged = true;
                    }
                }

                // Open new port if it is different then current port
                if (portChanged)
                {
                    // SFTP and SCP share one port number. Ports open only when the number changed,
                    // so restarting on the same port reopens nothing.
                    server.OpenPort(_currentPort, FileServerProtocol.SFTP);
                    server.OpenPort(_currentPort, FileServerProtocol.SCP);
                }

                // Start the server
                server.Start();
                Console.WriteLine(@"SFTP and SCP file server is running. Port: {0}.", port);
            }
            else
            {
                // Stop the server
                server.Stop();
                Console.WriteLine(@"Server has been stopped.");
            }
        }

        private static SecureShellPrivateKey GenerateOrGetServerKey()
        {
            SecureShellPrivateKey key;
            string path = AppDomain.CurrentDomain.BaseDirectory + "serverkey.key";
            // The key is generated only once and reused afterwards, so the host identity stays the
            // same across restarts.
            if (!File.Exists(path))
            {
                key = SecureShellPrivateKey.Create(SecureShellHostKeyAlgorithm.SSH2_RSA, 1024);
                key.Save(path, "pass", SecureShellPrivateKeyFormat.FileSsh2);
            }
            else
            {
                // Loading needs the same passphrase that was used when saving.
                key = new SecureShellPrivateKey(path, "pass");
            }
            return key;
        }

        private static void AddUser(SftpSshServer server, string username, string password, string path)
        {
            // Create user with access to the folder.
            var user = new FileServerUser(username, password, path);

            // Users with the same username are replaced.
            if (server.Users.Contains(username))
            {
                // The existing entry is removed first so that a repeated username replaces the old
                // account.
                server.Users.Remove(username);
            }
            server.Users.Add(user);
        }
    }
}
