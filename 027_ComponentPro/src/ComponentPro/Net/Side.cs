/*
 * Two sides, First 0 and Second 1.
 */
namespace ComponentPro.Net
{
	internal enum Side
	{
		First,
		Second
	}
}
