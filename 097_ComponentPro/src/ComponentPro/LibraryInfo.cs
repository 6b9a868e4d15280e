/*
 * Holds compile-time constants that identify the library: its assembly version, target framework
 * range, trial marker and product name.
 */
namespace ComponentPro
{
	internal sealed class LibraryInfo
	{
		public const string AssemblyVersion = "6.7.20.27027";

		public const string FrameVersion = ".NET 2.0 -> 3.5";
		public const string Trial = "(Trial)";
		public const string Name = "IPLookup";
    }
}
