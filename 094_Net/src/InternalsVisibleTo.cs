// The unit's tests reach the internal reply parser.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Ftp.Tests")]
