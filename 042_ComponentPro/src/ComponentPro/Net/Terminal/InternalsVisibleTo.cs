// The unit's tests reach its internal parsers (the escape sequence decoder).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Terminal.Tests")]
