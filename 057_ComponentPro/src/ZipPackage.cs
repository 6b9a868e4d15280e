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
    [Guid("a79bade7-6755-466f-9788-3d8243bd000e")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class ZipPackage : ComponentVsPackageBase
    {
        public ZipPackage()
            : base(TargetFramework.Net_2)
        {
        }


        #region Toolbox Items

        /// <summary>
        /// Five compression types come from one assembly and go on the "ComponentPro Compression"
        /// tab. A type that is not found is only logged and skipped.
        /// </summary>
        internal static AssemblyToolboxItems ZipToolboxItems = new AssemblyToolboxItems("ComponentPro.Zip", new Dictionary<string, string>	
        {
        	{"ComponentPro Compression", "ComponentPro.Compression.Zip,ComponentPro.Compression.Gzip,ComponentPro.Compression.Tar,ComponentPro.Compression.Tgz,ComponentPro.Compression.RealTimeZip"}
        });

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                // A new list on every call. The root folder comes from the UltimateZipNet key.
                // NetworkExpertPackage reuses this entry.
                return new List<AssemblyToolboxItems>()
                           {
                               ZipToolboxItems
                           };
            }
        }

        #endregion
    }
}
