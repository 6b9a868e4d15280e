/*
 * An enum with one member, Default, which is 0.
 */
namespace ComponentPro.Net
{
	internal enum DefaultKind
	{
		Default
	}
}
