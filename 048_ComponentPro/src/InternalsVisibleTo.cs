using System.Runtime.CompilerServices;

// The unit's tests reach the readers' internal structures (FIB, compound file) and the licence check.
[assembly: InternalsVisibleTo("ComponentPro.Word.Tests")]
