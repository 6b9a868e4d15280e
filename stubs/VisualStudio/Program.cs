// Stand-in for Visual Studio's program (devenv): "/setup" registers the automation object of each
// version under its ProgID, as a managed COM server is registered (HKEY_CLASSES_ROOT\<ProgID>\CLSID
// and CLSID\{clsid}\InprocServer32 with its Class and CodeBase); "/toolbox <version>" shows that
// version's toolbox. The class registered for a version is the Dte of that version below.
using System;
using System.Reflection;
using Microsoft.Win32;

namespace VisualStudioStandIn
{
	public sealed class Dte8 : Dte { public Dte8() : base("8.0") { } }
	public sealed class Dte9 : Dte { public Dte9() : base("9.0") { } }
	public sealed class Dte10 : Dte { public Dte10() : base("10.0") { } }
	public sealed class Dte11 : Dte { public Dte11() : base("11.0") { } }
	public sealed class Dte12 : Dte { public Dte12() : base("12.0") { } }
	public sealed class Dte14 : Dte { public Dte14() : base("14.0") { } }

	static class Program
	{
		static readonly Type[] DteClasses = { typeof(Dte8), typeof(Dte9), typeof(Dte10), typeof(Dte11), typeof(Dte12), typeof(Dte14) };

		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0] == "/setup")
			{
				foreach (Type type in DteClasses)
					Register(type);
				return 0;
			}
			if (args.Length == 2 && args[0] == "/toolbox")
			{
				ToolboxStore.Open(args[1]).Write(Console.Out);
				return 0;
			}
			Console.WriteLine("usage: devenv /setup | /toolbox <version, e.g. 14.0>");
			return 1;
		}

		static void Register(Type type)
		{
			string version = ((EnvDTE.DTE)Activator.CreateInstance(type)).Version;
			string progId = "VisualStudio.DTE." + version;
			// One class id a version, made from the ProgID.
			string clsid = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(progId))).ToString("B");
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + @"\CLSID"))
				key.SetValue(null, clsid);
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
			{
				key.SetValue(null, "mscoree.dll");
				key.SetValue("Class", type.FullName);
				key.SetValue("Assembly", type.Assembly.FullName);
				key.SetValue("CodeBase", new Uri(type.Assembly.Location).AbsoluteUri);
			}
			Console.WriteLine("Registered {0} as {1} ({2})", progId, type.FullName, clsid);
		}
	}
}
