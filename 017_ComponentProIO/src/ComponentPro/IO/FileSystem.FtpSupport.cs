using System.Runtime.CompilerServices;

// The Ftp unit (ComponentPro.Ftp) derives its client from FileSystem and overrides its protected internal members.
[assembly: InternalsVisibleTo("ComponentPro.Ftp")]
[assembly: InternalsVisibleTo("ComponentPro.Ftp.Tests")]
