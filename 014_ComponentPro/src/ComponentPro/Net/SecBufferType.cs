/*
 * Two buffer kinds with explicit values one and two; zero has no name.
 */
namespace ComponentPro.Net
{
	internal enum SecBufferType
	{
		Data = 1,
		Token = 2,
	}
}
