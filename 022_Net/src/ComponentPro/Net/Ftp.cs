using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net.Protocol;
using ComponentPro.Collections;

using FileMode = System.IO.FileMode;

namespace ComponentPro.Net
{
   using Task = System.Threading.Tasks.Task;

   [Description("Ftp allows you to transfer files and directories directly from your application using FTP/SSL.")]
   [ToolboxItem(true)]
   public partial class Ftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.Diagnostics.ITraceSource
   {
   }
}
