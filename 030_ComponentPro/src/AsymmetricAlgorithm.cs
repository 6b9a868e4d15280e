/*
 * Extends the framework's asymmetric algorithm base with abstract key-exchange creation and
 * decryption, plus import and export of SerializableAlgorithmParameters, which every concrete
 * subclass must supply.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

internal abstract class AsymmetricAlgorithm : System.Security.Cryptography.AsymmetricAlgorithm {
	public abstract Byte[] CreateKeyExchange();
	public abstract Byte[] DecryptKeyExchange(Byte[] exchange);
	public abstract void ImportParameters(SerializableAlgorithmParameters parameters);
	public abstract SerializableAlgorithmParameters ExportParameters(Boolean includePrivateParameters);

	public AsymmetricAlgorithm() {
	}
}
