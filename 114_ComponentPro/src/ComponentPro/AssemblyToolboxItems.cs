/*
 * Pairs one assembly name with a map from toolbox tab name to a comma-separated list of type names
 * that are loaded from that assembly.
 */
using System.Collections.Generic;

namespace ComponentPro
{
	public sealed class AssemblyToolboxItems
	{
		public AssemblyToolboxItems(string assembly, Dictionary<string, string> toolboxItems)
		{
			_assembly = assembly;
			_toolboxItems = toolboxItems;
		}

		public string Assembly { get { return _assembly; } }

		public Dictionary<string, string> ToolboxItems { get { return _toolboxItems; } }

		string _assembly;
		Dictionary<string, string> _toolboxItems;
	}
}
