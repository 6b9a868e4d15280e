[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Installer.Tests")]
