using System.Reflection;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using System.Resources;

[assembly: AssemblyTitle("Email Validator Pro")]
[assembly: AssemblyDescription("This is a powerful library to validate email addresses by the following in-depth levels - Syntax, Lists, Mail Exchange (MX) Records, SMTP Connection, Mailbox.Developers can validate a single email address or huge lists of users along with the progress events.The DataSet and DataReader validations allow developers to process only the emailaddress in the tables to be validated.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("ComponentPro")]
[assembly: AssemblyProduct("Email Validator Pro")]
[assembly: AssemblyCopyright("Copyright © ComponentPro 2002-2019")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// The assembly version has following format :
//
// Major.Minor.Build.Revision

[assembly: AssemblyVersion("6.1.40.41008")]

// The Application root namespace. This is the complete namespace that will wrap all
// resources and class declarations.

[assembly:System.Reflection.AssemblyMetadata("RootNamespace", "ComponentPro.Net")]
