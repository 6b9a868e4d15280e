using System;

/// <summary>
/// The calls ToolBoxInstaller makes on the helper of one toolbox tab: add an assembly's
/// components, remove controls by name, drop the tab once only its pointer item is left, and
/// let the IDE objects go.
/// </summary>
partial class SmartToolBox : IDisposable
{
	public void AddToToolBoxTab(string name, string file)
	{
		InstallToolboxItem(name, file);
	}

	public void RemoveMultipleControls(string[] itemNames)
	{
		UninstallToolboxItems(itemNames);
	}

	public void Cleanup()
	{
		MakeSureToolboxHasNoExtraTab();
	}

	public void Dispose()
	{
		cpTab = null;
		toolbox = null;
		ide = null;
	}
}
