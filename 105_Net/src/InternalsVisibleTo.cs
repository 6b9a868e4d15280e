// The wire messages and the engine of this build are internal: the unit's tests and its example reach them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Sftp.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SftpExample")]
