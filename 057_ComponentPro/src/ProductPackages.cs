using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using ComponentPro;
using Microsoft.VisualStudio.Shell.Interop;

namespace ComponentPro
{
    ///<summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// Core project. By default, all you need to do is to register your package with the shell, but you
    /// can take a lot more advantage from the base package class in the MPF to do more.
    /// For example you can do the toolbox items for PSL and projects here.
    /// </summary>
    [InstalledProductRegistration(false, "#110", "#112", "1.0")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid("e79bade7-6755-466f-9788-3d8243bd1002")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class DocExpertPackage : ComponentVsPackageBase
    {
        public DocExpertPackage()
            : base(TargetFramework.Net_2)
        {
        }

        /// <summary>
        /// Reuses the entries of the single-product packages. All three assemblies must be in this
        /// suite's own bin folder, found through the UltimateDocExpertNet key.
        /// </summary>
        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                return new List<AssemblyToolboxItems>
                           {
                               ExcelPackage.ExcelToolboxItems, PdfPackage.PdfToolboxItems,
                               WordPackage.WordToolboxItems
                           };
            }
        }
    }

    [InstalledProductRegistration(false, "#110", "#112", "1.0")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid("e79bade7-6755-466f-9788-3d8243bd1001")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class FtpExpertPackage : ComponentVsPackageBase
    {
        public FtpExpertPackage()
            : base(TargetFramework.Net_2)
        {
        }

        /// <summary>
        /// The root folder comes from the UltimateFtpExpertNet key, not from the keys of the single
        /// products.
        /// </summary>
        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                return new List<AssemblyToolboxItems>()
                           {
                               FtpPackage.FtpToolboxItems, SftpPackage.SftpToolboxItems,
                               TerminalPackage.TerminalToolboxItems
                           };
            }
        }
    }


    [InstalledProductRegistration(false, "#110", "#112", "1.0")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid("e79bade7-6755-466f-9788-3d8243bd1005")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class MailExpertPackage : ComponentVsPackageBase
    {
        public MailExpertPackage()
            : base(TargetFramework.Net_2)
        {
        }

        /// <summary>
        /// Items from all four assemblies share the "ComponentPro Mail" tab. Install stops at the
        /// first assembly that fails to load.
        /// </summary>
        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                return new List<AssemblyToolboxItems>()
                           {
                               MailPackage.MailToolboxItems, BounceInspectorPackage.BounceInspectorToolboxItems,
                               EmailValidatorPackage.EmailValidatorToolboxItems,
                               TemplateEnginePackage.TemplateEngineToolboxItems
                           };
            }
        }
    }

    /// <summary>
    /// The largest suite, found through the UltimateNetworkExpertNet key.
    /// </summary>
    [InstalledProductRegistration(false, "#110", "#112", "1.0")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid("e79bade7-6755-466f-9788-3d8243bd1004")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class NetworkExpertPackage : ComponentVsPackageBase
    {
        public NetworkExpertPackage()
            : base(TargetFramework.Net_2)
        {
        }

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                // Assemblies load in list order, and a missing one stops the install of all later
                // entries. Every type that loads still goes on the tab named in its own entry.
                return new List<AssemblyToolboxItems>
                           {

                               BounceInspectorPackage.BounceInspectorToolboxItems,
                               EmailValidatorPackage.EmailValidatorToolboxItems,
                               FtpPackage.FtpToolboxItems, 
                               MailPackage.MailToolboxItems, 

                               NetkitPackage.DnsToolboxItems,
                               NetkitPackage.IPLookupToolboxItems,
                               NetkitPackage.ProxyToolboxItems,
                               NetkitPackage.TimeToolboxItems,
                               NetkitPackage.TraceRouteToolboxItems,
                               NetkitPackage.WhoIsToolboxItems, 

                               SftpPackage.SftpToolboxItems, 
                               TemplateEnginePackage.TemplateEngineToolboxItems, 
                               TerminalPackage.TerminalToolboxItems, 
                               ZipPackage.ZipToolboxItems
                    };
            }
        }
    }
}
