/*
 * Three record kinds numbered 0, 1 and 2.
 */
namespace ComponentPro.Net
{
	internal enum RecordKind
	{
		Kind0,
		Kind1,
		Kind2
	}
}
