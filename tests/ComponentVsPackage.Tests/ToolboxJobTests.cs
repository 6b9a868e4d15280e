/*
 * Runs the ToolboxExample program under mono as a child process and checks both what it prints and
 * the Install.log it writes into the product folder. Each test instance gets its own random root,
 * which Dispose deletes afterwards. Run points mono's registry and the XDG data folder into that
 * root, so install, upgrade and remove within one test see each other's state while separate tests
 * never share it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ComponentVsPackage.Tests
{
	/// <summary>
	/// The Zip product's package installs its component types on its toolbox tab and removes them,
	/// logging to Install.log in the product folder; the example plays Visual Studio's part, with
	/// its own registry and toolbox folders.
	/// </summary>
	public class ToolboxJobTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "vspackage-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			Directory.Delete(root, true);
		}

		string Run(params string[] args)
		{
			// The executable path is quoted so a base directory with spaces stays one argument,
			// but args are joined with single spaces unquoted, so each argument must be free of
			// spaces.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ToolboxExample.exe") + "\" " + string.Join(" ", args))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
			start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(root, "data");
			// MONO_IOMAP=all lets mono resolve the Windows-style, backslashed and case-mismatched
			// paths the example uses.
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process process = Process.Start(start))
			{
				// Output is read to the end before WaitForExit so a full pipe cannot stall the
				// child while the parent waits.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				// The captured output is the assertion message, so a nonzero exit shows what the
				// example printed.
				Assert.True(process.ExitCode == 0, output);
				return output;
			}
		}

		[Fact]
		public void InstallsTheProductsComponentsOnItsTabThenRemovesThem()
		{
			string product = Path.Combine(root, "UltimateZip");
			string bin = Path.Combine(product, "bin", "Net");
			Directory.CreateDirectory(bin);
			// Copies every ComponentPro.*.dll beside the test into bin/Net, the folder the example
			// loads the product's assemblies from.
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "ComponentPro.*.dll"))
				File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));

			string installed = Run("install", "Zip", product);
			Assert.Contains("[ComponentPro Compression]", installed);
			Assert.Contains("Tar  (ComponentPro.Compression.Tar, ComponentPro.Zip)", installed);
			Assert.Contains("Tgz  (ComponentPro.Compression.Tgz, ComponentPro.Zip)", installed);

			string log = File.ReadAllText(Path.Combine(product, "Install.log"));
			Assert.Contains("Toolbox initialized", log);
			Assert.Contains("Installing toolbox item Tar to ComponentPro Compression", log);
			Assert.Contains("Installation completed successfully.", log);

			// An upgrade removes the items before it installs them again, so none is listed twice.
			string upgraded = Run("upgrade", "Zip", product);
			// Identical listings show the upgrade removed the old items first; a duplicated item
			// would make the outputs differ.
			Assert.Equal(installed, upgraded);
			Assert.Contains("Toolbox upgraded.", File.ReadAllText(Path.Combine(product, "Install.log")));

			string removed = Run("remove", "Zip", product);
			Assert.DoesNotContain("ComponentPro.Compression.Tar", removed);
			// After removal the product's items are gone but the tab still lists Pointer, so the
			// output is checked for content rather than emptiness.
			Assert.Contains("Pointer", removed);
			Assert.Contains("Removal completed successfully.", File.ReadAllText(Path.Combine(product, "Install.log")));
		}

		[Fact]
		public void AProductAssemblyThatDoesNotLoadIsLoggedAndNothingIsAdded()
		{
			string product = Path.Combine(root, "UltimateZip");
			// bin/Net exists but holds no assemblies, so loading the component assembly throws
			// FileNotFoundException, which is logged instead of the success line.
			Directory.CreateDirectory(Path.Combine(product, "bin", "Net"));

			string installed = Run("install", "Zip", product);

			Assert.DoesNotContain("[ComponentPro Compression]", installed);
			string log = File.ReadAllText(Path.Combine(product, "Install.log"));
			Assert.Contains("System.IO.FileNotFoundException", log);
			Assert.DoesNotContain("Installation completed successfully.", log);
		}

		[Fact]
		public void TheAboutBoxShowsTheRegisteredResourceStringsAndTheProductInfo()
		{
			// Created although no product folder is needed, because Dispose deletes root and
			// Directory.Delete throws on a missing directory.
			Directory.CreateDirectory(root);
			string about = Run("about", "Zip");
			Assert.Contains("ComponentPro Controls 1.2", about);
			Assert.Contains("ComponentPro Controls: installs the ComponentPro components into the Visual Studio toolbox.", about);
			Assert.Contains("About box: ComponentPro Controls, product ID 1.2", about);
		}
	}
}
