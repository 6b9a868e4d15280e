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
    [Guid("a79bade7-6755-466f-9788-3d8243bd0006")]
    [ProvideToolboxItems(1)]
    [ProvideLoadKey("Standard", "1.0", "ComponentVsPackage", "ComponentPro", 1)]
    public sealed class NetkitPackage : ComponentVsPackageBase
    {
        public NetkitPackage()
            : base(TargetFramework.Net_2)
        {
        }

        #region Toolbox Items

        /// <summary>
        /// Each entry names a separate assembly, and all of them place items on the one
        /// "ComponentPro Network" tab.
        /// </summary>
        internal static AssemblyToolboxItems DnsToolboxItems = new AssemblyToolboxItems("ComponentPro.Dns", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.DnsClient"}
        });

        internal static AssemblyToolboxItems TraceRouteToolboxItems = new AssemblyToolboxItems("ComponentPro.TraceRoute", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.TraceRouteClient,ComponentPro.Net.IcmpClient"}
        });

        internal static AssemblyToolboxItems WhoIsToolboxItems = new AssemblyToolboxItems("ComponentPro.WhoIs", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.WhoIsClient"}
        });

        internal static AssemblyToolboxItems IPLookupToolboxItems = new AssemblyToolboxItems("ComponentPro.IPLookup", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.IPLookup"}
        });

        internal static AssemblyToolboxItems TimeToolboxItems = new AssemblyToolboxItems("ComponentPro.Time", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.NtpTimeClient,ComponentPro.Net.DaytimeClient,ComponentPro.Net.TimeClient"}
        });

        /// <summary>
        /// This entry loads ComponentPro.Network.dll. Its file name does not follow the entry's
        /// field name.
        /// </summary>
        internal static AssemblyToolboxItems ProxyToolboxItems = new AssemblyToolboxItems("ComponentPro.Network", new Dictionary<string, string>	
        {
        	{"ComponentPro Network", "ComponentPro.Net.ProxyClient"}
        });

        protected override List<AssemblyToolboxItems> ToolboxItems
        {
            get
            {
                // Every one of these assemblies must sit in the same bin folder. The first one
                // that fails to load stops the install of all later ones. The root folder comes
                // from the UltimateNetkitNet key.
                return new List<AssemblyToolboxItems>()
                           {
                               DnsToolboxItems, TraceRouteToolboxItems, WhoIsToolboxItems,
                               IPLookupToolboxItems, TimeToolboxItems, ProxyToolboxItems
                    };
            }
        }

        #endregion


    }
}
