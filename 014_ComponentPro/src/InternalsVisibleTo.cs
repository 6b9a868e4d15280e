// The unit's tests reach its SMTP reply parser.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.EmailValidator.Tests")]
