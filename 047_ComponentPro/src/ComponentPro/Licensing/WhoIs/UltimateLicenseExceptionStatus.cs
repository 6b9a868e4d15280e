/*
 * Holds three status values, numbered 0 to 2, that a licensing error can carry.
 */
using System;

namespace ComponentPro.Licensing.WhoIs
{
	[Serializable]
	public enum UltimateLicenseExceptionStatus
	{
		InvalidKey,
		InvalidDate,
		LicenseExpired
	}
}
