using System.Runtime.CompilerServices;

// EasySaml (011 and 082) calls the core's internal helpers (SamlUtil, XmlUtil).
[assembly: InternalsVisibleTo("ComponentPro.Saml.EasySaml")]
