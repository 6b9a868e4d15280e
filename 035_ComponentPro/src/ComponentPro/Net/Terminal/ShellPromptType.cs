/*
 * Names the ways a shell prompt can be given: as plain text, as a regular expression or as a mask.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using ComponentPro.Debugging;

using ComponentPro.Net;
using ComponentPro.Collections;
using ComponentPro.Net.Win32;

namespace ComponentPro.Net.Terminal {
	public enum ShellPromptType {
		RegularText,
		Regex,
		Mask
	}
}
