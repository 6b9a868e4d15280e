// Stand-in for Visual Studio's automation object model (EnvDTE), the DTE that an installer gets
// by ProgID: the solution (templates and projects), the toolbox window, its tabs and its items,
// which change the stand-in toolbox of the instance's version (ToolboxStore). Members no caller
// here uses throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EnvDTE;
using EnvDTE80;

namespace VisualStudioStandIn
{
	/// <summary>
	/// The automation object of one stand-in Visual Studio instance: its solution and its toolbox
	/// window. The instance loads the toolbox of its version when it starts.
	/// </summary>
	public class Dte : DTE
	{
		readonly string version;
		readonly Solution solution;
		readonly Windows windows;

		public Dte(string version)
		{
			this.version = version;
			solution = new Solution();
			windows = new Windows(ToolboxStore.Open(version));
		}

		string DTE.Version { get { return version; } }
		EnvDTE.Windows DTE.Windows { get { return windows; } }
		EnvDTE.Solution DTE.Solution { get { return solution; } }

		string EnvDTE.DTE.Name { get { throw new NotImplementedException(); } }
		string EnvDTE.DTE.FileName { get { throw new NotImplementedException(); } }
		object EnvDTE.DTE.CommandBars { get { throw new NotImplementedException(); } }
		EnvDTE.Events EnvDTE.DTE.Events { get { throw new NotImplementedException(); } }
		EnvDTE.AddIns EnvDTE.DTE.AddIns { get { throw new NotImplementedException(); } }
		EnvDTE.Window EnvDTE.DTE.MainWindow { get { throw new NotImplementedException(); } }
		EnvDTE.Window EnvDTE.DTE.ActiveWindow { get { throw new NotImplementedException(); } }
		EnvDTE.vsDisplay EnvDTE.DTE.DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.Commands EnvDTE.DTE.Commands { get { throw new NotImplementedException(); } }
		EnvDTE.Properties EnvDTE.DTE.get_Properties(string Category, string Page) { throw new NotImplementedException(); }
		EnvDTE.SelectedItems EnvDTE.DTE.SelectedItems { get { throw new NotImplementedException(); } }
		string EnvDTE.DTE.CommandLineArguments { get { throw new NotImplementedException(); } }
		bool EnvDTE.DTE.get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		EnvDTE.DTE EnvDTE.DTE.DTE { get { throw new NotImplementedException(); } }
		int EnvDTE.DTE.LocaleID { get { throw new NotImplementedException(); } }
		EnvDTE.WindowConfigurations EnvDTE.DTE.WindowConfigurations { get { throw new NotImplementedException(); } }
		EnvDTE.Documents EnvDTE.DTE.Documents { get { throw new NotImplementedException(); } }
		EnvDTE.Document EnvDTE.DTE.ActiveDocument { get { throw new NotImplementedException(); } }
		EnvDTE.Globals EnvDTE.DTE.Globals { get { throw new NotImplementedException(); } }
		EnvDTE.StatusBar EnvDTE.DTE.StatusBar { get { throw new NotImplementedException(); } }
		string EnvDTE.DTE.FullName { get { throw new NotImplementedException(); } }
		bool EnvDTE.DTE.UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.ObjectExtenders EnvDTE.DTE.ObjectExtenders { get { throw new NotImplementedException(); } }
		EnvDTE.Find EnvDTE.DTE.Find { get { throw new NotImplementedException(); } }
		EnvDTE.vsIDEMode EnvDTE.DTE.Mode { get { throw new NotImplementedException(); } }
		EnvDTE.ItemOperations EnvDTE.DTE.ItemOperations { get { throw new NotImplementedException(); } }
		EnvDTE.UndoContext EnvDTE.DTE.UndoContext { get { throw new NotImplementedException(); } }
		EnvDTE.Macros EnvDTE.DTE.Macros { get { throw new NotImplementedException(); } }
		object EnvDTE.DTE.ActiveSolutionProjects { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.DTE.MacrosIDE { get { throw new NotImplementedException(); } }
		string EnvDTE.DTE.RegistryRoot { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.DTE.Application { get { throw new NotImplementedException(); } }
		EnvDTE.ContextAttributes EnvDTE.DTE.ContextAttributes { get { throw new NotImplementedException(); } }
		EnvDTE.SourceControl EnvDTE.DTE.SourceControl { get { throw new NotImplementedException(); } }
		bool EnvDTE.DTE.SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.Debugger EnvDTE.DTE.Debugger { get { throw new NotImplementedException(); } }
		string EnvDTE.DTE.Edition { get { throw new NotImplementedException(); } }
		void EnvDTE.DTE.Quit() { throw new NotImplementedException(); }
		object EnvDTE.DTE.GetObject(string Name) { throw new NotImplementedException(); }
		EnvDTE.Window EnvDTE.DTE.OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
		void EnvDTE.DTE.ExecuteCommand(string CommandName, string CommandArgs) { throw new NotImplementedException(); }
		EnvDTE.wizardResult EnvDTE.DTE.LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }
		string EnvDTE.DTE.SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
	}

	/// <summary>The solution of the stand-in instance: it creates projects from templates and closes them.</summary>
	public sealed class Solution : EnvDTE.Solution, Solution2
	{
		readonly List<string> projects = new List<string>();

		/// <summary>The stand-in has the project templates of both languages.</summary>
		string Solution2.GetProjectTemplate(string TemplateName, string Language)
		{
			// Only joins language and template name, with no lookup and no check that the template
			// exists, whereas Visual Studio's GetProjectTemplate returns the full path of the
			// template file in its installation.
			return Path.Combine(Language, TemplateName);
		}

		/// <summary>Creates the project's folder, as Visual Studio does when it unpacks the template there.</summary>
		Project Solution2.AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive)
		{
			// Only the destination folder is made and the project's path recorded; FileName and
			// Exclusive are ignored and no template is read, whereas Visual Studio unpacks the
			// template's files there and adds the project to the solution.
			Directory.CreateDirectory(Destination);
			projects.Add(Path.Combine(Destination, ProjectName));
			return null;
		}

		Project _Solution.AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive)
		{
			return ((Solution2)this).AddFromTemplate(FileName, Destination, ProjectName, Exclusive);
		}

		void Solution2.Close(bool SaveFirst)
		{
			// SaveFirst is ignored and nothing is saved, whereas Visual Studio saves the solution
			// first when it is true.
			projects.Clear();
		}

		void _Solution.Close(bool SaveFirst)
		{
			projects.Clear();
		}

		EnvDTE.DTE EnvDTE80.Solution2.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE80.Solution2.Parent { get { throw new NotImplementedException(); } }
		int EnvDTE80.Solution2.Count { get { throw new NotImplementedException(); } }
		string EnvDTE80.Solution2.FileName { get { throw new NotImplementedException(); } }
		EnvDTE.Properties EnvDTE80.Solution2.Properties { get { throw new NotImplementedException(); } }
		bool EnvDTE80.Solution2.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		string EnvDTE80.Solution2.FullName { get { throw new NotImplementedException(); } }
		bool EnvDTE80.Solution2.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.Globals EnvDTE80.Solution2.Globals { get { throw new NotImplementedException(); } }
		EnvDTE.AddIns EnvDTE80.Solution2.AddIns { get { throw new NotImplementedException(); } }
		object EnvDTE80.Solution2.ExtenderNames { get { throw new NotImplementedException(); } }
		string EnvDTE80.Solution2.ExtenderCATID { get { throw new NotImplementedException(); } }
		bool EnvDTE80.Solution2.IsOpen { get { throw new NotImplementedException(); } }
		EnvDTE.SolutionBuild EnvDTE80.Solution2.SolutionBuild { get { throw new NotImplementedException(); } }
		EnvDTE.Projects EnvDTE80.Solution2.Projects { get { throw new NotImplementedException(); } }
		EnvDTE.Project EnvDTE80.Solution2.Item(object index) { throw new NotImplementedException(); }
		System.Collections.IEnumerator EnvDTE80.Solution2.GetEnumerator() { throw new NotImplementedException(); }
		void EnvDTE80.Solution2.SaveAs(string FileName) { throw new NotImplementedException(); }
		EnvDTE.Project EnvDTE80.Solution2.AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
		void EnvDTE80.Solution2.Open(string FileName) { throw new NotImplementedException(); }
		void EnvDTE80.Solution2.Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }
		string EnvDTE80.Solution2.get_TemplatePath(string projectType) { throw new NotImplementedException(); }
		object EnvDTE80.Solution2.get_Extender(string extenderName) { throw new NotImplementedException(); }
		void EnvDTE80.Solution2.Create(string Destination, string Name) { throw new NotImplementedException(); }
		EnvDTE.ProjectItem EnvDTE80.Solution2.FindProjectItem(string FileName) { throw new NotImplementedException(); }
		string EnvDTE80.Solution2.ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
		EnvDTE.Project EnvDTE80.Solution2.AddSolutionFolder(string Name) { throw new NotImplementedException(); }
		string EnvDTE80.Solution2.GetProjectItemTemplate(string TemplateName, string Language) { throw new NotImplementedException(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
		EnvDTE.DTE EnvDTE._Solution.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE._Solution.Parent { get { throw new NotImplementedException(); } }
		int EnvDTE._Solution.Count { get { throw new NotImplementedException(); } }
		string EnvDTE._Solution.FileName { get { throw new NotImplementedException(); } }
		EnvDTE.Properties EnvDTE._Solution.Properties { get { throw new NotImplementedException(); } }
		bool EnvDTE._Solution.IsDirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		string EnvDTE._Solution.get_TemplatePath(string ProjectType) { throw new NotImplementedException(); }
		string EnvDTE._Solution.FullName { get { throw new NotImplementedException(); } }
		bool EnvDTE._Solution.Saved { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.Globals EnvDTE._Solution.Globals { get { throw new NotImplementedException(); } }
		EnvDTE.AddIns EnvDTE._Solution.AddIns { get { throw new NotImplementedException(); } }
		object EnvDTE._Solution.get_Extender(string ExtenderName) { throw new NotImplementedException(); }
		object EnvDTE._Solution.ExtenderNames { get { throw new NotImplementedException(); } }
		string EnvDTE._Solution.ExtenderCATID { get { throw new NotImplementedException(); } }
		bool EnvDTE._Solution.IsOpen { get { throw new NotImplementedException(); } }
		EnvDTE.SolutionBuild EnvDTE._Solution.SolutionBuild { get { throw new NotImplementedException(); } }
		EnvDTE.Projects EnvDTE._Solution.Projects { get { throw new NotImplementedException(); } }
		EnvDTE.Project EnvDTE._Solution.Item(object index) { throw new NotImplementedException(); }
		System.Collections.IEnumerator EnvDTE._Solution.GetEnumerator() { throw new NotImplementedException(); }
		void EnvDTE._Solution.SaveAs(string FileName) { throw new NotImplementedException(); }
		EnvDTE.Project EnvDTE._Solution.AddFromFile(string FileName, bool Exclusive) { throw new NotImplementedException(); }
		void EnvDTE._Solution.Open(string FileName) { throw new NotImplementedException(); }
		void EnvDTE._Solution.Remove(EnvDTE.Project proj) { throw new NotImplementedException(); }
		void EnvDTE._Solution.Create(string Destination, string Name) { throw new NotImplementedException(); }
		EnvDTE.ProjectItem EnvDTE._Solution.FindProjectItem(string FileName) { throw new NotImplementedException(); }
		string EnvDTE._Solution.ProjectItemsTemplatePath(string ProjectKind) { throw new NotImplementedException(); }
	}

	/// <summary>The windows of the stand-in instance: only its toolbox window.</summary>
	public sealed class Windows : EnvDTE.Windows
	{
		readonly Window toolboxWindow;

		public Windows(ToolboxStore store)
		{
			toolboxWindow = new Window(new ToolBox(store));
		}

		EnvDTE.Window EnvDTE.Windows.Item(object index)
		{
			// Only the toolbox's window kind finds a window here, whereas Visual Studio also takes
			// other window kinds and numeric indexes.
			if (Constants.vsWindowKindToolbox.Equals(index))
				return toolboxWindow;
			throw new ArgumentException("No such window: " + index);
		}

		int EnvDTE.Windows.Count { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.Windows.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.Windows.Parent { get { throw new NotImplementedException(); } }
		System.Collections.IEnumerator EnvDTE.Windows.GetEnumerator() { throw new NotImplementedException(); }
		EnvDTE.Window EnvDTE.Windows.CreateToolWindow(EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }
		EnvDTE.Window EnvDTE.Windows.CreateLinkedWindowFrame(EnvDTE.Window Window1, EnvDTE.Window Window2, EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
	}

	/// <summary>A tool window; its automation object is what it shows (here, the toolbox).</summary>
	public sealed class Window : EnvDTE.Window
	{
		readonly object content;

		public Window(object content)
		{
			this.content = content;
		}

		object EnvDTE.Window.Object { get { return content; } }

		EnvDTE.Windows EnvDTE.Window.Collection { get { throw new NotImplementedException(); } }
		bool EnvDTE.Window.Visible { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		int EnvDTE.Window.Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		int EnvDTE.Window.Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		int EnvDTE.Window.Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		int EnvDTE.Window.Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.vsWindowState EnvDTE.Window.WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.vsWindowType EnvDTE.Window.Type { get { throw new NotImplementedException(); } }
		EnvDTE.LinkedWindows EnvDTE.Window.LinkedWindows { get { throw new NotImplementedException(); } }
		EnvDTE.Window EnvDTE.Window.LinkedWindowFrame { get { throw new NotImplementedException(); } }
		System.IntPtr EnvDTE.Window.HWnd { get { throw new NotImplementedException(); } }
		string EnvDTE.Window.Kind { get { throw new NotImplementedException(); } }
		string EnvDTE.Window.ObjectKind { get { throw new NotImplementedException(); } }
		object EnvDTE.Window.get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
		EnvDTE.ProjectItem EnvDTE.Window.ProjectItem { get { throw new NotImplementedException(); } }
		EnvDTE.Project EnvDTE.Window.Project { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.Window.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.Document EnvDTE.Window.Document { get { throw new NotImplementedException(); } }
		object EnvDTE.Window.Selection { get { throw new NotImplementedException(); } }
		bool EnvDTE.Window.Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		string EnvDTE.Window.Caption { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		bool EnvDTE.Window.IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		bool EnvDTE.Window.AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		EnvDTE.ContextAttributes EnvDTE.Window.ContextAttributes { get { throw new NotImplementedException(); } }
		void EnvDTE.Window.SetFocus() { throw new NotImplementedException(); }
		void EnvDTE.Window.SetKind(EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
		void EnvDTE.Window.Detach() { throw new NotImplementedException(); }
		void EnvDTE.Window.Attach(System.IntPtr lWindowHandle) { throw new NotImplementedException(); }
		void EnvDTE.Window.Activate() { throw new NotImplementedException(); }
		void EnvDTE.Window.Close(EnvDTE.vsSaveChanges SaveChanges) { throw new NotImplementedException(); }
		void EnvDTE.Window.SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
		void EnvDTE.Window.SetTabPicture(object Picture) { throw new NotImplementedException(); }
	}

	public sealed class ToolBox : EnvDTE.ToolBox
	{
		readonly ToolBoxTabs tabs;

		public ToolBox(ToolboxStore store)
		{
			tabs = new ToolBoxTabs(store);
		}

		EnvDTE.ToolBoxTabs EnvDTE.ToolBox.ToolBoxTabs { get { return tabs; } }

		EnvDTE.DTE EnvDTE.ToolBox.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.Window EnvDTE.ToolBox.Parent { get { throw new NotImplementedException(); } }
		EnvDTE.ToolBoxTab EnvDTE.ToolBox.ActiveTab { get { throw new NotImplementedException(); } }
	}

	public sealed class ToolBoxTabs : EnvDTE.ToolBoxTabs
	{
		readonly ToolboxStore store;

		public ToolBoxTabs(ToolboxStore store)
		{
			this.store = store;
		}

		IEnumerator EnvDTE.ToolBoxTabs.GetEnumerator()
		{
			return store.Tabs.Select(t => new ToolBoxTab(store, t)).ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((EnvDTE.ToolBoxTabs)this).GetEnumerator();
		}

		EnvDTE.ToolBoxTab EnvDTE.ToolBoxTabs.Add(string Name)
		{
			ToolboxTabEntry tab = store.AddTab(Name);
			store.Save();
			return new ToolBoxTab(store, tab);
		}

		EnvDTE.DTE EnvDTE.ToolBoxTabs.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.ToolBox EnvDTE.ToolBoxTabs.Parent { get { throw new NotImplementedException(); } }
		int EnvDTE.ToolBoxTabs.Count { get { throw new NotImplementedException(); } }
		EnvDTE.ToolBoxTab EnvDTE.ToolBoxTabs.Item(object index) { throw new NotImplementedException(); }
	}

	public sealed class ToolBoxTab : EnvDTE.ToolBoxTab
	{
		readonly ToolboxStore store;
		readonly ToolboxTabEntry tab;

		public ToolBoxTab(ToolboxStore store, ToolboxTabEntry tab)
		{
			this.store = store;
			this.tab = tab;
		}

		string EnvDTE.ToolBoxTab.Name { get { return tab.Name; } set { tab.Name = value; store.Save(); } }

		EnvDTE.ToolBoxItems EnvDTE.ToolBoxTab.ToolBoxItems { get { return new ToolBoxItems(store, tab); } }

		/// <summary>
		/// Does nothing in this stub, whereas Visual Studio makes this the active toolbox tab.
		/// </summary>
		void EnvDTE.ToolBoxTab.Activate()
		{
		}

		void EnvDTE.ToolBoxTab.Delete()
		{
			store.Tabs.Remove(tab);
			store.Save();
		}

		EnvDTE.ToolBoxTabs EnvDTE.ToolBoxTab.Collection { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.ToolBoxTab.DTE { get { throw new NotImplementedException(); } }
		bool EnvDTE.ToolBoxTab.ListView { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
	}

	public sealed class ToolBoxItems : EnvDTE.ToolBoxItems
	{
		readonly ToolboxStore store;
		readonly ToolboxTabEntry tab;

		public ToolBoxItems(ToolboxStore store, ToolboxTabEntry tab)
		{
			this.store = store;
			this.tab = tab;
		}

		int EnvDTE.ToolBoxItems.Count { get { return tab.Items.Count; } }

		/// <summary>Items are numbered from 1.</summary>
		EnvDTE.ToolBoxItem EnvDTE.ToolBoxItems.Item(object index)
		{
			return new ToolBoxItem(store, tab, tab.Items[Convert.ToInt32(index) - 1]);
		}

		/// <summary>
		/// A .NET component file adds each component type of the assembly at that path; the
		/// first added item is returned.
		/// </summary>
		EnvDTE.ToolBoxItem EnvDTE.ToolBoxItems.Add(string Name, object Data, vsToolBoxItemFormat Format)
		{
			// Text, HTML, bitmap and the other formats that Visual Studio takes are refused here.
			if (Format != vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent)
				throw new NotImplementedException("Only .NET component files are taken.");
			string path = (string)Data;
			ToolboxEntry first = null;
			foreach (Type type in ToolboxStore.ComponentTypes(Assembly.LoadFrom(path)))
			{
				ToolboxEntry entry = new ToolboxEntry { Name = type.Name, TypeName = type.FullName, AssemblyPath = path };
				tab.Items.Add(entry);
				first = first ?? entry;
			}
			store.Save();
			return first == null ? null : new ToolBoxItem(store, tab, first);
		}

		EnvDTE.ToolBoxTab EnvDTE.ToolBoxItems.Parent { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.ToolBoxItems.DTE { get { throw new NotImplementedException(); } }
		EnvDTE.ToolBoxItem EnvDTE.ToolBoxItems.SelectedItem { get { throw new NotImplementedException(); } }
		System.Collections.IEnumerator EnvDTE.ToolBoxItems.GetEnumerator() { throw new NotImplementedException(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
	}

	public sealed class ToolBoxItem : EnvDTE.ToolBoxItem
	{
		readonly ToolboxStore store;
		readonly ToolboxTabEntry tab;
		readonly ToolboxEntry item;

		public ToolBoxItem(ToolboxStore store, ToolboxTabEntry tab, ToolboxEntry item)
		{
			this.store = store;
			this.tab = tab;
			this.item = item;
		}

		string EnvDTE.ToolBoxItem.Name { get { return item.Name; } set { item.Name = value; store.Save(); } }

		/// <summary>
		/// Does nothing in this stub, whereas Visual Studio selects the item in the toolbox.
		/// </summary>
		void EnvDTE.ToolBoxItem.Select()
		{
		}

		void EnvDTE.ToolBoxItem.Delete()
		{
			tab.Items.Remove(item);
			store.Save();
		}

		EnvDTE.ToolBoxItems EnvDTE.ToolBoxItem.Collection { get { throw new NotImplementedException(); } }
		EnvDTE.DTE EnvDTE.ToolBoxItem.DTE { get { throw new NotImplementedException(); } }
	}

}
