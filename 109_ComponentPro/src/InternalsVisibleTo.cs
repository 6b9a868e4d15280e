using System.Runtime.CompilerServices;

// The tests reach the internal packets, buffer and paths.
[assembly: InternalsVisibleTo("ComponentPro.SftpServer.Tests")]
