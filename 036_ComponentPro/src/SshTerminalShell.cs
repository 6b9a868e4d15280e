/// <summary>
/// Wraps the SSH client and secure shell channel in an SshShellChannel and passes it, with the
/// client, to the base terminal shell.
/// </summary>
internal class SshTerminalShell : ComponentPro.Net.Terminal.TerminalShell
{
    internal SshTerminalShell(ComponentPro.Net.Terminal.SshClient sshClient, ComponentPro.Net.SecureShellChannel sshChannel, SshConnection connection) 
        : base(new SshShellChannel(sshClient, sshChannel, connection), sshClient)
    {
    }

    internal void Activate() { base.c_R3X(); }
}
