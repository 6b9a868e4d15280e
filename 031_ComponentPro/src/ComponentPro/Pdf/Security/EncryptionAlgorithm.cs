/*
 * Numbered from 1, so the default value, zero, names no algorithm.
 */
namespace ComponentPro.Pdf.Security;

internal enum EncryptionAlgorithm
{
	Rc4Bit40 = 1,
	Rc4Bit128,
	Aes128,
	Aes256
}
