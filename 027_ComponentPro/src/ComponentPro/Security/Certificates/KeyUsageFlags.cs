/*
 * Key usage flags with the values of .NET's X509KeyUsageFlags: the first usage byte fills the low
 * eight bits, and DecipherOnly, from the second byte, is 32768.
 */
using System;

namespace ComponentPro.Security.Certificates
{
	[Flags]
	internal enum KeyUsageFlags
	{
		DigitalSignature = 128,
		NonRepudiation = 64,
		KeyEncipherment = 32,
		DataEncipherment = 16,
		KeyAgreement = 8,
		KeyCertSign = 4,
		CrlSign = 2,
		EncipherOnly = 1,
		DecipherOnly = 32768
	}
}
