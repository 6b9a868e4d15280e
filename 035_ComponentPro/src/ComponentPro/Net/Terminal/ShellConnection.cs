/*
 * Defines the three outcomes of waiting for shell data, and a connection contract that carries
 * only a timeout and a proxy setting.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using ComponentPro.Net;
using ComponentPro.Collections;
using ComponentPro.Net.Win32;
using ComponentPro.Net.Channels;

namespace ComponentPro.Net.Terminal {
    public enum ShellProcessingResult {
        DataReceived,
        NoDataAvailable,
        Disconnected
    }

    public interface IShellConnection {
        int Timeout { get; set; }
        WebProxyEx Proxy { get; set; }
        
    }
}
