/*
 * Defines two sealed Visual Studio packages that both pass TargetFramework.Net_4 to a shared base
 * class and supply their toolbox entries through the overridden ToolboxItems property. Each
 * package keeps one static AssemblyToolboxItems, built once when the class is initialized, and
 * hands it to the base inside a fresh one-element list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;

namespace ComponentPro
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.2")]
    [Guid("e79bade7-6755-466f-9788-3d8243bd0003")]
    [ProvideToolboxItems(2)]
    public sealed class TemplateEnginePackage : ComponentVsPackageBase
    {
        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            // A new list is built on every read, but it always wraps the same static instance.
            get { return new List<AssemblyToolboxItems> { TemplateEngineToolboxItems }; }
        }

        public TemplateEnginePackage()
            : base(TargetFramework.Net_4)
        {
        }

        /// <summary>
        /// Being static and internal, this instance can be reached from elsewhere in the assembly
        /// without creating a package.
        /// </summary>
        internal static AssemblyToolboxItems TemplateEngineToolboxItems =
            new AssemblyToolboxItems("ComponentPro.TemplateEngine",
                                     new Dictionary<string, string>
                                         {
                                             { "ComponentPro Mail", "ComponentPro.TemplateEngine" }
                                         }
                );
    }

    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.2")]
    [Guid("e79bade7-6755-466f-9788-3d8243bd0001")]
    [ProvideToolboxItems(2)]
    public sealed class FtpPackage : ComponentVsPackageBase
    {
        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get { return new List<AssemblyToolboxItems> { FtpToolboxItems }; }
        }

        public FtpPackage()
            : base(TargetFramework.Net_4)
        {
        }

        /// <summary>
        /// Pairs an assembly name with a one-entry dictionary, both passed to the constructor
        /// exactly as written.
        /// </summary>
        internal static AssemblyToolboxItems FtpToolboxItems =
            new AssemblyToolboxItems("ComponentPro.Ftp",
                                     new Dictionary<string, string>
                                         {
                                             { "ComponentPro File Transfer", "ComponentPro.Net.Ftp" }
                                         }
                );
    }
}
