using System.Runtime.CompilerServices;

// The unit's tests check its internal unit converters.
[assembly: InternalsVisibleTo("ComponentPro.HtmlToPdf.Tests")]
