/*
 * Bit flags, one bit per requirement, combined with OR into a single mask.
 */
using System;

namespace ComponentPro.Net
{
	[Flags]
	internal enum ContextRequirements
	{
		Delegate = 0x001,
		MutualAuthentication = 0x002,
		Confidentiality = 0x010, 
		Connection = 0x800,
		Integrity = 0x10000,
	}
}
