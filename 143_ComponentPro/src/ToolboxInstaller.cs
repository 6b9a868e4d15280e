/*
 * Manages one named Visual Studio toolbox tab through the DTE automation model. The constructor
 * locates the toolbox window, then finds the tab by case-insensitive name or creates it, and later
 * calls work on that cached tab. Items are added as .NET components from a full file path and
 * removed by case-insensitive name. A tab left with a single item can be deleted.
 */
using System.ComponentModel.Design;
using System.IO;
using EnvDTE;
using EnvDTE80;

partial class SmartToolBox
{
	DTE ide;
	EnvDTE.ToolBoxTab cpTab;
	string tabName;
	EnvDTE.ToolBox toolbox;

	public SmartToolBox(DTE ide, string tabName)
	{
		this.ide = ide;
		// A null or empty name falls back to the default tab name.
		if (tabName != null && tabName.Length>0)
			this.tabName = tabName;
		else
			this.tabName = "ComponentPro";
		
		toolbox = (EnvDTE.ToolBox)ide.Windows.Item(EnvDTE.Constants.vsWindowKindToolbox).Object;

		cpTab = EnsureCPTab();
	}

	public void InstallToolboxItem(string name, string file)
	{
		cpTab.Activate();
		cpTab.ToolBoxItems.Add(
			name,
			Path.GetFullPath(file),
			EnvDTE.vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent
		);
		ide.Solution.Close(false);
	}

	public void Refresh()
	{
		if (ide==null)
			return;
	}

	public void MakeSureToolboxHasNoExtraTab()
	{
		if (cpTab.ToolBoxItems.Count==1)
			cpTab.Delete();
	}

	EnvDTE.ToolBoxTab GetCPTab()
	{
		foreach (EnvDTE.ToolBoxTab t in toolbox.ToolBoxTabs)
		{
			if (string.Compare(t.Name, tabName, true)==0)
				return t;
		}

		return null;
	}

	EnvDTE.ToolBoxTab EnsureCPTab()
	{
		EnvDTE.ToolBoxTab tab = GetCPTab();

		// if not found, add it
		if (tab==null)
		{
			tab = toolbox.ToolBoxTabs.Add(tabName);
		}

		return tab;
	}

	public void UninstallToolboxItem(string itemName)
	{
		cpTab.Activate();
		cpTab.ToolBoxItems.Item(1).Select();

		// ToolBoxItems is 1-based, so the loop runs from 1 to Count inclusive.
		for (int i=1; i<= cpTab.ToolBoxItems.Count; ++i)
		{
			EnvDTE.ToolBoxItem item = cpTab.ToolBoxItems.Item(i);
			if (string.Compare(item.Name, itemName, true)==0)
			{
				item.Select();
				item.Delete();
			}
		}
	}

	public void UninstallToolboxItems(string[] itemNames)
	{
		for (int i=0; i<itemNames.Length; ++i)
		{
			string name = itemNames[i];
			UninstallToolboxItem(name);
		}
	}
}
