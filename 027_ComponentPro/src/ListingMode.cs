/*
 * Listing modes 0, 1 and 3; no member has the value 2.
 */
using ComponentPro.Net;

internal enum ListingMode
{
	Mode0,
	Mode1,
	Mode3 = 3
}
