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
    [Guid("e79bade7-6755-466f-9788-3d8243bd0007")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class EmailValidatorPackage : ComponentVsPackageBase
    {
        public EmailValidatorPackage()
            : base(TargetFramework.Net_2)
        {
        }

        #region Toolbox Items

        /// <summary>
        /// Assembly file name without .dll. It maps the Toolbox tab "ComponentPro Mail" to the
        /// listed type name, shared with the mail products.
        /// </summary>
        internal static AssemblyToolboxItems EmailValidatorToolboxItems = new AssemblyToolboxItems("ComponentPro.EmailValidator", new Dictionary<string, string>	        	        
        {
        	{"ComponentPro Mail", "ComponentPro.Net.EmailValidator"}
        });

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                // A new list on every call, holding only this product's assembly. The root folder
                // comes from the UltimateEmailValidatorNet key.
                return new List<AssemblyToolboxItems>()
                           {
                               EmailValidatorToolboxItems
                           };
            }
        }

        #endregion


    }
}
