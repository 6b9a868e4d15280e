// Written from its callers: 042's terminal interface (VirtualTerminal and TerminalControl implement it, FileTransfers
// takes it); the members the built classes call.
namespace ComponentPro.Net.Terminal
{
    /// <summary>A terminal that file transfers and scripts run on.</summary>
    public interface ITerminal
    {
        /// <summary>The object that holds the terminal's data for a script or a transfer.</summary>
        object ShellObject { get; }
    }
}
