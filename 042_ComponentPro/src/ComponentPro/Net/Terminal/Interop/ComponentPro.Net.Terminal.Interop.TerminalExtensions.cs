/*
 * Passes a custom screen to whichever of VirtualTerminal or TerminalControl the terminal is; each
 * cast is tested separately, and any other terminal type is ignored.
 */
namespace ComponentPro.Net.Terminal.Interop;

public static class TerminalExtensions
{
	public static void SetCustomScreen(this ITerminal terminal, IScreen screen)
	{
		VirtualTerminal virtualTerminal = terminal as VirtualTerminal;
		if (virtualTerminal != null)
		{
			virtualTerminal.SetSubtituteCharacter(screen);
		}
		TerminalControl terminalControl = terminal as TerminalControl;
		if (terminalControl != null)
		{
			terminalControl.MessageTextCreated(screen);
		}
	}
}
