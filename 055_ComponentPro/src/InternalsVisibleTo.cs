using System.Runtime.CompilerServices;

// The unit's tests drive the compression engines and ZIP records directly.
[assembly: InternalsVisibleTo("ComponentPro.Zip.Tests")]
