using System.Runtime.CompilerServices;

// The FileSync unit (016/066) drives transfers, progress items and statistics through the
// internal members of this assembly.
[assembly: InternalsVisibleTo("ComponentPro.FileSync")]
[assembly: InternalsVisibleTo("ComponentPro.FileSync.Tests")]
