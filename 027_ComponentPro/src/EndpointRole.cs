/*
 * Two endpoint roles, Primary 0 and Secondary 1.
 */
using System.Net.Sockets;

internal enum EndpointRole
{
	Primary,
	Secondary
}
