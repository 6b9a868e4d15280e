using System;
using System.Reflection;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("ComponentPro.Word.dll")]
[assembly: AssemblyDescription("ComponentPro DLS .NET for Word Documents")]
[assembly: AssemblyCompany("ComponentPro LLC")]
[assembly: AssemblyProduct("ComponentPro DLS for Word 6.0")]
[assembly: AssemblyCopyright("Copyright (c) 1996-2012 ComponentPro LLC (support@vendor.example)")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("E9A695BE-BA32-43ac-A3B9-9B76E76C45C0")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//

[assembly: AssemblyVersion("6.0.40.40528")]
[assembly: AssemblyFileVersion("6.0.40.40528")]
