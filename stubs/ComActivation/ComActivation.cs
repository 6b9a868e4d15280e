// Stand-in for Windows' COM activation by ProgID (Type.GetTypeFromProgID), which Mono does not
// offer ("Unmanaged activation is not supported"). It reads the registration that a managed COM
// server writes, HKEY_CLASSES_ROOT\<ProgID>\CLSID and CLSID\{clsid}\InprocServer32 with its Class
// and CodeBase values, from the registry and loads that class; like GetTypeFromProgID it gives
// null for a ProgID that is not registered. The stand-in Visual Studio (stubs/VisualStudio,
// "devenv /setup") registers its DTE this way.
using System;
using System.Reflection;
using Microsoft.Win32;

static class ComActivation
{
	public static Type GetTypeFromProgID(string progID)
	{
		using (RegistryKey progIdKey = Registry.ClassesRoot.OpenSubKey(progID + @"\CLSID"))
		{
			if (progIdKey == null)
				return null;
			using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + progIdKey.GetValue(null) + @"\InprocServer32"))
			{
				if (server == null)
					return null;
				return Assembly.LoadFrom(new Uri((string)server.GetValue("CodeBase")).LocalPath).GetType((string)server.GetValue("Class"), true);
			}
		}
	}
}
