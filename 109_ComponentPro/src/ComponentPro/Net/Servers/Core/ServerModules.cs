using System;
using System.Collections.Generic;
using ComponentPro.Net;

namespace ComponentPro.Net.Servers.Core
{
    // The module types SftpSshServer, Binding, SshServerCore and ServerModuleHost name and no part defines, written
    // from their callers. A module is what a port serves (SFTP, SCP, shell, tunnelling); its subsystem is what runs on
    // a channel.

    /// <summary>What a bound port serves.</summary>
    public abstract class ServerModule
    {
        private readonly string name;
        private readonly FileServerProtocol protocol;

        protected ServerModule(string name, FileServerProtocol protocol)
        {
            this.name = name;
            this.protocol = protocol;
        }

        public string Name { get { return name; } }

        public FileServerProtocol Protocol { get { return protocol; } }

        /// <summary>The SSH port.</summary>
        public virtual int GetDefaultPort()
        {
            return 22;
        }
    }

    /// <summary>A module served over SSH under a subsystem name ("sftp", "shell", "tunneling").</summary>
    public abstract class SshSubsystemModule : ServerModule
    {
        private readonly string subsystemName;

        protected SshSubsystemModule(string name, string subsystemName, FileServerProtocol protocol)
            : base(name, protocol)
        {
            this.subsystemName = subsystemName;
        }

        public string SubsystemName { get { return subsystemName; } }

        /// <summary>The handler for a user's channel, or null with the reason.</summary>
        internal abstract SshSubsystem CreateSubsystem(ServerUser user, out string errorMessage);

        /// <summary>The handler for a user's channel in a session of the server.</summary>
        internal virtual SshSubsystem CreateSubsystem(SshServerCore server, ServerSession session, ServerUser user, out string errorMessage)
        {
            return CreateSubsystem(user, out errorMessage);
        }
    }

    /// <summary>What runs on a channel for a module.</summary>
    internal interface SshSubsystem : IChannelHandler
    {
    }

    /// <summary>A host that takes the sockets accepted on its ports.</summary>
    internal interface IAcceptSocket
    {
        void OnAccepted(System.Net.Sockets.Socket socket);
    }

    /// <summary>The server's host keys.</summary>
    internal interface ISecureShellHostKeyStore : ICollection<SecureShellPrivateKey>
    {
    }

    /// <summary>The host keys in the order they were added.</summary>
    internal class HostKeyStore : List<SecureShellPrivateKey>, ISecureShellHostKeyStore
    {
    }

    /// <summary>The shell module: the shell's file commands and exec requests (SCP derives from it).</summary>
    public class ShellModule : SshSubsystemModule
    {
        public ShellModule()
            : this("Shell", "shell", FileServerProtocol.Shell)
        {
        }

        protected ShellModule(string name, string subsystemName, FileServerProtocol protocol)
            : base(name, subsystemName, protocol)
        {
        }

        internal override SshSubsystem CreateSubsystem(ServerUser user, out string errorMessage)
        {
            return CreateSubsystem(null, null, user, out errorMessage);
        }

        /// <summary>109's shell channel handler (ShellChannelHandler) over the user's home folder; a user without one gets no shell.</summary>
        internal override SshSubsystem CreateSubsystem(SshServerCore server, ServerSession session, ServerUser user, out string errorMessage)
        {
            FileServerUser fileUser = user as FileServerUser;
            if (fileUser == null || fileUser.PhysicalRootPath == null)
            {
                errorMessage = "The user has no home folder.";
                return null;
            }
            errorMessage = null;
            SftpSshServer sftpServer = server as SftpSshServer;
            IServerOperationCore fileSystem = new ComponentPro.Net.Secure.Ssh.Internal.FilesystemHandler(fileUser.PhysicalRootPath, sftpServer, session, fileUser);
            return new ShellChannelHandler(new ShellFileServer(sftpServer, session, fileUser, fileSystem), fileUser.EffectiveShellType);
        }
    }

    /// <summary>The SFTP module (subsystem "sftp").</summary>
    public class SftpModule : SshSubsystemModule
    {
        public SftpModule()
            : base("SFTP", "sftp", FileServerProtocol.Sftp)
        {
        }

        internal override SshSubsystem CreateSubsystem(ServerUser user, out string errorMessage)
        {
            return CreateSubsystem(null, null, user, out errorMessage);
        }

        /// <summary>109's SFTP engine over the user's home folder; a user without one gets no SFTP.</summary>
        internal override SshSubsystem CreateSubsystem(SshServerCore server, ServerSession session, ServerUser user, out string errorMessage)
        {
            FileServerUser fileUser = user as FileServerUser;
            if (fileUser == null || fileUser.PhysicalRootPath == null)
            {
                errorMessage = "The user has no home folder.";
                return null;
            }
            errorMessage = null;
            SftpSshServer sftpServer = server as SftpSshServer;
            System.Text.Encoding encoding = sftpServer != null ? sftpServer.Config.SftpEncoding : System.Text.Encoding.UTF8;
            return new ComponentPro.Net.Secure.Ssh.Internal.SftpServer(
                new ComponentPro.Net.Secure.Ssh.Internal.SecureShellParameters(user.Name, encoding, null),
                new ComponentPro.Net.Secure.Ssh.Internal.FilesystemHandler(fileUser.PhysicalRootPath, sftpServer, session, fileUser));
        }
    }
}
