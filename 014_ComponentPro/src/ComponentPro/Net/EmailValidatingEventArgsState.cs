/*
 * States a validating handler can set, with None as the zero default.
 */
namespace ComponentPro.Net
{
	internal enum EmailValidatingEventArgsState
	{
		None = 0,
		Skip = 1,
		AbortProcess = 2,
	}
}
