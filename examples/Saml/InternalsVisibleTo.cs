[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Saml.EasySaml.Tests")]
