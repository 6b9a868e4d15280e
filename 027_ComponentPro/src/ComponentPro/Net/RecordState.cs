/*
 * Six record states numbered 0 through 5.
 */
namespace ComponentPro.Net
{
	internal enum RecordState
	{
		State0,
		State1,
		State2,
		State3,
		State4,
		State5
	}
}
