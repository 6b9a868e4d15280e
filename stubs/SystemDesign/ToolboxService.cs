// Stand-in for the .NET Framework's System.Drawing.Design.ToolboxService.GetToolboxItem(Type),
// which Mono's System.Design does not hold. It is compiled into the toolbox package under the
// package's namespace, so the package's call binds to it; it makes the toolbox item that a
// component type names in its [ToolboxItem] attribute (System.Drawing.Design.ToolboxItem unless
// the type names another), and none for a type that is no creatable component or is marked
// [ToolboxItem(false)].
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace ComponentPro
{
	static class ToolboxService
	{
		public static ToolboxItem GetToolboxItem(Type toolType)
		{
			if (!typeof(IComponent).IsAssignableFrom(toolType) || toolType.IsAbstract || toolType.GetConstructor(Type.EmptyTypes) == null)
				return null;
			ToolboxItemAttribute attribute = (ToolboxItemAttribute)TypeDescriptor.GetAttributes(toolType)[typeof(ToolboxItemAttribute)];
			if (attribute == null || attribute.ToolboxItemType == null)
				return null;
			return (ToolboxItem)Activator.CreateInstance(attribute.ToolboxItemType, toolType);
		}
	}
}
