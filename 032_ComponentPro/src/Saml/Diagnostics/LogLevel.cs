/*
 * Orders log detail levels: each higher number means more output, from None at 0 up to Verbose at
 * 3.
 */
namespace ComponentPro.Saml.Diagnostics
{
	public enum LogLevel
	{
		None = 0,
		Error = 1,
		Info = 2,
		Verbose = 3
	}
}
