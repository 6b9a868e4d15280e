/*
 * Byte-sized alert severity with TLS alert-level values: Warning is 1 and Fatal is 2.
 */
namespace ComponentPro.Net
{
	internal enum AlertLevel : byte
	{
		Warning = 1,
		Fatal
	}
}
