/*
 * Installs and removes Visual Studio toolbox items for a package whose subclass supplies the list
 * of assemblies and type names. Initialize first finds the product root folder in the registry and
 * then hooks the toolbox events. On first initialization the items are installed; on an upgrade
 * they are removed and then installed again. Each named assembly is loaded from
 * root\bin\<BinFolderName>, each listed type becomes a ToolboxItem, and that item is added under
 * its tab name. Progress and errors go to an Install.log file, and install and remove catch and
 * log their own failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;

namespace ComponentPro
{
	/// <summary>
	/// Selects the bin subfolder that toolbox assemblies are loaded from; BinFolderName maps each
	/// value to a folder name.
	/// </summary>
	public enum TargetFramework { Net_2, Net_4, Net_5 };

	/// <summary>Base class for accessing ComponentPro in VS.</summary>
	public abstract partial class ComponentVsPackageBase : Package
	{
		/// <summary>
		/// Only the framework is stored here; the root folder and the toolbox service are resolved
		/// later, in Initialize and on first use.
		/// </summary>
		public ComponentVsPackageBase(TargetFramework framework = TargetFramework.Net_4)
		{
			_framework = framework;
		}

		protected override void Initialize()
		{
			// Runs before the first Log call so that log lines go to the root folder's Install.log
			// once the root is known, rather than to the temp folder.
			DetermineRootPath();

			Log(LogLevel.Info, "Toolbox", "Initializing...");
			base.Initialize();
			base.ToolboxInitialized += delegate
			{
				Log(LogLevel.Info, "Toolbox", "Toolbox initialized");
				InstallToolboxItems();
			};
			// An upgrade removes the current list of items and then adds it back, so each item
			// ends up re-added under the tab it is listed under now.
			base.ToolboxUpgraded += delegate
			{
				Log(LogLevel.Info, "Toolbox", "Toolbox upgraded.");
				RemoveToolboxItems();
				InstallToolboxItems();
			};
		}

		/// <summary>
		/// Writes the exception's full text, including its stack trace, at error level.
		/// </summary>
		protected void Log(string category, Exception error)
		{
			Log(LogLevel.Error, category, error.ToString());
		}

		/// <summary>
		/// The message is used as a format string with args, e.g. ("Loading {0}", path). Each call
		/// appends one line and then closes the file again. The level is not written to the line.
		/// Any I/O or formatting error is swallowed so that logging can never stop an install.
		/// </summary>
		protected void Log(LogLevel level, string category, string message, params object[] args)
		{
			try
			{
				// Falls back to the temp folder while _rootFolderPath is null, which is the case
				// before DetermineRootPath and when no registry key was found.
				using (StreamWriter writer = new StreamWriter((_rootFolderPath ?? Path.GetTempPath()) + "\\Install.log", true))
					writer.WriteLine("[{0:MM/dd/yy H:mm:ss zzz} - {1}] {2}", DateTime.Now, category, string.Format(message, args));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gives the folder under root\bin that LoadAssembly reads from: Net_2 gives Net2_0, Net_4
		/// gives Net, and Net_5 gives Net5. It is virtual, so a subclass can point to another
		/// folder.
		/// </summary>
		public virtual string BinFolderName
		{
			get
			{
				switch (_framework)
				{
					case TargetFramework.Net_2: return "Net2_0";
					case TargetFramework.Net_4: return "Net";
					case TargetFramework.Net_5: return "Net5";

					default:
					throw new ArgumentOutOfRangeException();
				}

			}
		}

		/// <summary>
		/// Builds the product name from the runtime type name, e.g. ZipPackage gives UltimateZip.
		/// It looks for the key ...AssemblyFolders\UltimateZipNet, then for ...\UltimateZip-ProNet.
		/// When neither key exists, _rootFolderPath stays null.
		/// </summary>
		void DetermineRootPath()
		{
			string productFolder = "Ultimate" + GetType().Name.Replace("Package", "");

			//x64 system
			string keyPath = string.Format(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\{0}Net", productFolder);
			RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
			if (key == null)
			{
				//x64 system
				keyPath = string.Format(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\{0}Net", productFolder + "-Pro");
				key = Registry.LocalMachine.OpenSubKey(keyPath);
				if (key == null)
				{
					Log(LogLevel.Error, "Toolbox", "Neither '{0}' or '{1}' found.",
						string.Format(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\{0}Net", productFolder),
						string.Format(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework\AssemblyFolders\{0}Net", productFolder + "-Pro"));
					return;
				}
			}
			// Reads the key's default value, which is expected to be an assembly folder path.
			_rootFolderPath = (string)key.GetValue(null);
			if (!string.IsNullOrEmpty(_rootFolderPath))
			{
				// binBinFolderName => RootFolder
				_rootFolderPath = Path.GetDirectoryName(Path.GetDirectoryName(_rootFolderPath));

				// A missing folder is only logged; the path is still kept and used.
				if (!Directory.Exists(_rootFolderPath))
					Log(LogLevel.Error, "Toolbox", "Root folder path '{0}' not found.", _rootFolderPath);
			}
			else
			{
				Log(LogLevel.Error, "Toolbox", "Key 'LocalMachine\\{0}' does not contain an assembly folder.", keyPath);
			}
		}

        /// <summary>
        /// Looks the service up lazily. A null result is not cached, so each later access asks
        /// GetService again.
        /// </summary>
        public IToolboxService VsToolboxService
        {
            get
            {
                if (_toolboxService == null)
                {
					_toolboxService = (IToolboxService)GetService(typeof(IToolboxService));
					if (_toolboxService == null)
						Log(LogLevel.Error, "Toolbox", "No ToolboxService found");
                }
                return _toolboxService;
			}
		}

		/// <summary>
		/// Turns the code base URI of this assembly into a local folder path, unescaping characters
		/// such as %20 in the process.
		/// </summary>
		protected static string GetCurrentAssemblyPath()
		{
			System.Uri u = new System.Uri(typeof(ComponentVsPackageBase).Assembly.CodeBase);
			return Path.GetDirectoryName(System.Uri.UnescapeDataString(u.AbsolutePath));
		}

		/// <summary>
		/// Builds root\bin\&lt;BinFolderName&gt;\&lt;name&gt;.dll, e.g.
		/// C:\X\bin\Net\ComponentPro.Zip.dll. A load failure propagates to the caller's catch and
		/// ends that whole install or remove.
		/// </summary>
		Assembly LoadAssembly(string assemblyName)
		{
			string binFolderPath = _rootFolderPath + "\\bin\\" + BinFolderName + "\\" + assemblyName + ".dll";
			Log(LogLevel.Info, "Toolbox", "Loading {0}", binFolderPath);
			return Assembly.LoadFrom(binFolderPath);
		}

		/// <summary>
		/// Flattens the entries into (tab, item) pairs in input order. Types that are missing, or
		/// that yield no ToolboxItem, are logged and skipped rather than failing the run.
		/// </summary>
		List<KeyValuePair<string, ToolboxItem>> EnumerateToolboxItems(List<AssemblyToolboxItems> toolboxItems)
		{
			List<KeyValuePair<string, ToolboxItem>> toolboxItemList = new List<KeyValuePair<string, ToolboxItem>>();

			foreach (AssemblyToolboxItems assemblyToolboxItems in toolboxItems)
			{
				// Load assembly
				string assemblyName = assemblyToolboxItems.Assembly;
				Assembly toolboxAsm = LoadAssembly(assemblyName);
				Log(LogLevel.Info, "Toolbox", " Found assembly {0}", assemblyName);

				foreach (KeyValuePair<string, string> toolboxItemKeyVal in assemblyToolboxItems.ToolboxItems)
				{
					string tabName = toolboxItemKeyVal.Key;
					// Splits on commas only, with no trimming, e.g.
					// "ComponentPro.Net.Sftp,ComponentPro.Net.Scp" gives two type names. Names
					// must therefore have no spaces around the commas.
					string[] toolboxTypeNameList = toolboxItemKeyVal.Value.Split(',');
					foreach (string toolboxTypeName in toolboxTypeNameList)
					{
						// Load toolbox item from the toolbox assembly
						Type toolboxType = toolboxAsm.GetType(toolboxTypeName);
						if (toolboxType == null)
						{
							Log(LogLevel.Info, "Toolbox", "  Toolbox item type {0} not found in {1}", toolboxTypeName, assemblyName);
							continue;
						}

						// Builds the item from the type's toolbox metadata and gives null for a
						// type that is not offered as a toolbox item.
						ToolboxItem toolboxItem = ToolboxService.GetToolboxItem(toolboxType);
						if (toolboxItem == null)
						{
							Log(LogLevel.Info, "Toolbox", "  Toolbox item {0} not found in {1}", toolboxTypeName, assemblyName);
							continue;
						}

						Log(LogLevel.Info, "Toolbox", "  Found toolbox item {0}", toolboxTypeName);
						toolboxItemList.Add(new KeyValuePair<string, ToolboxItem>(tabName, toolboxItem));
					}
				}
			}

			return toolboxItemList;
		}

		/// <summary>
		/// The whole list is enumerated before anything is added. An assembly that fails to load
		/// therefore stops the run before any item reaches the toolbox.
		/// </summary>
		public virtual void InstallToolboxItems()
		{
			try
			{
				List<AssemblyToolboxItems> toolboxItems = ToolboxItems;

				Log(LogLevel.Info, "Toolbox", "Begin installing {0} VS toolbox items. {1} assemblie(s) found.", GetType().Name, toolboxItems.Count);

				List<KeyValuePair<string, ToolboxItem>> toolboxItemList = EnumerateToolboxItems(toolboxItems);
				foreach (KeyValuePair<string, ToolboxItem> toolboxItemKeyValue in toolboxItemList)
				{
					Log(LogLevel.Info, "Toolbox", "   Installing toolbox item {0} to {1}", toolboxItemKeyValue.Value.DisplayName, toolboxItemKeyValue.Key);
					// Without a toolbox service the items are still logged, but nothing is added.
					if (VsToolboxService != null)
					{
						// Removes any existing copy before adding the item, so that repeated
						// installs do not leave duplicates. Errors are ignored so that an item
						// that is not yet present does not block the add.
						try
						{
							VsToolboxService.RemoveToolboxItem(toolboxItemKeyValue.Value);
						}
						catch { }

						VsToolboxService.AddToolboxItem(toolboxItemKeyValue.Value, toolboxItemKeyValue.Key);
					}
				}

				Log(LogLevel.Info, "Toolbox", "Installation completed successfully.");
			}
			catch (Exception err)
			{
				Log("Toolbox", err);
			}
		}

		/// <summary>
		/// Enumerates the same list that install uses, so it removes only the items that are
		/// currently listed. Unlike install, a single failed removal ends the loop for all the
		/// items after it.
		/// </summary>
		public virtual void RemoveToolboxItems()
		{
			Log(LogLevel.Info, "Toolbox", "Begin removing {0} VS toolbox items", GetType().Name);

			try
			{
				var toolboxItemList = EnumerateToolboxItems(ToolboxItems);
				foreach (KeyValuePair<string, ToolboxItem> toolboxItemKeyValue in toolboxItemList)
				{
					Log(LogLevel.Info, "Toolbox", "   Removing toolbox item {0} from {1}", toolboxItemKeyValue.Value.DisplayName, toolboxItemKeyValue.Key);
					if (VsToolboxService != null)
						VsToolboxService.RemoveToolboxItem(toolboxItemKeyValue.Value);
				}

				Log(LogLevel.Info, "Toolbox", "Removal completed successfully.");
			}
			catch (Exception err)
			{
				Log("Toolbox", err);
			}
		}

		/// <summary>
		/// Cached toolbox service; it stays null until VsToolboxService finds one.
		/// </summary>
		IToolboxService _toolboxService;
		TargetFramework _framework;
		/// <summary>
		/// Null until DetermineRootPath reads a registry value; it decides both the log location
		/// and the assembly paths.
		/// </summary>
		string _rootFolderPath;

	    /// <summary>
	    /// Each subclass builds a new list on each read. It is read once per install and once per
	    /// remove.
	    /// </summary>
	    protected abstract List<AssemblyToolboxItems> ToolboxItems { get; }
	}
}
