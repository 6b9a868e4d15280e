/// <summary>
/// Terminal shell that runs over an SSH channel by wrapping it in a c_HNY adapter.
/// </summary>
internal class c_GNY : ComponentPro.Net.Terminal.TerminalShell
{
	internal c_GNY(ComponentPro.Net.Terminal.SshClient parentClient, ComponentPro.Net.SecureShellChannel channel, c_PNX terminalSettings) : base(new c_HNY(parentClient, channel, terminalSettings), parentClient)
	{
	}

	internal new void c_S3X()
	{
		base.c_S3X();
	}
}
