/*
 * Lists the stages a shell session moves through. Inactive shares the value of Disconnected, so
 * the two compare equal and cannot be told apart.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using ComponentPro.Net;
using ComponentPro.Collections;
using ComponentPro.Net.Win32;

namespace ComponentPro.Net.Terminal {
	public enum ShellSessionState {
		Disconnected,
		Connected,
		Sending,
		ProcessingResponse,
		// SshTerminalControl's name for Disconnected
		Inactive = Disconnected
	}
}
