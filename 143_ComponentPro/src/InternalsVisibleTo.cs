using System.Runtime.CompilerServices;

// The program's tests read ToolboxData.config and map versions through its internal classes.
[assembly: InternalsVisibleTo("Installer.Tests")]
