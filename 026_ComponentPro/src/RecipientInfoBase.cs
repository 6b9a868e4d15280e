/*
 * Abstract base for a recipient entry that exposes its identifier, key-encryption algorithm,
 * encrypted key, certificate and encoding. It also records which c_QG message it belongs to:
 * AttachToMessage sets the binding and the Message property reads it back.
 */
using System;
using System.Security.Cryptography;

using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

internal abstract class RecipientInfoBase
{
	private c_QG _message;

	public abstract SubjectIdentifier RecipientIdentifier
	{ get; }
	public abstract c_NF KeyEncryptionAlgorithm
	{ get; }
	public abstract byte[] EncryptedKey
	{ get; }
	public abstract c_BC Certificate
	{ get; }
	public abstract c_HC Key
	{ get; }

	internal abstract void Encrypt(c_TC key, c_VG options);
	internal abstract byte[] Encode(bool explicitTag);
	internal abstract bool IsSupported
	{ get; }
	internal abstract int Version
	{ get; }

	internal abstract RecipientInfoBase Clone();

	internal c_QG Message
	{
		get
		{
			return _message;
		}
	}

	internal virtual void AttachToMessage(c_QG message)
	{
		// A null message clears any existing binding.
		if (message != null)
		{
			// To move to another message, first pass null and then the new message. Attaching
			// while already bound throws, even when the message is the same instance.
			if (_message != null)
			{
				throw new CryptographicException(
					"The recipient was already associated with another message.");
			}

			_message = message;
		}
		else
		{
			_message = null;
		}
	}
}
