// Plays the host's part for the toolbox package: it registers the product folder where the
// package looks for it, creates the product's package, initializes it, hands it the toolbox
// service of the stand-in Visual Studio and raises the toolbox events that install its items
// (toolbox initialized) or install them anew (toolbox upgraded), or has it remove them; "about"
// shows what Visual Studio's About box shows of the package.
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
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
			if (args.Length == 2 && args[0] == "about")
			{
				About(PackageType(args[1]));
				return 0;
			}
			if (args.Length != 3 || (args[0] != "install" && args[0] != "upgrade" && args[0] != "remove"))
			{
				Console.WriteLine("usage: ToolboxExample (install | upgrade | remove) <Product, e.g. Zip> <product folder holding bin/Net/ComponentPro.<Product>.dll>");
				Console.WriteLine("       ToolboxExample about <Product>");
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

			ComponentPro.ComponentVsPackageBase package = (ComponentPro.ComponentVsPackageBase)Activator.CreateInstance(PackageType(product));
			((IServiceContainer)package).AddService(typeof(IToolboxService), new VisualStudioStandIn.ToolboxService(VisualStudioVersion));
			// Visual Studio sites the package (IVsPackage.SetSite), which initializes it; the MPF's
			// SetSite needs WPF's dispatcher, which Mono lacks, so the host calls Initialize itself.
			typeof(Package).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(package, null);

			if (args[0] == "install")
				((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
			else if (args[0] == "upgrade")
				((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXSETUP);
			else
				package.RemoveToolboxItems();

			ToolboxStore.Open(VisualStudioVersion).Write(Console.Out);
			return 0;
		}

		static Type PackageType(string product)
		{
			return typeof(ComponentPro.AssemblyToolboxItems).Assembly.GetType("ComponentPro." + product + "Package", true);
		}

		/// <summary>
		/// The product's registration names its name and details by resource ids (#110, #112) of
		/// the package's VSPackage resources; the About box asks the package itself for the rest.
		/// </summary>
		static void About(Type packageType)
		{
			InstalledProductRegistrationAttribute registration = (InstalledProductRegistrationAttribute)packageType.GetCustomAttributes(typeof(InstalledProductRegistrationAttribute), false)[0];
			ResourceManager resources = new ResourceManager("VSPackage", packageType.Assembly);
			Console.WriteLine("{0} {1}", resources.GetString(registration.ProductName.TrimStart('#')), registration.ProductId);
			Console.WriteLine(resources.GetString(registration.ProductDetails.TrimStart('#')));

			IVsInstalledProduct product = (IVsInstalledProduct)Activator.CreateInstance(packageType);
			string name, details, id;
			product.OfficialName(out name);
			product.ProductID(out id);
			product.ProductDetails(out details);
			Console.WriteLine("About box: {0}, product ID {1}", name, id);
			Console.WriteLine(details);
		}
	}
}
