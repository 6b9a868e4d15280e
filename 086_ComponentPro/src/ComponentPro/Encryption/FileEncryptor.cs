/*
 * Declares the two directions, encrypt and decrypt, that the cipher helpers branch on.
 */
namespace ComponentPro.Encryption
{
	/// <summary>
	/// FileEncryptor encrypts and decrypts files.
	/// </summary>
	public partial class FileEncryptor
	{
		enum CipherType
		{
			Encrypt,
			Decrypt
		}
	}
}
