using System;
using System.Collections.Generic;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Net.Servers;
using ComponentPro.Net.Servers.Core;

/// <summary>
/// The SSH module host under its obfuscated name (its readable twin SshModuleHost is written against transport
/// interfaces no part holds): it takes the sockets of its ports as server connections (ServerTransport), gives them the
/// algorithms of its SecureShellConfig and the server's host keys, and authenticates through
/// DefaultSshExtensionHandler. Channels ask it for a module's subsystem by name.
/// </summary>
internal class SshModuleHost : ServerModuleHost, IServerConfiguration, IAlgorithmProvider
{
    private readonly SshServerCore server;
    private readonly Dictionary<ServerTransport, ServerSession> sessions = new Dictionary<ServerTransport, ServerSession>();
    private readonly Dictionary<string, SshSubsystemModule> subsystems = new Dictionary<string, SshSubsystemModule>();
    private SecureShellConfig secureShellConfig = new SecureShellConfig();
    private DiffieHellmanParametersCache parametersCache = new DiffieHellmanParametersCache();
    private int nextIndex;

    public SshModuleHost(SshServerCore server) : base(server)
    {
        this.server = server;
    }

    internal SecureShellConfig SecureShellConfig
    {
        get { return secureShellConfig; }
        set { secureShellConfig = value ?? new SecureShellConfig(); }
    }

    internal DiffieHellmanParametersCache DiffieHellmanParametersCache
    {
        get { return parametersCache; }
        set { parametersCache = value ?? new DiffieHellmanParametersCache(); }
    }

    protected internal override void Add(ServerModule module)
    {
        SshSubsystemModule subsystem = module as SshSubsystemModule;
        if (subsystem == null)
            throw new NotSupportedException("This module cannot be hosted as an SSH subsystem.");
        if (subsystems.ContainsKey(subsystem.SubsystemName))
            throw new InvalidOperationException("Module of same kind is already bound.");
        subsystems.Add(subsystem.SubsystemName, subsystem);
        base.Add(module);
    }

    protected internal override bool Remove(ServerModule module)
    {
        if (!base.Remove(module))
            return false;
        subsystems.Remove(((SshSubsystemModule)module).SubsystemName);
        return true;
    }

    protected internal override void OnAccepted(Socket socket)
    {
        if (!server.OnConnecting(socket.RemoteEndPoint))
        {
            socket.Close();
            return;
        }
        ServerTransport connection = new ServerTransport(socket, server.GetType(), 0, System.Threading.Interlocked.Increment(ref nextIndex), this);
        connection.MaxAuthenticationAttempts = server.Config.MaxAuthenticationAttempts;
        connection.Banner = server.Config.Banner;
        ServerSession session = new ServerSession(connection);
        lock (sessions)
            sessions.Add(connection, session);
        connection.add_OnError((sender, e) => server.OnErrorOccurred(session, null, e.Value));
        connection.add_Event_0(delegate
        {
            lock (sessions)
                sessions.Remove(connection);
            server.OnDisconnected(session);
        });
        try
        {
            connection.Start();
        }
        catch (Exception)
        {
            lock (sessions)
                sessions.Remove(connection);
        }
    }

    internal override IEnumerable<ServerSession> EnumerateInternal()
    {
        lock (sessions)
            return new List<ServerSession>(sessions.Values);
    }

    internal void CloseAllSessions()
    {
        foreach (ServerSession session in EnumerateInternal())
            session.Close();
    }

    internal override SshSubsystem ResolveRequest(ServerUser user, ServerSession session, string subsystemName, out string errorMessage)
    {
        SshSubsystemModule module;
        if (!subsystems.TryGetValue(subsystemName == "exec" ? "shell" : subsystemName, out module))
        {
            errorMessage = "Subsystem not supported.";
            return null;
        }
        return module.CreateSubsystem(server, session, user, out errorMessage);
    }

    /// <summary>
    /// A direct-tcpip request (host and port): refused unless the tunnelling module is bound and the
    /// TunnelRequested event accepts it; the connection is made in the background and handed to the callback.
    /// </summary>
    internal override bool StartSubsystemAsync(ServerUser user, ServerSession session, string requestPath, int channelId, Action<SshSubsystem> callback)
    {
        if (!subsystems.ContainsKey("tunneling"))
            return false;
        SftpSshServer sftpServer = server as SftpSshServer;
        if (sftpServer != null)
        {
            TunnelRequestedEventArgs e = new TunnelRequestedEventArgs(user, session, requestPath, channelId);
            sftpServer.OnTunnelRequested(session, e);
            if (!e.Accept)
                return false;
        }
        System.Threading.ThreadPool.QueueUserWorkItem(delegate
        {
            Socket socket = null;
            try
            {
                socket = new TcpClient(requestPath, channelId).Client;
            }
            catch (SocketException)
            {
            }
            callback(socket == null ? null : new ForwardedSocket(socket));
        });
        return true;
    }

    /// <summary>
    /// A direct-tcpip channel: what the client sends goes to the socket, what the socket receives goes back (the
    /// channel-side twin of 107's ForwardedSocketSubsystem).
    /// </summary>
    private class ForwardedSocket : SshSubsystem
    {
        private readonly Socket socket;
        private IChannel channel;

        public ForwardedSocket(Socket socket)
        {
            this.socket = socket;
        }

        public int WindowSize { get { return 65536; } }

        public string Name { get { return "direct-tcpip"; } }

        public void SetTerminal(string terminalType, int width, int height)
        {
        }

        public void Initialize(IChannel channel, string command)
        {
            this.channel = channel;
        }

        /// <summary>Opened: the socket's data is read and sent on the channel until it ends.</summary>
        public void Start()
        {
            new System.Threading.Thread(delegate()
            {
                byte[] buffer = new byte[32768];
                try
                {
                    int count;
                    while ((count = socket.Receive(buffer)) > 0)
                        channel.Send(buffer, 0, count);
                    channel.SendEof();
                }
                catch (Exception)
                {
                }
                try
                {
                    channel.Exit(null);
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void OnData(byte[] buffer, int offset, int count)
        {
            socket.Send(buffer, offset, count, SocketFlags.None);
        }

        /// <summary>The client's EOF: nothing more goes to the socket.</summary>
        public void OnEof()
        {
            try
            {
                socket.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Closed: the socket closes and the channel's close is answered.</summary>
        public void OnClose()
        {
            socket.Close();
            try
            {
                channel.Exit(null);
            }
            catch (Exception)
            {
            }
        }
    }

    IAuthenticator IServerConfiguration.CreateAuthenticator(ServerTransport connection)
    {
        ServerSession session;
        lock (sessions)
            sessions.TryGetValue(connection, out session);
        return new DefaultSshExtensionHandler(server, this, session);
    }

    IAlgorithmProvider IServerConfiguration.GetAlgorithms()
    {
        return this;
    }

    /// <summary>The group sizes of 2048 bits and more that the cache has a group for.</summary>
    int[] IAlgorithmProvider.GetGroupExchangeSizes()
    {
        DiffieHellmanParameters parameters;
        return Array.FindAll(parametersCache.GetSupportedKeySizes(2048), size => parametersCache.TryGetDiffieHellmanParameters(size, out parameters));
    }

    /// <summary>The configured key exchanges, and the group exchange when the cache has a group.</summary>
    string[] IAlgorithmProvider.GetKeyExchangeAlgorithms()
    {
        List<string> names = new List<string>(secureShellConfig.KeyExchangeAlgorithms);
        if (((IAlgorithmProvider)this).GetGroupExchangeSizes().Length > 0)
            names.Add("diffie-hellman-group-exchange-sha256");
        return names.ToArray();
    }

    /// <summary>The host key algorithms of the server's keys (an RSA key signs with rsa-sha2-256).</summary>
    string[] IAlgorithmProvider.GetHostKeyAlgorithms()
    {
        List<string> names = new List<string>();
        foreach (SecureShellPrivateKey key in server.HostKeyStorage)
            names.Add(key.KeyAlgorithm == "ssh-rsa" ? "rsa-sha2-256" : key.KeyAlgorithm);
        return names.ToArray();
    }

    /// <summary>The configured ciphers that the packet cipher runs (aes-ctr).</summary>
    string[] IAlgorithmProvider.GetEncryptionAlgorithms()
    {
        return Array.FindAll(secureShellConfig.EncryptionAlgorithms, name => name.EndsWith("-ctr", StringComparison.Ordinal));
    }

    string[] IAlgorithmProvider.GetMacAlgorithms()
    {
        return secureShellConfig.MacAlgorithms;
    }

    string[] IAlgorithmProvider.GetCompressionAlgorithms()
    {
        return new[] { "none" };
    }

    HostKey IAlgorithmProvider.GetHostKey(string hostKeyAlgorithm)
    {
        foreach (SecureShellPrivateKey key in server.HostKeyStorage)
            if (key.KeyAlgorithm == hostKeyAlgorithm || (key.KeyAlgorithm == "ssh-rsa" && hostKeyAlgorithm == "rsa-sha2-256"))
                return new HostKey(key, hostKeyAlgorithm);
        return null;
    }

    bool IAlgorithmProvider.TryGetDiffieHellmanGroup(int keySize, out DiffieHellmanParameters parameters)
    {
        return parametersCache.TryGetDiffieHellmanParameters(keySize, out parameters);
    }
}
