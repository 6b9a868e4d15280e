/*
 * Steps of an NTLM exchange in sequence, with None as the zero default.
 */
namespace ComponentPro.Net
{
	internal enum NtlmAuthenticationState
	{
		None = 0,
		Negotiate = 1,
		Challenge = 2,
		Authenticate = 3,
	}
}
