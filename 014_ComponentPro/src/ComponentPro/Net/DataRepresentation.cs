/*
 * Two representation values where Network, not Native, is the zero default.
 */
namespace ComponentPro.Net
{
	internal enum DataRepresentation
	{
		Native = 0x10,
		Network =  0x00,
	}
}
