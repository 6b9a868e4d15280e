// Stand-in for Visual Studio's toolbox: the tabs and items of one Visual Studio version, kept in
// a text file (one line a tab, "tab" then tab-separated items "name|type|assembly path") under
// the local application data folder, VisualStudio/<version>/Toolbox.txt, the way Visual Studio
// keeps its toolbox per version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VisualStudioStandIn
{
	public sealed class ToolboxEntry
	{
		public string Name;
		public string TypeName;
		public string AssemblyPath;
	}

	public sealed class ToolboxTabEntry
	{
		public string Name;
		public readonly List<ToolboxEntry> Items = new List<ToolboxEntry>();
	}

	public sealed class ToolboxStore
	{
		/// <summary>The name Visual Studio gives the first item of every tab.</summary>
		public const string PointerName = "Pointer";

		public readonly string Version;
		public readonly List<ToolboxTabEntry> Tabs = new List<ToolboxTabEntry>();

		ToolboxStore(string version)
		{
			Version = version;
		}

		public static string FilePath(string version)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VisualStudio", version, "Toolbox.txt");
		}

		public static ToolboxStore Open(string version)
		{
			ToolboxStore store = new ToolboxStore(version);
			string path = FilePath(version);
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					string[] fields = line.Split('\t');
					ToolboxTabEntry tab = new ToolboxTabEntry { Name = fields[0] };
					foreach (string field in fields.Skip(1))
					{
						string[] parts = field.Split('|');
						tab.Items.Add(new ToolboxEntry { Name = parts[0], TypeName = parts[1], AssemblyPath = parts[2] });
					}
					store.Tabs.Add(tab);
				}
			return store;
		}

		public void Save()
		{
			string path = FilePath(Version);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, Tabs.Select(t => t.Name + string.Concat(t.Items.Select(i => "\t" + i.Name + "|" + i.TypeName + "|" + i.AssemblyPath))).ToArray());
		}

		public ToolboxTabEntry FindTab(string name)
		{
			return Tabs.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A new tab holds the pointer item, as in Visual Studio.</summary>
		public ToolboxTabEntry AddTab(string name)
		{
			ToolboxTabEntry tab = new ToolboxTabEntry { Name = name };
			tab.Items.Add(new ToolboxEntry { Name = PointerName, TypeName = "", AssemblyPath = "" });
			Tabs.Add(tab);
			return tab;
		}

		/// <summary>
		/// The component types of an assembly that the toolbox shows: public, creatable
		/// components not marked [ToolboxItem(false)].
		/// </summary>
		public static IEnumerable<Type> ComponentTypes(System.Reflection.Assembly assembly)
		{
			return assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract
				&& typeof(System.ComponentModel.IComponent).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null
				&& !System.ComponentModel.TypeDescriptor.GetAttributes(t).Contains(System.ComponentModel.ToolboxItemAttribute.None));
		}

		public void Write(TextWriter writer)
		{
			writer.WriteLine("Toolbox of Visual Studio {0}:", Version);
			foreach (ToolboxTabEntry tab in Tabs)
			{
				writer.WriteLine("  [{0}]", tab.Name);
				foreach (ToolboxEntry item in tab.Items)
					writer.WriteLine("    {0}{1}", item.Name, item.TypeName.Length > 0 ? "  (" + item.TypeName + ", " + item.AssemblyPath + ")" : "");
			}
		}
	}
}
