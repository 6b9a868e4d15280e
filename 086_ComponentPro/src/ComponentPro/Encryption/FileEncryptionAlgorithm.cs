/*
 * Enumerates four file encryption choices, each pairing a cipher with a mode.
 */
namespace ComponentPro.Encryption {
public enum FileEncryptionAlgorithm {
	AesXts, AesCbc, TripleDesCbc, TwofishCbc
}
}
