using System.IO;

// Written from its callers: 042's terminal interface, which VirtualTerminal and TerminalControl implement (TerminalControl
// explicitly: ShellObject, IsDisposed, Recorder) and FileTransfers takes.
namespace ComponentPro.Net.Terminal
{
	/// <summary>A terminal that scripts and file transfers run on.</summary>
	public interface ITerminal
	{
		/// <summary>The object that holds the terminal's data for a script or a transfer.</summary>
		object ShellObject { get; }

		bool IsDisposed { get; }

		/// <summary>Records the data received from the remote terminal.</summary>
		TextWriter Recorder { get; set; }
	}
}
