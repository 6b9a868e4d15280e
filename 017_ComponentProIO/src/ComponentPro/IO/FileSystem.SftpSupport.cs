using System.Runtime.CompilerServices;

// The Sftp unit (ComponentPro.Sftp) derives Sftp from FileSystem and overrides its protected internal members.
[assembly: InternalsVisibleTo("ComponentPro.Sftp")]
[assembly: InternalsVisibleTo("ComponentPro.Sftp.Tests")]
