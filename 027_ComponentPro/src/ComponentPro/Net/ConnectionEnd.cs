/*
 * The end a party plays on a connection: Client is 0 and Server is 1.
 */
namespace ComponentPro.Net
{
	internal enum ConnectionEnd
	{
		Client,
		Server
	}
}
