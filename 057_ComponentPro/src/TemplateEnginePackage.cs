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
    [Guid("e79bade7-6755-466f-9788-3d8243bd0003")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class TemplateEnginePackage : ComponentVsPackageBase
    {
        public TemplateEnginePackage()
            : base(TargetFramework.Net_2)
        {
        }

        #region Toolbox Items

        /// <summary>
        /// The assembly name and the type name are the same string here, and the item goes on the
        /// "ComponentPro Mail" tab.
        /// </summary>
        internal static AssemblyToolboxItems TemplateEngineToolboxItems = new AssemblyToolboxItems("ComponentPro.TemplateEngine", new Dictionary<string, string>
        {
        	{"ComponentPro Mail", "ComponentPro.TemplateEngine"}
        });

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                // A new list on every call. The root folder comes from the
                // UltimateTemplateEngineNet key. Mail and network expert packages reuse this
                // entry.
                return new List<AssemblyToolboxItems>()
                           {
                               TemplateEngineToolboxItems
                    };
            }
        }

        #endregion

    }
}
