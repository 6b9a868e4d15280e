using System.Runtime.CompilerServices;

// The tests and the example program reach the internal EncryptionStream.
[assembly: InternalsVisibleTo("ComponentPro.Encryption.Tests")]
[assembly: InternalsVisibleTo("Encryption")]
