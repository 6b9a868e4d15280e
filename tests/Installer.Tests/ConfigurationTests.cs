/*
 * Exercises the installer's reading of ToolboxData.config, its command-line parsing, and the
 * mapping from a Visual Studio version to its DTE ProgID, display name and assembly folder. Each
 * instance works in its own temp folder, created in the constructor and deleted in Dispose. Load
 * writes the config there and reads it with that folder as the install directory, and the loader's
 * errors go to ToolboxVS.log in the same folder, which Log reads. Host constructs the non-public
 * ToolBoxInstaller by reflection and reads three of its private fields.
 */
using System;
using System.IO;
using System.Reflection;
using ComponentPro;
using Xunit;

namespace Installer.Tests
{
	/// <summary>
	/// ToolboxData.config, the command line, and which Visual Studio and which assembly folder
	/// each toolbox version maps to. Paths are Windows paths: the tests run with MONO_IOMAP=all,
	/// as .ci/run sets it.
	/// </summary>
	public class ConfigurationTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "installer-config-" + Guid.NewGuid().ToString("N"));

		public ConfigurationTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		Configuration Load(string xml)
		{
			File.WriteAllText(Path.Combine(dir, "ToolboxData.config"), xml);
			// Returns null when the file is invalid, and the reason is written to the log.
			return Configuration.Load(dir, Path.Combine(dir, "ToolboxData.config"));
		}

		string Log()
		{
			return File.ReadAllText(Path.Combine(dir, "ToolboxVS.log"));
		}

		[Fact]
		public void ReadsEachComponentsControlsAssemblyPathAndTab()
		{
			// Controls may be separated by commas, semicolons or spaces, so "Zip,Gzip;Tar Tgz"
			// yields four names; assemblypath keeps its backslashes as written.
			Configuration config = Load("<components><component controls='Zip,Gzip;Tar Tgz' assembly='ComponentPro.Zip' assemblypath='ComponentPro.Zip.dll' tabname='ComponentPro Compression' />" +
				"<component controls='DnsClient' assembly='ComponentPro.Dns' assemblypath='Dns\\ComponentPro.Dns.dll' tabname='ComponentPro Network' /></components>");

			Assert.Equal(2, config.categories.Count);
			Category zip = (Category)config.categories[0];
			Assert.Equal(new[] { "Zip", "Gzip", "Tar", "Tgz" }, zip.controls);
			Assert.Equal("ComponentPro.Zip", zip.assembly);
			Assert.Equal("ComponentPro.Zip.dll", zip.assemblyPath);
			Assert.Equal("ComponentPro Compression", zip.tabName);
			Assert.Equal("Dns\\ComponentPro.Dns.dll", ((Category)config.categories[1]).assemblyPath);
			Assert.Equal(dir, config.installDir);
		}

		[Fact]
		public void AComponentMissingAnAttributeOrAnUnreadableFileRejectsTheWholeConfiguration()
		{
			// One component lacking tabname makes the whole load return null, even though the
			// first component is complete.
			Assert.Null(Load("<components><component controls='Zip' assembly='ComponentPro.Zip' assemblypath='ComponentPro.Zip.dll' tabname='T' />" +
				"<component controls='DnsClient' assembly='ComponentPro.Dns' assemblypath='ComponentPro.Dns.dll' /></components>"));
			Assert.Contains("CONFIGURATION - 'tabname' attribute is not specified in the config file.", Log());

			Assert.Null(Load("<components><component controls='Zip' assemblypath='ComponentPro.Zip.dll' tabname='T' /></components>"));
			Assert.Contains("CONFIGURATION - 'assembly' attribute is not specified in the config file.", Log());

			// The log accumulates across loads, so it is deleted here so that StartsWith checks
			// the entry the malformed XML writes.
			File.Delete(Path.Combine(dir, "ToolboxVS.log"));
			// Unclosed XML fails to parse, and the error is logged under the same CONFIGURATION
			// prefix instead of being thrown.
			Assert.Null(Load("<components><component controls='Zip'"));
			Assert.StartsWith("CONFIGURATION - ", Log());
		}

		[Fact]
		public void CommandLineFlagsComeInAnyOrderAndVersionsDefaultToEverySupportedOne()
		{
			// Valued flags take the next argument, while /removehelps and /installtoolboxes stand
			// alone. Tools and Help are derived below /installdir.
			InstallerParameters parameters = new InstallerParameters(new[] { "/installdir", dir, "/removehelps", "/vstoolboxes", "2010,2015", "/installtoolboxes" });

			Assert.Equal(IntegrationStatus.Install, parameters.IntegrateToolboxes);
			Assert.Equal(IntegrationStatus.Remove, parameters.IntegrateHelps);
			Assert.Equal(new[] { "2010", "2015" }, parameters.Toolboxes);
			// No /vshelps is given, so help versions default to all six supported ones.
			Assert.Equal(new[] { "2005", "2008", "2010", "2012", "2013", "2015" }, parameters.HelpVersions);
			Assert.Equal(Path.Combine(dir, "Tools"), parameters.ToolsDir);
			Assert.Equal(Path.Combine(dir, "Help"), parameters.HelpDir);

			// Listing versions with /vshelps does not request help integration, so the status
			// stays None.
			Assert.Equal(IntegrationStatus.None, new InstallerParameters(new[] { "/vshelps", "2015" }).IntegrateHelps);
		}

		static string[] Host(Configuration config, VisualStudioVersion version)
		{
			object installer = Activator.CreateInstance(typeof(ToolBoxInstaller), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null, config, version }, null);
			Func<string, string> field = name => (string)typeof(ToolBoxInstaller).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(installer);
			// Returned in a fixed order (ProgID, display name, relative assembly folder) so the
			// tests compare them positionally.
			return new[] { field("dteCandidate"), field("vsVersion"), field("relPath") };
		}

		[Fact]
		public void EachVersionMapsToItsVisualStudioAndTheNewestAssemblyFolderThatExists()
		{
			Configuration config = new Configuration { installDir = dir };
			// Only Bin\Net exists. VS 2005 and 2008 still map to Bin\Net2_0, which does not exist,
			// so a version falls back to Bin\Net2_0 when none of its newer folders is present.
			Directory.CreateDirectory(Path.Combine(dir, "Bin", "Net"));

			// ProgIDs follow the DTE major versions, from 8.0 for VS 2005 to 14.0 for VS 2015,
			// skipping 13.0, and folders end with a backslash.
			Assert.Equal(new[] { "VisualStudio.DTE.8.0", "VS 2005", @"Bin\Net2_0\" }, Host(config, VisualStudioVersion.VS2005));
			Assert.Equal(new[] { "VisualStudio.DTE.9.0", "VS 2008", @"Bin\Net2_0\" }, Host(config, VisualStudioVersion.VS2008));
			Assert.Equal(new[] { "VisualStudio.DTE.10.0", "VS 2010", @"Bin\Net\" }, Host(config, VisualStudioVersion.VS2010));
			Assert.Equal(new[] { "VisualStudio.DTE.11.0", "VS 2012", @"Bin\Net\" }, Host(config, VisualStudioVersion.VS2012));
			Assert.Equal(new[] { "VisualStudio.DTE.12.0", "VS 2013", @"Bin\Net\" }, Host(config, VisualStudioVersion.VS2013));
			Assert.Equal(new[] { "VisualStudio.DTE.14.0", "VS 2015", @"Bin\Net\" }, Host(config, VisualStudioVersion.VS2015));

			Directory.CreateDirectory(Path.Combine(dir, "Bin", "Net3_5"));
			Directory.Delete(Path.Combine(dir, "Bin", "Net"));
			// With Net3_5 present, VS 2008 moves up to it. VS 2015 does not consider Net3_5, so
			// with Net gone it falls back to Net2_0.
			Assert.Equal(@"Bin\Net3_5\", Host(config, VisualStudioVersion.VS2008)[2]);
			Assert.Equal(@"Bin\Net2_0\", Host(config, VisualStudioVersion.VS2015)[2]);
		}
	}
}
