/*
 * Two directions, Inbound 0 and Outbound 1.
 */
using ComponentPro.Net;

internal enum Direction
{
	Inbound,
	Outbound
}
