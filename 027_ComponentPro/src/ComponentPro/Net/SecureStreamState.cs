/*
 * Five stream states numbered 0 through 4.
 */
namespace ComponentPro.Net
{
	internal enum SecureStreamState
	{
		State0,
		State1,
		State2,
		State3,
		State4
	}
}
