/*
 * Byte-sized record content types numbered 20 through 23, as in the TLS record layer.
 */
namespace ComponentPro.Net
{
	internal enum ContentType : byte
	{
		ChangeCipherSpec = 20,
		Alert,
		Handshake,
		ApplicationData
	}
}
