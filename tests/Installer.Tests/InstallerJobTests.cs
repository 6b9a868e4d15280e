using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Installer.Tests
{
	/// <summary>
	/// Program 143 run as a user runs it, under xvfb-run, against the stand-in Visual Studio (its
	/// DTE registered by ProgID in a registry of the test's own) and the stand-in Help Viewer
	/// tools, on a copy of the built product folder.
	/// </summary>
	public class InstallerJobTests : IDisposable
	{
		static readonly string BuildFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
		static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name;

		readonly string root = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
		readonly string product;

		public InstallerJobTests()
		{
			product = Path.Combine(root, "Product");
			string built = Output("build/Installer", "Product");
			foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(product, file.Substring(built.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			Run("mono", Output("stubs/VisualStudio", "devenv.exe"), "/setup");
		}

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		static string Output(string project, string name)
		{
			return Path.Combine(BuildFolder, project, "bin", Configuration, "net48", name);
		}

		ProcessStartInfo Start(string program, IEnumerable<string> args)
		{
			ProcessStartInfo start = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
			start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(root, "data");
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			start.EnvironmentVariables["programfiles"] = Output("stubs/HelpViewer", "ProgramFiles");
			return start;
		}

		void Run(string program, params string[] args)
		{
			using (Process process = Process.Start(Start(program, args)))
			{
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
			}
		}

		/// <summary>
		/// Runs program 143 in a session of its own (setsid), so that the whole run, xvfb-run, Xvfb
		/// and mono, can be ended if it does not end by itself.
		/// </summary>
		void Installer(params string[] args)
		{
			using (Process process = Process.Start(Start("setsid", new[] { "xvfb-run", "-a", "mono", Output("build/Installer", "Installer.exe") }.Concat(args).Concat(new[] { "/installdir", product }))))
			{
				if (process.WaitForExit(20000))
				{
					Assert.Equal(0, process.ExitCode);
					return;
				}
				using (Process kill = Process.Start("sh", "-c \"kill -TERM -" + process.Id + "\""))
					kill.WaitForExit();
				process.WaitForExit();
			}
		}

		/// <summary>The stand-in toolbox of a Visual Studio version: each tab's item names.</summary>
		Dictionary<string, string[]> Toolbox(string version)
		{
			string path = Path.Combine(root, "data", "VisualStudio", version, "Toolbox.txt");
			return File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(f => f[0], f => f.Skip(1).Select(i => i.Split('|')[0]).ToArray());
		}

		string Catalog(string name)
		{
			return File.ReadAllText(Path.Combine(root, "data", "HelpLibrary", name + ".txt"));
		}

		[Fact]
		public void InstallsTheConfiguredControlsOnEachVersionsToolboxThenRemovesThem()
		{
			Installer("/installtoolboxes", "/vstoolboxes", "2010,2015");

			foreach (string version in new[] { "10.0", "14.0" })
			{
				Dictionary<string, string[]> tabs = Toolbox(version);
				Assert.Equal(new[] { "Pointer", "Tar", "Tgz" }, tabs["ComponentPro Compression"]);
				Assert.Equal(new[] { "Pointer", "DnsClient" }, tabs["ComponentPro Network"]);
			}
			string log = File.ReadAllText(Path.Combine(product, "ToolboxVS.log"));
			Assert.Contains("Toolbox Installer for VS 2015 has started.", log);
			Assert.Contains(@"Bin\Net\ComponentPro.Dns.dll", log);

			Installer("/removetoolboxes", "/vstoolboxes", "2015");

			Assert.Empty(Toolbox("14.0"));
			Assert.Equal(new[] { "Pointer", "Tar", "Tgz" }, Toolbox("10.0")["ComponentPro Compression"]);
		}

		[Fact]
		public void RegistersTheHelpContentWithEachHelpViewerThenRemovesIt()
		{
			Installer("/installhelps", "/vshelps", "2010,2015");

			Assert.StartsWith("ComponentPro\tComponentPro.Zip\tComponentPro UltimateZip\t", Catalog("VS_100"));
			Assert.StartsWith("ComponentPro\tComponentPro.Zip\tComponentPro UltimateZip\t", Catalog("VisualStudio14"));

			Installer("/removehelps", "/vshelps", "2015");

			Assert.Equal("", Catalog("VisualStudio14"));
			Assert.Contains("ComponentPro.Zip", Catalog("VS_100"));
		}
	}
}
