using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using EnvDTE;
using System.Diagnostics;
using System.Collections.Generic;
using EnvDTE80;

namespace ComponentPro
{
	/// <summary>
	/// Adds or removes the configured controls in one Visual Studio version's toolbox by starting
	/// that version through COM. It also acts as the COM message filter while it does so.
	/// </summary>
	public class ToolBoxInstaller : IOleMessageFilter
	{
		private const string logFile = @"Toolbox{0}.log";

		// Class data members
		private Configuration config;
		private DTE dte;
		private string dteCandidate;
		private IProgress progress;
		private string vsVersion;
		private VisualStudioVersion version;
		private string relPath;
		private int filterProcessedCount;

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="progress">The progress reporter</param>
		/// <param name="config">The toolbox configuration</param>
		/// <param name="version">The Visual Studio version</param>
		private ToolBoxInstaller(IProgress progress, Configuration config, VisualStudioVersion version)
		{
			this.progress = progress;
			this.config = config;
			this.version = version;
			switch (version)
			{
				case VisualStudioVersion.VS2005:
					dteCandidate = "VisualStudio.DTE.8.0";
					vsVersion = "VS 2005";
					relPath = @"Bin\Net2_0\";
					break;

				case VisualStudioVersion.VS2008:
					dteCandidate = "VisualStudio.DTE.9.0";
					vsVersion = "VS 2008";

					// Assemblies are looked for in the newest framework folder that exists under
					// the install directory; otherwise the 2.0 builds are used.
					if (Directory.Exists(Path.Combine(this.config.installDir, @"Bin\Net3_5")))
						relPath = @"Bin\Net3_5\";
					else
						relPath = @"Bin\Net2_0\";

					break;

				case VisualStudioVersion.VS2010:
					dteCandidate = "VisualStudio.DTE.10.0";
					vsVersion = "VS 2010";

					if (Directory.Exists(Path.Combine(this.config.installDir, @"Bin\Net")))
						relPath = @"Bin\Net\";
					else
						relPath = @"Bin\Net2_0\";

					break;

				case VisualStudioVersion.VS2012:
					dteCandidate = "VisualStudio.DTE.11.0";
					vsVersion = "VS 2012";

					if (Directory.Exists(Path.Combine(this.config.installDir, @"Bin\Net")))
						relPath = @"Bin\Net\";
					else
						relPath = @"Bin\Net2_0\";

					break;

				case VisualStudioVersion.VS2013:
					dteCandidate = "VisualStudio.DTE.12.0";
					vsVersion = "VS 2013";

					if (Directory.Exists(Path.Combine(this.config.installDir, @"Bin\Net")))
						relPath = @"Bin\Net\";
					else
						relPath = @"Bin\Net2_0\";

					break;

				case VisualStudioVersion.VS2015:
					dteCandidate = "VisualStudio.DTE.14.0";
					vsVersion = "VS 2015";

					if (Directory.Exists(Path.Combine(this.config.installDir, @"Bin\Net")))
						relPath = @"Bin\Net\";
					else
						relPath = @"Bin\Net2_0\";

					break;
			}
		}

		/// <summary>
		/// Add to toolbox
		/// </summary>
		void AddToToolBox()
		{
			// Each tab gets one SmartToolBox, shared by every category that names the same tab.
			// All of them are disposed in finally, even if one category throws.
			SmartToolBox toolbox = null;
			Dictionary<string, SmartToolBox> DicToolBox = new Dictionary<string, SmartToolBox>();

			LogIt(string.Format(@"Toolbox Installer for {0} has started.", this.vsVersion));
			try
			{
				// Loop thru each control in the list
				for (int i = 0; i < config.categories.Count; i++)
				{
					Category cat = (Category) config.categories[i];

					// Get tool box
					if (DicToolBox.ContainsKey(cat.tabName))
					{
						toolbox = (SmartToolBox)DicToolBox[cat.tabName];
					}
					else
					{
						toolbox = new SmartToolBox(dte, cat.tabName);
						DicToolBox.Add(cat.tabName, toolbox);
					}

					// Display the progress dialog
					progress.SetStatus(string.Format("Removing {0} from the {1} toolbox...", cat.assembly, vsVersion));
					Application.DoEvents();

					// Remove controls
					toolbox.RemoveMultipleControls(cat.controls);

					// Now add the file
					string fullPath = Path.Combine(config.installDir, relPath + cat.assemblyPath);
					LogIt(string.Format("Installing Assembly {0}", fullPath));

					// Display the progress dialog
					progress.SetStatus(string.Format("Installing {0} to the {1} toolbox...", cat.assembly, vsVersion));
					Application.DoEvents();
					
					// Add assemblies
					toolbox.AddToToolBoxTab(cat.assembly, fullPath);

					// Counts categories done so that Install can make up the rest if this loop
					// stops early.
					filterProcessedCount++;
					progress.CompleteTask(1);
				}
			}
			catch (System.Exception e)
			{
				LogIt(string.Format(@"AddToToolBox({0})", vsVersion), e);
			}
			finally
			{
				foreach (SmartToolBox smartToolBox in DicToolBox.Values)
					DisposeSmartToolBox(smartToolBox);
			}
		}

		private static void DisposeSmartToolBox(SmartToolBox smartToolBox)
		{
			if (smartToolBox != null)
			{
				smartToolBox.Dispose();
			}
		}

		/// <summary>
		/// Install or uninstall based on the install flag
		/// </summary>
		/// <param name="bInstall">Set to true for install</param>
		void Install(bool bInstall)
		{
			// Display the progress dialog
			progress.SetStatus(string.Format(@"---- Initializing {0}...", vsVersion));
			Application.DoEvents();

			// Activate the message filter
			IOleMessageFilter oldFilter;
			// Retries calls that the busy IDE rejects, using RetryRejectedCall below. It is
			// registered before the IDE is created and revoked in finally.
			CoRegisterMessageFilter(this, out oldFilter);

			// Reset the processed count
			filterProcessedCount = 0;

			try
			{
				// First get the DTE object
				if (GetDTE2())
				{
					if (bInstall)
						AddToolBoxes();
					else
						UnInstallMultiple();
				}
			}
			catch (Exception e)
			{
				LogIt(string.Format(@"INSTALL({0})", vsVersion), e);
			}
			finally
			{
				// Complete remaining tasks
				if (filterProcessedCount < config.categories.Count)
					progress.CompleteTask(config.categories.Count - filterProcessedCount);

				// Deactivate the filter.
				DeActivateMessageFilter();

				// Collecting and finalizing releases the COM references to the IDE before the next
				// version is started.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Returning 0 accepts every incoming call.
		/// </summary>
		int IOleMessageFilter.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
		{
			return 0;
		}

		/// <summary>
		/// Create a new instance of the IDE and get its DTE object
		/// </summary>
		/// <returns>true if succeeded</returns>
		bool GetDTE2()
		{
			// Returns false when this Visual Studio version is not registered, and that version is
			// skipped.
			Type type = ComActivation.GetTypeFromProgID(dteCandidate);
			if (type == null)
				return false;

			// Starts a new hidden IDE instance rather than attaching to one that is already
			// running.
			DTE ide = (DTE)Activator.CreateInstance(type, true);

			string strTmpFileName;
			string strTmpFile;

			// Get the name of a temp file without the path or
			// extension and then build the name of the folder that
			// should be created by the call to AddFromTemplate.
			strTmpFileName = System.IO.Path.
			   GetFileNameWithoutExtension(System.IO.Path.GetTempFileName());
			strTmpFile = string.Format("{0}{1}", System.IO.Path.GetTempPath(), strTmpFileName);

			// Create a project to work with in the temp folder.
			Solution2 solution = ide.Solution as Solution2;
			string template;
			try
			{
				// Adds a throwaway project from a template in the temp folder. The C# template is
				// tried first, and Visual Basic is used if C# is not installed.
				template = solution.GetProjectTemplate("WindowsApplication.zip", "CSharp");
			}
			catch
			{
				template = solution.GetProjectTemplate("WindowsApplication.zip", "VisualBasic");
			}
			solution.AddFromTemplate(template, strTmpFile, "dummyproj", false);

			this.dte = ide;
			return true;
		}

		/// <summary>
		/// Add toolbox
		/// </summary>
		void AddToolBoxes()
		{
			// Wait until IDE is closed
			try
			{
				// If the IDE is currently running, it does not
				// make sense to "Install", because the changes are
				// effected in the running copy of the VS IDE.
				// So ask the user to close it if is currently running,
				while (ExistRunningInstance() == true)
				{
					// Loops until no other instance is running or the user cancels. A cancel skips
					// this version.
					if (MessageBox.Show(@"Toolbox Installer has detected that the MS Visual Studio .NET is running.  

Please close all running instances and click Retry.  
Click Cancel if you do not want the control installed to the toolbox.", @"Running Visual Studio.NET detected", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
					{
						// Log the cancellation
						LogIt(string.Format(@"Toolbox Installer for {0} has been canceled by user since an instance of Visual Studio is running.", vsVersion));
						return;
					}

					Application.DoEvents();
				}

				// Add the tool box items
				AddToToolBox();
			}

			catch (System.Exception e)
			{
				LogIt(string.Format(@"INSTALL({0})", vsVersion), e);
			}
		}

		private void LogIt(string str, System.Exception e)
		{
			LogIt(str, e, config.installDir);
		}

		private void LogIt(string str)
		{
			// Every message goes to one file in the install directory; with "VS" filling the name
			// this is ToolboxVS.log. The file is opened in append mode.
			using (StreamWriter streamWriter = new StreamWriter(Path.Combine(config.installDir, string.Format(logFile, "VS")), true))
			{
				streamWriter.WriteLine(str);
			}
		}

		/// <summary>
		/// Logs message into the log file
		/// </summary>
		/// <param name="str">Brief description of the error event.</param>
		/// <param name="e">The exception generated.</param>
		static internal void LogIt(string str, System.Exception e, string installDir)
		{
			using (StreamWriter streamWriter = new StreamWriter(Path.Combine(installDir, string.Format(logFile, "VS")), true))
			{
				streamWriter.WriteLine(str + @" - " + e.Message);
				streamWriter.WriteLine(str + @" - " + e.StackTrace);
			}
		}
		static internal void LogIt(string str, string message, string installDir)
		{
			using (StreamWriter streamWriter = new StreamWriter(Path.Combine(installDir, string.Format(logFile, "VS")), true))
			{
				streamWriter.WriteLine(str + @" - " + message);
			}
		}

		int IOleMessageFilter.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
		{
			// Returning 2 tells COM to keep waiting, ignoring messages that arrive during a
			// pending call.
			return 2;
		}
		/// <summary>
		/// Remove from toolbox
		/// </summary>
		void RemoveFromToolBox()
		{
			SmartToolBox toolbox = null;
			Dictionary<string, SmartToolBox> DicToolBox = new Dictionary<string, SmartToolBox>();
			try
			{
				// Loop thru each control in the list
				for (int i = 0; i < config.categories.Count; i++)
				{
					Category cat = (Category) config.categories[i];

					// Get tool box
					if (DicToolBox.ContainsKey(cat.tabName))
					{
						toolbox = (SmartToolBox)DicToolBox[cat.tabName];
					}
					else
					{
						toolbox = new SmartToolBox(dte, cat.tabName);
						DicToolBox.Add(cat.tabName, toolbox);
					}

					// Display the progress dialog
					progress.SetStatus(string.Format(@"Removing {0} from the {1} toolbox...", cat.assembly, vsVersion));
					Application.DoEvents();

					// Remove controls
					toolbox.RemoveMultipleControls(cat.controls);
					progress.CompleteTask(1);
				}

				// Cleanup remaining assemblies
				foreach (SmartToolBox smartToolBox in DicToolBox.Values)
				{
					// Runs only after every category has been removed from every tab.
					smartToolBox.Cleanup();
				}
			}
			catch (System.Exception e)
			{
				LogIt(string.Format(@"RemoveFromToolBox({0})", vsVersion), e);
			}
			finally
			{
				foreach (SmartToolBox smartToolBox in DicToolBox.Values)
					DisposeSmartToolBox(smartToolBox);
			}
		}

		/// <summary>
		/// Reject type 2 means the server is busy, and 200 asks COM to try again after 200 ms. Any
		/// other type returns -1, which gives up on the call.
		/// </summary>
		int IOleMessageFilter.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
		{
			if (dwRejectType == 2)
			{
				// Call rejected because the server is busy, so retry after a short delay.
				return 200;
			}

			// Operating through a proxy, so terminate the call.
			// Alternatively, we could have allowed the call to proceed
			// without retrying.
			return -1;
		}

		/// <summary>
		/// Called just before shutting down of the process to
		/// revoke the message filter
		/// </summary>
		static void DeActivateMessageFilter()
		{
			IOleMessageFilter oldFilter;
			// Restore the old IOleMessageFilter instance
			CoRegisterMessageFilter(null, out oldFilter);
		}

		/// <summary>
		/// Uninstalls all the controls previously installed,
		/// from the toolBox
		/// </summary>
		void UnInstallMultiple()
		{
			try
			{
				// If the IDE is currently running, it does not
				// make sense to "UnInstall", because the changes are
				// effected in the running copy of the IDE.
				// So ask the user to close it if is currently running,
				while (ExistRunningInstance() == true)
				{
					if (MessageBox.Show(@"Toolbox Installer has detected that the MS Visual Studio .NET is running.  

Please close all running instances and click Retry.  
Click Cancel if you do not want the control uninstalled to the toolbox.", @"Running Visual Studio.NET detected", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
						return;

					Application.DoEvents();
				}

				// Remove the tool box items
				RemoveFromToolBox();
			}

			catch (System.Exception e)
			{
				LogIt(string.Format(@"UNINSTALL({0})", vsVersion), e);
			}
		}
		/// <summary>
		/// Returns true if any non-installer instance is up
		/// and running.  Checks whether the DTE instance used by
		/// this installer is the one and only running instance.
		/// Returns false if it is the only running instance.
		/// </summary>
		bool ExistRunningInstance()
		{
			bool runningInstanceExist = false;

			try
			{
				// GetActiveObject returns the instance registered for this version. If it is not
				// the one this installer created, another copy is open. It throws when none is
				// registered, and that counts as no other instance.
				if (Marshal.GetActiveObject(dteCandidate) != (object)dte)
					runningInstanceExist = true;
			}
			catch (System.Exception)
			{
				// No running instance
			}

			return runningInstanceExist;
		}
		/// <summary>
		/// The Main Installer entry point
		/// </summary>
		public static void InstallToolboxes(IProgress progress, InstallerParameters parameters)
        {
			// Options that are not shown here have no effect. Any failure is swallowed, and the
			// window still counts this task as done.
			if (parameters.InstallDir == null || parameters.Toolboxes == null || parameters.IntegrateToolboxes == IntegrationStatus.None)
                return;

            try
            {
                Configuration config = Configuration.Load(parameters.InstallDir, Path.Combine(parameters.ToolsDir, "ToolboxData.config"));
                if (config != null)
				{
					// Increment the task count for install
					progress.AddTasks(parameters.Toolboxes.Length * config.categories.Count);
					ToolBoxInstaller instances;

					for (int i = 0; i < parameters.Toolboxes.Length; i++)
					{
						// Version strings that are not recognized are skipped without a message.
						switch (parameters.Toolboxes[i])
						{
							case "2005":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2005);
								break;

							case "2008":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2008);
								break;

							case "2010":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2010);
								break;

							case "2012":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2012);
								break;

							case "2013":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2013);
								break;

							case "2015":
								instances = new ToolBoxInstaller(progress, config, VisualStudioVersion.VS2015);
								break;

							default:
								instances = null;
								break;
						}

						// Install or uninstall the tool boxes
						if (instances != null)
							instances.Install(parameters.IntegrateToolboxes == IntegrationStatus.Install);
					}
				}
                else
                {
					MessageBox.Show(@"ToolBox Configuration error", @"Error");
				}
            }
            catch
            {
                // Do nothing
            }
		}

		/// <summary>
		/// Import the function from ole32.dll.
		/// </summary>
		[DllImport("ole32.dll")]
		private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
	}

    /// <summary>
    /// Parses the input arguments and populates the configuration info
    /// </summary>
    public class InstallerParameters
    {
		// Class data members
		string[] helpVersions;
		IntegrationStatus integrateHelps;
		string[] toolboxes;
		IntegrationStatus integrateToolboxes;
		string installDir;
		IntPtr statusHandle;

        /// <summary>
        /// Parses flags in any order. A value flag takes the next argument, and that value is also
        /// checked as a flag itself. When a flag is repeated, the later one wins.
        /// </summary>
        public InstallerParameters(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "/installdir":
                        this.installDir = args[i + 1];
                        break;

                    case "/vstoolboxes":
                        this.toolboxes = args[i + 1].Split(',');
                        break;

                    case "/installtoolboxes":
                        this.integrateToolboxes = IntegrationStatus.Install;
                        break;

                    case "/removetoolboxes":
                        this.integrateToolboxes = IntegrationStatus.Remove;
                        break;

					case "/vshelps":
						this.helpVersions = args[i + 1].Split(',');
						break;

					case "/installhelps":
						this.integrateHelps = IntegrationStatus.Install;
						break;

					case "/removehelps":
						this.integrateHelps = IntegrationStatus.Remove;
						break;
				}
            }
            // With no version list given, every supported version is tried.
            if (this.toolboxes == null)
				this.toolboxes = new string[] { "2005", "2008", "2010", "2012", "2013", "2015" };

			// Set default help version
			if (this.helpVersions == null)
				this.helpVersions = new string[] { "2005", "2008", "2010", "2012", "2013", "2015" };
		}

		/// <summary>
		/// The help version
		/// </summary>
		public string[] HelpVersions
		{
			get { return this.helpVersions; }
		}

		/// <summary>
		/// The status for integration
		/// </summary>
		public IntegrationStatus IntegrateHelps
		{
			get { return this.integrateHelps; }
		}

		/// <summary>
		/// The actual full path where help content is stored
		/// </summary>
		public string HelpDir
		{
			get { return Path.Combine(installDir, "Help"); }
		}

		/// <summary>
		/// The toolbox versions
		/// </summary>
		public string[] Toolboxes
		{
			get { return this.toolboxes; }
		}

		/// <summary>
		/// The status of intgration
		/// </summary>
		public IntegrationStatus IntegrateToolboxes
		{
			get { return this.integrateToolboxes; }
		}

		/// <summary>
		/// The actual full path where the tools are stored
		/// </summary>
		internal string ToolsDir
		{
			get { return Path.Combine(installDir, "Tools"); }
		}

		/// <summary>
		/// The product installation directory
		/// </summary>
		public string InstallDir
		{
			get { return this.installDir; }
		}

		/// <summary>
		/// The status handle
		/// </summary>
		public IntPtr StatusHandle
		{
			get { return this.statusHandle; }
		}
    }

    /// <summary>
    /// Parses and stores configuration information from the ToolboxData.config
    /// </summary>
    class Configuration
    {
        public string installDir;
        
        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="configPath">Filepath of the configuration file to be loaded</param>
        /// <returns>populated Configuration object, if configuration file is found. 
        /// Returns null if configuration file is not found.
        /// </returns>
        public static Configuration Load(string installationFolder, string configPath)
        {
            // Any failure while loading is logged and turned into null, which stops all toolbox
            // work.
            try
            {
                Configuration config = new Configuration();
                config.installDir = installationFolder;

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(configPath);
                XmlNodeList xmlComponentList = xmlDoc.SelectNodes(@"/components/component");
                for (int i = 0; i < xmlComponentList.Count; i++)
                {
                    XmlNode xmlComponent = xmlComponentList[i];

                    // Create a category object
                    Category cat = new Category();

                    // Extract controls
                    string controls = xmlComponent.Attributes["controls"].Value;
                    // Controls may be separated by commas, semicolons or spaces. Adjacent
                    // separators produce empty names.
                    cat.controls = controls.Split(new char[] { ',', ';', ' ' });

                    // Get the assembly attribute
                    XmlAttribute xmlAttribute = xmlComponent.Attributes["assembly"];

                    // Check the attribute
                    if (xmlAttribute != null)
                        cat.assembly = xmlAttribute.Value;
                    else
                    {
                        // A component missing a required attribute rejects the whole file, not
                        // just that component.
                        ToolBoxInstaller.LogIt(@"CONFIGURATION", @"'assembly' attribute is not specified in the config file.", installationFolder);
                        return null;
                    }

                    // Get the assembly path attribute
                    xmlAttribute = xmlComponent.Attributes["assemblypath"];

                    // Check the attribute
                    if (xmlAttribute == null)
                    {
                        ToolBoxInstaller.LogIt(@"CONFIGURATION", @"'assemblypath' attribute is not specified in the config file.", installationFolder);
                        return null;
                    }
                    cat.assemblyPath = xmlAttribute.Value;

                    // Get the tab name attribute
                    xmlAttribute = xmlComponent.Attributes["tabname"];

                    // Check the attribute
                    if (xmlAttribute == null)
                    {
                        ToolBoxInstaller.LogIt(@"CONFIGURATION", @"'tabname' attribute is not specified in the config file.", installationFolder);
                        return null;
                    }
                    cat.tabName = xmlAttribute.Value;

                    // Add this category
                    config.categories.Add(cat);
                }

                return config;
            }

            catch (System.Exception e)
            {
                ToolBoxInstaller.LogIt(@"CONFIGURATION", e, installationFolder);
                return null;
            }
        }

        // Class data members
        public ArrayList categories = new ArrayList();
    }

    // Category
    class Category
    {
        public string assembly;
        public string assemblyPath;
        public string[] controls;
        public string tabName;
    }
}
