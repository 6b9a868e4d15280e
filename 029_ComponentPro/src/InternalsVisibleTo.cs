// The certificate, CMS and TLS classes of this build are internal: the unit's tests and its example
// program reach them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Network.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("NetworkExample")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Mail")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Ftp")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Ftp.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Terminal")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Terminal.Tests")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Sftp")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.SftpServer")]
