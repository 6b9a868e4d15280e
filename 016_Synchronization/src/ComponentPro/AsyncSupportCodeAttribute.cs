using System;

namespace ComponentPro
{
	/// <summary>
	/// Marks a class whose XxxAsync methods start their work through the named static dispatcher
	/// (for example <c>RunSync</c>) of the given type, which takes the method id and the arguments.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class AsyncSupportCodeAttribute : Attribute
	{
		public readonly string Prefix;
		public readonly string DispatcherName;
		public readonly Type DispatcherType;

		public AsyncSupportCodeAttribute(string prefix, string dispatcherName, Type dispatcherType)
		{
			Prefix = prefix;
			DispatcherName = dispatcherName;
			DispatcherType = dispatcherType;
		}
	}
}
