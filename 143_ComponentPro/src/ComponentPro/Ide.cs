using System;
using System.Resources;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using EnvDTE;
using EnvDTE80;

namespace ComponentPro
{
	class Ide
	{
		#region Visual Studio 2005, 2008

		/// <summary>
		/// Present so that 2005 and 2008 still count as one finished worker and the window can
		/// close.
		/// </summary>
		public static void InstallHelpViewer20058(IProgress progress, InstallerParameters parameters)
		{
			// Nothing to do
			if (parameters.IntegrateHelps == IntegrationStatus.None)
				return;

			// No need to do anything here. Integrated help content is not supported.
		}
		#endregion

		#region Visual Studio 2010

		/// <summary>
		/// Integrate help content with Visual Studio 2010
		/// </summary>
		public static void VS2010Helps(IProgress progress, InstallerParameters parameters)
		{
			// Nothing to do
			if (parameters.IntegrateHelps == IntegrationStatus.None)
				return;

			// This part is the worker
			int completedCount = 0;
			// Set before anything that can throw, so finally completes only the items not reached.
			// For example, 5 folders with 2 done gives 3 more.
			int taskCount = 0;

			try
			{
				// Loop through all available resource folders
				string[] srcDirs = Directory.GetDirectories(parameters.InstallDir + @"\Help");

				// Get the contents directories
				taskCount = srcDirs.Length;
				progress.AddTasks(taskCount);

				for (int i = 0; i < taskCount; i++)
				{
					// Exit if canceled
					if (progress.Cancel)
						return;

					// Get source directory
					string srcDir = srcDirs[i];

					// Get the source name
					string args = Path.GetFileName(srcDir);

					// Assume we have a media library at the same level as the
					// root content folder.
					string mediabook = args.Replace("ComponentPro.", "ComponentPro Ultimate");

					// Display progress
					progress.SetStatus((parameters.IntegrateHelps == IntegrationStatus.Install ? "Registering " : "Unregistering ") + args + " help for VS2010");

					// Get the VS HLM path
					string hlmPath = IdeUtility.ToolVSFolder + @"\Microsoft Help Viewer\v1.0\helplibmanager.exe";

					// Because the display name or media book name may change,
					// remove all the help for that library first, and then register the new one.

					// Execute uninstall now
					IdeUtility.ExecuteArgs(hlmPath, "/silent /product \"VS\" /version 100 /locale en-US /uninstall /vendor \"ComponentPro\" /productName \"" + args + "\" /mediaBookList \"" + mediabook + "\"");

					// Keep the UI responsive
					Application.DoEvents();

					// Now install the component help content
					if (parameters.IntegrateHelps == IntegrationStatus.Install)
					{
						IdeUtility.ExecuteArgs(IdeUtility.ToolVSFolder + @"\Microsoft Help Viewer\v1.0\helplibmanager.exe", "/silent /product \"VS\" /version 100 /locale en-US /sourceMedia \"" + srcDir + @"\helpcontentsetup.msha""");
					}

					// Complete task
					progress.CompleteTask(1);
					completedCount++;
				}
			}
			catch (System.Exception)
			{
				// Ignore the exception if any
			}
			finally
			{
				// Complete the remaining tasks
				progress.CompleteTask(taskCount - completedCount);
			}
		}
		#endregion

		#region Visual Studio 2012, 2013

		/// <summary>
		/// Integrate help content with Visual Studio 2012 and 2013
		/// </summary>
		public static void VS2012and2013Helps(IProgress progress, InstallerParameters parameters)
		{
			// 2012 and 2013 share one catalog and one help-viewer version.
			RegisterHelpsGeneric(progress, parameters, "2.0", "VisualStudio11");
		}
		#endregion

		#region Visual Studio 2015 and 2017

		/// <summary>
		/// Integrate help content with Visual Studio 2015 and 2017
		/// </summary>
		public static void VS2015and2017Helps(IProgress progress, InstallerParameters parameters)
		{
			RegisterHelpsGeneric(progress, parameters, "2.2", "VisualStudio14");
		}
		#endregion

		#region Shared

		/// <summary>
		/// Same pattern as the 2010 worker, but the catalog name and viewer version are passed in,
		/// and it does not check for cancel.
		/// </summary>
		static void RegisterHelpsGeneric(IProgress progress, InstallerParameters parameters, string catalogVersion, string catalogName)
		{
			// Nothing to do
			if (parameters.IntegrateHelps == IntegrationStatus.None)
				return;

			// This part is the worker
			int completedCount = 0;
			int taskCount = 0;

			try
			{
				// Loop through all available resource folders
				string[] srcDirs = Directory.GetDirectories(parameters.InstallDir + @"\Help");

				// Get the contents directories
				taskCount = srcDirs.Length;
				progress.AddTasks(taskCount);

				for (int i = 0; i < taskCount; i++)
				{
					// Get source directory
					string srcDir = srcDirs[i];

					// Get the source name
					string args = Path.GetFileName(srcDir);

					// Display progress
					progress.SetStatus((parameters.IntegrateHelps == IntegrationStatus.Install ? "Registering " : "Unregistering ") + args + " help for " + catalogName);

					// Remove the help collection now
					string hlmPath = IdeUtility.ToolVS2012AndAfterFolder + string.Format(@"\Microsoft Help Viewer\v{0}\hlpctntmgr.exe", catalogVersion);

					// Because the display name or media book name may change,
					// remove all the help for that library first, and then register the new one.
					IdeUtility.ExecuteArgs(hlmPath, "/silent /operation uninstall /catalogName \"" + catalogName + "\" /locale en-US /vendor \"ComponentPro\"" + " /productName \"" + args + "\" /sourceUri \"" + srcDir + @"\helpcontentsetup.msha" + "\"");

					// Keep the UI responsive
					Application.DoEvents();

					// Now install the component help content
					if (parameters.IntegrateHelps == IntegrationStatus.Install)
					{
						hlmPath = IdeUtility.ToolVS2012AndAfterFolder + string.Format(@"\Microsoft Help Viewer\v{0}\hlpctntmgr.exe", catalogVersion);
						IdeUtility.ExecuteArgs(hlmPath, "/silent /operation install /catalogName \"" + catalogName + "\" /locale en-US" + " /sourceUri \"" + srcDir + @"\helpcontentsetup.msha"  + "\"");
					}

					// Complete task
					progress.CompleteTask(1);
					completedCount++;
				}
			}
			catch (System.Exception)
			{
				// Ignore the exception if any
			}
			finally
			{
				// Complete the remaining tasks
				progress.CompleteTask(taskCount - completedCount);
			}
		}
		#endregion
	}
}
