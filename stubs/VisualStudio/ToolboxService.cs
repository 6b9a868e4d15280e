// Stand-in for Visual Studio's toolbox service (System.Drawing.Design.IToolboxService), which a
// package reaches through its GetService. Adding and removing items changes the stand-in toolbox
// of one Visual Studio version (ToolboxStore); the members that no caller here uses throw.
using System;
using System.Drawing.Design;

namespace VisualStudioStandIn
{
	public sealed class ToolboxService : IToolboxService
	{
		readonly string version;

		public ToolboxService(string version)
		{
			this.version = version;
		}

		void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			ToolboxStore store = ToolboxStore.Open(version);
			ToolboxTabEntry tab = store.FindTab(category) ?? store.AddTab(category);
			tab.Items.Add(new ToolboxEntry { Name = toolboxItem.DisplayName, TypeName = toolboxItem.TypeName, AssemblyPath = toolboxItem.AssemblyName.Name });
			store.Save();
		}

		void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			ToolboxStore store = ToolboxStore.Open(version);
			foreach (ToolboxTabEntry tab in store.Tabs)
				tab.Items.RemoveAll(i => i.TypeName == toolboxItem.TypeName);
			store.Save();
		}

		System.Drawing.Design.CategoryNameCollection System.Drawing.Design.IToolboxService.CategoryNames { get { throw new NotImplementedException(); } }
		string System.Drawing.Design.IToolboxService.SelectedCategory { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		void System.Drawing.Design.IToolboxService.AddCreator(System.Drawing.Design.ToolboxItemCreatorCallback creator, string format) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.AddCreator(System.Drawing.Design.ToolboxItemCreatorCallback creator, string format, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.AddLinkedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItem System.Drawing.Design.IToolboxService.DeserializeToolboxItem(object serializedObject) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItem System.Drawing.Design.IToolboxService.DeserializeToolboxItem(object serializedObject, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItem System.Drawing.Design.IToolboxService.GetSelectedToolboxItem() { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItem System.Drawing.Design.IToolboxService.GetSelectedToolboxItem(System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItemCollection System.Drawing.Design.IToolboxService.GetToolboxItems() { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItemCollection System.Drawing.Design.IToolboxService.GetToolboxItems(System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItemCollection System.Drawing.Design.IToolboxService.GetToolboxItems(string category) { throw new NotImplementedException(); }
		System.Drawing.Design.ToolboxItemCollection System.Drawing.Design.IToolboxService.GetToolboxItems(string category, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		bool System.Drawing.Design.IToolboxService.IsSupported(object serializedObject, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		bool System.Drawing.Design.IToolboxService.IsSupported(object serializedObject, System.Collections.ICollection filterAttributes) { throw new NotImplementedException(); }
		bool System.Drawing.Design.IToolboxService.IsToolboxItem(object serializedObject) { throw new NotImplementedException(); }
		bool System.Drawing.Design.IToolboxService.IsToolboxItem(object serializedObject, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.Refresh() { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.RemoveCreator(string format) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.RemoveCreator(string format, System.ComponentModel.Design.IDesignerHost host) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.RemoveToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category) { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.SelectedToolboxItemUsed() { throw new NotImplementedException(); }
		object System.Drawing.Design.IToolboxService.SerializeToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem) { throw new NotImplementedException(); }
		bool System.Drawing.Design.IToolboxService.SetCursor() { throw new NotImplementedException(); }
		void System.Drawing.Design.IToolboxService.SetSelectedToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem) { throw new NotImplementedException(); }
	}
}
