// Plays the host's part for the toolbox package: it registers the product folder where the
// package looks for it, creates the product's package, sites it, hands it the toolbox service of
// the stand-in Visual Studio and raises the toolbox events that install or remove its items.
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Reflection;
using Microsoft.Win32;
using VisualStudioStandIn;

namespace ToolboxExample
{
	static class Program
	{
		const string VisualStudioVersion = "15.0";

		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0] == "show")
			{
				ToolboxStore.Open(VisualStudioVersion).Write(Console.Out);
				return 0;
			}
			if (args.Length != 3 || (args[0] != "install" && args[0] != "remove"))
			{
				Console.WriteLine("usage: ToolboxExample (install | remove) <Product, e.g. Zip> <product folder holding bin/Net/ComponentPro.<Product>.dll>");
				Console.WriteLine("       ToolboxExample show");
				return 1;
			}

			// The product's setup registers its bin folder under AssemblyFolders; the package finds
			// its root folder there.
			string product = args[1];
			string binFolder = Path.Combine(Path.GetFullPath(args[2]), "bin", "Net");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\Ultimate" + product + "Net"))
				key.SetValue(null, binFolder);
			// Visual Studio resolves the references of a product's assemblies from its assembly folder.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				string path = Path.Combine(binFolder, new AssemblyName(e.Name).Name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};

			Type packageType = typeof(ComponentPro.AssemblyToolboxItems).Assembly.GetType("ComponentPro." + product + "Package", true);
			ComponentPro.ComponentVsPackageBase package = (ComponentPro.ComponentVsPackageBase)Activator.CreateInstance(packageType);
			((IServiceContainer)package).AddService(typeof(IToolboxService), new VisualStudioStandIn.ToolboxService(VisualStudioVersion));
			// Visual Studio sites the package (IVsPackage.SetSite), which initializes it; the MPF's
			// SetSite needs WPF's dispatcher, which Mono lacks, so the host calls Initialize itself.
			typeof(Package).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(package, null);

			if (args[0] == "install")
				((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
			else
				package.RemoveToolboxItems();

			ToolboxStore.Open(VisualStudioVersion).Write(Console.Out);
			return 0;
		}

		/// <summary>The host's service provider: the stand-in shell offers no services of its own.</summary>
		sealed class ServiceProvider : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
		{
			public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
			{
				ppvObject = IntPtr.Zero;
				return VSConstants.E_NOINTERFACE;
			}
		}
	}
}
