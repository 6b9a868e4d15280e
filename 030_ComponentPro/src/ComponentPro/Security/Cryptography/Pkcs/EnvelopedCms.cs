using System.Collections;

using ComponentPro.Security.Cryptography.Pkcs;
using System.IO;
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	using System;
	using System.Runtime.InteropServices;

	using ComponentPro.Security.Certificates;

	/// <summary>
	/// Represents an encrypted PKCS #7 message.
	/// </summary>
	/// <remarks>
	/// <para>This class represents a
	/// <see href="http://www.ietf.org/rfc/rfc2315.txt">PKCS #7</see>
	/// wrapper around encrypted data.</para>
	/// </remarks>
	[Serializable]
	internal class EnvelopedCms : Asn1, System.Runtime.Serialization.ISerializable
	{
		#region Constructing

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopedCms"/> class.
		/// </summary>
		/// <remarks>
		/// <para>The constructor initializes empty message.</para>
		/// <para>Use the <see cref="Encrypt"/> method to set the message content
		/// and encrypt the data.</para>
		/// </remarks>
		public EnvelopedCms()
			: this( null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopedCms"/> class with the specified content information.
		/// </summary>
		/// <param name="contentInfo">Content information.</param>
		/// <remarks>
		/// <para>This overloaded constructor stores a value that represents the content and
		/// uses Triple DES to encrypt it.
		/// </para>
		/// <para>Use the <see cref="Encrypt"/> method to encrypt the data.
		/// Use the <see cref="EnvelopedCms.ContentInfo"/> property to initialize the message content.
		/// </para>
		/// </remarks>
		public EnvelopedCms( ContentInfo contentInfo)
			: this( contentInfo, new ObjectIdentifier( "1.2.840.113549.3.7"))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopedCms"/> class with the specified content information
		/// and encryption algorithm.
		/// </summary>
		/// <remarks>
		/// This constructor stores a value that represents the content, a value
		/// that represents the encrypted content and a value that represents
		/// the encryption algorithm to use to encrypt the content.
		/// <para>Use the <see cref="Encrypt"/> method to encrypt the data.
		/// Use the <see cref="EnvelopedCms.ContentInfo"/> property to initialize
		/// the content information.
		/// </para>
		/// </remarks>
		/// <param name="contentInfo">Content information.</param>
		/// <param name="algorithm">Identifier of the encryption algorithm.</param>
		public EnvelopedCms( ContentInfo contentInfo, ObjectIdentifier algorithm)
			: this( contentInfo, algorithm, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvelopedCms"/> class with the specified content information,
		/// encryption algorithm and symmetric key length.
		/// </summary>
		/// <param name="contentInfo">Content information.</param>
		/// <param name="algorithm">Identifier of the encryption algorithm.</param>
		/// <param name="keyLength">The length of the symmetric key to use to encrypt the content.</param>
		public EnvelopedCms( ContentInfo contentInfo, ObjectIdentifier algorithm, int keyLength)
		{
			m_Silent = true;
			m_RecipientSelector = RecipientSelectors.Default;

			FreeCms();

			if ( contentInfo == null)
				contentInfo = new ContentInfo( new byte[0]);
			if ( algorithm == null)
				algorithm = new ObjectIdentifier( "1.2.840.113549.3.7");

			SymmetricAlgorithm symAlgorithm;
			AlgorithmIdentifier encAlgorithmElement;
			AlgorithmIdentifier.GetWrappedSymmetricAlgorithm( algorithm, keyLength, out symAlgorithm, out encAlgorithmElement);

			if ( symAlgorithm != null)
			{
				m_SymmetricKeyBytes = symAlgorithm.Key;
				symAlgorithm.Clear();
			}

			m_ContentInfo = contentInfo;
			m_EncryptedContentInfo = new EncryptedContentInfo(
				m_ContentInfo,
				encAlgorithmElement);
		}

		private EnvelopedCms( EnvelopedCms source)
		{
			m_Version = new Integer( 0);
			m_RootContent = new OuterContentInfo( this, new ObjectIdentifier( "1.2.840.113549.1.7.3"));

			m_OriginatorInfo = new OriginatorInfo();
			foreach ( Certificate cert in source.m_OriginatorInfo.Certificates)
				m_OriginatorInfo.Certificates.Add( cert);
			foreach ( RevocationInfoChoice crl in source.m_OriginatorInfo.Crls)
				m_OriginatorInfo.Crls.Add( crl);

			m_RecipientInfos = new RecipientInfos( this);
			foreach ( RecipientInfo recipInfo in source.m_RecipientInfos)
				m_RecipientInfos.Add( recipInfo.Copy());

			if ( source.m_EncryptedContentInfo != null)
				m_EncryptedContentInfo = source.m_EncryptedContentInfo.Copy();

			m_UnprotectedAttributes = new CmsAttributeCollection();
			foreach ( CmsAttribute attribute in source.m_UnprotectedAttributes)
				m_UnprotectedAttributes.Add( attribute.Copy());

			if ( source.m_SymmetricKeyBytes != null)
				m_SymmetricKeyBytes = (byte[]) source.m_SymmetricKeyBytes.Clone();

			m_Encrypted = source.m_Encrypted;
			m_RecipientSelector = source.m_RecipientSelector;
			m_Silent = source.m_Silent;
		}

		private EnvelopedCms( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: this()
		{
			m_Silent = info.GetBoolean( "silent");
			byte[] dataValue = (byte[]) info.GetValue( "data", typeof( byte[]));
			DecodeMessage( dataValue);
		}

		/// <summary>
		/// Creates a copy of this message.
		/// </summary>
		/// <returns>A copy of this message.</returns>
		public EnvelopedCms Copy()
		{
			return new EnvelopedCms( this);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the selector of recipient certificates.
		/// </summary>
		/// <remarks>
		/// Setting a different selector resolves the certificates of all recipients again.
		/// </remarks>
		public IRecipientSelector RecipientSelector
		{
			get { return m_RecipientSelector; }
			set
			{
				if ( m_RecipientSelector != value)
				{ 
					m_RecipientSelector = value;
					using ( CertificateStore store = new CertificateStore( m_OriginatorInfo.Certificates))
					{
						foreach ( RecipientInfo recipInfo in m_RecipientInfos)
							recipInfo.ResolveCertificate( store, m_RecipientSelector);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether private keys are accessed silently.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="true"/>.
		/// </remarks>
		public bool Silent
		{
			get { return m_Silent; }
			set { m_Silent = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the message is encrypted.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the message is encrypted; otherwise, <see langword="false"/>.
		/// </value>
		/// <remarks>
		/// <para>This read-only property indicates whether <see cref="EnvelopedCms"/>
		/// object contains encrypted or decrypted content.
		/// </para>
		/// <para>You can encrypt the message by calling <see cref="Encrypt()"/>
		/// and decrypt message by calling <see cref="Decrypt()"/>.
		/// If you already have an encrypted data packet, you may pass it to
		/// <see cref="EnvelopedCms.DecodeMessage(System.IO.Stream)"/> or
		/// <see cref="EnvelopedCms.DecodeMessage(Byte[])"/> methods.
		/// </para>
		/// </remarks>
		public bool IsEncrypted
		{
			get { return m_Encrypted; }
		}

		/// <summary>
		/// Gets the unprotected attributes of the message.
		/// </summary>
		public CmsAttributeCollection UnprotectedAttributes
		{
			get { return m_UnprotectedAttributes; }
		}

		/// <summary>
		/// Gets the originator certificates.
		/// </summary>
		public ExtendedPublicKeyCertificateCollection Certificates
		{
			get { return m_OriginatorInfo.Certificates; }
		}

		/// <summary>
		/// Gets the originator revocation information.
		/// </summary>
		public RevocationInfoChoiceCollection Crls
		{
			get { return m_OriginatorInfo.Crls; }
		}

		/// <summary>
		/// Gets the recipients of the message.
		/// </summary>
		public RecipientInfos RecipientInfos
		{
			get { return m_RecipientInfos; }
		}

		/// <summary>
		/// Gets or sets the content of the message.
		/// </summary>
		/// <value>
		/// The content; or a null reference (Nothing in Basic) if no content has been loaded.
		/// </value>
		/// <exception cref="CryptographicException">
		/// The message is encrypted.
		/// </exception>
		public ContentInfo ContentInfo
		{
			get
			{
				if ( m_EncryptedContentInfo == null)
					return null;

				if ( m_ContentInfo == null)
					m_ContentInfo = new ContentInfo( m_EncryptedContentInfo.ContentType.Oid, m_EncryptedContentInfo.ContentBytes);
				return m_ContentInfo;
			}
			set
			{
				if ( m_Encrypted)
					throw new CryptographicException( "Cannot change content of an encrypted message, derypt it first.");

				m_ContentInfo = value;
				AlgorithmIdentifier encryptionAlgo = m_EncryptedContentInfo.ContentEncryptionAlgorithm;
				m_EncryptedContentInfo = new EncryptedContentInfo( m_ContentInfo, encryptionAlgo);
			}
		}

		/// <summary>
		/// Gets the content encryption algorithm.
		/// </summary>
		/// <value>
		/// A copy of the content encryption algorithm; or a null reference (Nothing in Basic) if it is not available.
		/// </value>
		public AlgorithmIdentifier ContentEncryptionAlgorithm
		{
			get
			{
				if ( m_EncryptedContentInfo == null || m_EncryptedContentInfo.ContentEncryptionAlgorithm == null) 
					return null;

				m_ContentEncryptionAlgorithm = m_EncryptedContentInfo.ContentEncryptionAlgorithm.Copy();
				return m_ContentEncryptionAlgorithm;
			}
		}

		/// <summary>
		/// Gets a value indicating whether a private key is available to decrypt the message.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if a recipient has a private key; otherwise, <see langword="false"/>.
		/// </value>
		public bool HasPrivateKey
		{
			get
			{
				foreach ( RecipientInfo recipient in m_RecipientInfos)
				{
					if ( recipient.HasPrivateKey)
						return true;
				}

				return HasKeyAgreements();
			}
		}

		#endregion

		#region Encrypting/decrypting

		/// <summary>
		/// Returns the symmetric key used to encrypt the message content.
		/// </summary>
		/// <returns>
		/// The symmetric key bytes if available; otherwise, a null reference (Nothing in Basic).
		/// </returns>
		public byte[] GetContentEncryptionKey()
		{
			if ( m_SymmetricKeyBytes != null)
				return m_SymmetricKeyBytes;

			foreach ( RecipientInfo recipInfo in m_RecipientInfos)
			{
				byte[] data = recipInfo.GetSymmetricKey( m_Silent);
				if ( data != null)
				{
					m_SymmetricKeyBytes = data;
					return m_SymmetricKeyBytes;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the symmetric algorithm used to encrypt the message content.
		/// </summary>
		/// <returns>
		/// The symmetric algorithm if available, otherwise returns a null reference (Nothing in Basic).
		/// </returns>
		/// <exception cref="CryptographicException">
		/// The message has not been loaded.
		/// </exception>
		public SymmetricAlgorithm GetContentEncryptionAlgorithm()
		{
			byte[] keyData = GetContentEncryptionKey();
			if ( keyData == null)
				return null;

			if ( m_EncryptedContentInfo == null)
				throw new CryptographicException( "No message has been loaded yet.");

			return m_EncryptedContentInfo.GetContentEncryptionAlgorithm( keyData); 
		}

		/// <summary>
		/// Encrypts the content contained in this message.
		/// </summary>
		/// <exception cref="CryptographicException">
		/// <para>The message is already encrypted.</para>
		/// <para>The symmetric key cannot be retrieved.</para>
		/// </exception>
		public void Encrypt()
		{
			if ( m_Encrypted)
				throw new CryptographicException( "The message is already encrypted.");

			if ( m_EncryptedContentInfo.ContentEncryptionAlgorithm.Oid.Value == "1.2.643.2.2.21")
			{
				EncryptKT( );
				return;
			}

			foreach ( RecipientInfo recipient in m_RecipientInfos)
			{
				Certificate cert = recipient.Certificate;
				if ( cert != null && cert.CertSign == CertSign.Gost)
					throw new CryptographicException( "Cannot use the selected content encryption algorithm with GOST certificates.");
			}

			SymmetricAlgorithm symAlgorithm = GetContentEncryptionAlgorithm();
			if ( symAlgorithm == null)
				throw new CryptographicException( "Cannot retrieve the symmetric key.");

			ICryptoTransform encryptor = symAlgorithm.CreateEncryptor( );
			byte[] input = ((EncryptedContentInfo) m_EncryptedContentInfo).ContentBytes;
			input = encryptor.TransformFinalBlock( input, 0, input.Length);
			((EncryptedContentInfo) m_EncryptedContentInfo).ContentBytes = input;
			m_ContentInfo = null;

			m_Encrypted = true;
		}

		[System.Security.SecuritySafeCritical]
		private void EncryptKT()
		{
			IntPtr[] rgpRecipentCerts = new IntPtr[ m_RecipientInfos.Count];
			for ( int i = 0; i < m_RecipientInfos.Count; i++)
			{
				RecipientInfo recipInfo = m_RecipientInfos[ i];
				Certificate certificate = recipInfo.Certificate;
				if ( certificate == null)
					throw new CryptographicException( "The selected content encryption algorithm requires all recipient certificates to be present.");
				if ( certificate.CertSign != CertSign.Gost)
					throw new CryptographicException( "The selected content encryption algorithm can only be used with GOST certificates.");

				rgpRecipentCerts[ i] = certificate.Handle;
			}

			byte[] pbToBeEncrypted = ((EncryptedContentInfo) m_EncryptedContentInfo).ContentBytes;

			CAPI.CRYPT_ENCRYPT_MESSAGE_PARA msgEncryptParam = new CAPI.CRYPT_ENCRYPT_MESSAGE_PARA();
			msgEncryptParam.cbSize = Marshal.SizeOf( typeof( CAPI.CRYPT_ENCRYPT_MESSAGE_PARA));
			// X509_ASN_ENCODING | PKCS_7_ASN_ENCODING
			msgEncryptParam.dwMsgEncodingType = 65537;
			msgEncryptParam.hCryptProv = GostCryptoWrapper.GetCryptoContext();
			msgEncryptParam.ContentEncryptionAlgorithm.pszObjId = "1.2.643.2.2.21";

			int cbEncryptedBlob = 0;

			if ( CAPI.CryptEncryptMessage(
				ref msgEncryptParam,
				rgpRecipentCerts.Length,
				rgpRecipentCerts,
				pbToBeEncrypted,
				pbToBeEncrypted.Length,
				null,
				ref cbEncryptedBlob) == 0)
			{
				throw new CryptographicException( string.Format( "Unable to encrypt message ({0}).",
					Marshal.GetLastWin32Error()));
			}

			byte[] pbEncryptedBlob = new byte[ cbEncryptedBlob];
			if ( CAPI.CryptEncryptMessage(
				ref msgEncryptParam,
				rgpRecipentCerts.Length,
				rgpRecipentCerts,
				pbToBeEncrypted,
				pbToBeEncrypted.Length,
				pbEncryptedBlob,
				ref cbEncryptedBlob) == 0)
			{
				throw new CryptographicException( string.Format( "Unable to encrypt message ({0}).",
					Marshal.GetLastWin32Error()));
			}

			if ( cbEncryptedBlob < pbEncryptedBlob.Length)
			{
				byte[] newBlob = new byte[ cbEncryptedBlob];
				Array.Copy( pbEncryptedBlob, newBlob, cbEncryptedBlob);
				pbEncryptedBlob = newBlob;
			}

			EnvelopedCms msgEnvelope = new EnvelopedCms();
			msgEnvelope.DecodeMessage( pbEncryptedBlob);

			foreach ( RecipientInfo recipInfo in m_RecipientInfos)
			{
				KeyTransRecipientInfo itemToUpdate = (KeyTransRecipientInfo) recipInfo;
				bool bFound = false;
				foreach ( RecipientInfo newRecipInfo in msgEnvelope.m_RecipientInfos)
				{
					if ( !(newRecipInfo is KeyTransRecipientInfo))
						throw new CryptographicException( "Encrypted message uses an unsupported format.");

					if ( newRecipInfo.RecipientIdentifier.Issuer.ToString() != itemToUpdate.Certificate.GetIssuerName()
						|| !Integer.AreEqual( newRecipInfo.RecipientIdentifier.Serial, itemToUpdate.Certificate.GetSerialNumber()))
						continue;

					bFound = true;
					itemToUpdate.SetEncryptedKey( newRecipInfo.EncryptedKey);

					break;
				}

				if ( !bFound)
					throw new CryptographicException( "Encrypted message uses does not cotnain all recipients.");
			}

			m_EncryptedContentInfo = new EncryptedContentInfo(
				msgEnvelope.ContentInfo,
				msgEnvelope.m_EncryptedContentInfo.ContentEncryptionAlgorithm);
			m_ContentEncryptionAlgorithm = null;
			m_ContentInfo = null;
			m_Encrypted = true;
		}

		private bool HasKeyAgreements()
		{
			foreach ( RecipientInfo recipInfo in m_RecipientInfos)
			{
				if ( !recipInfo.HasPrivateKey)
					continue;

				Certificate certificate = recipInfo.Certificate;
				if ( certificate == null)
					continue;
				if ( certificate.CertSign != CertSign.Gost)
					continue;

				CertificateStore store = certificate.Store;
				if ( store == null || store.Name == null || store.Location == 0)
					continue;

				return true;
			}

			return false;
		}

		[System.Security.SecuritySafeCritical]
		private byte[] DecryptKeyAgreement()
		{
			foreach ( RecipientInfo recipInfo in m_RecipientInfos)
			{
				if ( !recipInfo.HasPrivateKey)
					continue;

				Certificate certificate = recipInfo.Certificate;
				if ( certificate == null)
					continue;
				if ( certificate.CertSign != CertSign.Gost)
					continue;

				CertificateStore store = certificate.Store;
				if ( store == null || store.Name == null || store.Location == 0)
					continue;

				byte [] pbEncryptedBlob = EncodeMessage();

				CAPI.CRYPT_DECRYPT_MESSAGE_PARA msgDecodeParam = new CAPI.CRYPT_DECRYPT_MESSAGE_PARA();
				msgDecodeParam.cbSize = Marshal.SizeOf( typeof( CAPI.CRYPT_DECRYPT_MESSAGE_PARA));
				// X509_ASN_ENCODING | PKCS_7_ASN_ENCODING
				msgDecodeParam.dwMsgAndCertEncodingType = 65537;
				msgDecodeParam.cCertStore = 1;
				msgDecodeParam.dwFlags = m_Silent ? 64 : 0;

				store = new CertificateStore( store.Name, store.Location);

				GCHandle gch = GCHandle.Alloc( store.Handle, GCHandleType.Pinned);
				try
				{
					msgDecodeParam.rghCertStore = gch.AddrOfPinnedObject();
				
					int cbDecryptedBlob = 0;

					if ( CAPI.CryptDecryptMessage(
						ref msgDecodeParam,
						pbEncryptedBlob,
						pbEncryptedBlob.Length,
						null,
						ref cbDecryptedBlob,
						IntPtr.Zero) == 0)
					{
						throw new CryptographicException( string.Format( "Unable to decrypt message ({0}).",
							Marshal.GetLastWin32Error()));
					}

					byte[] pbDecryptedBlob = new byte[ cbDecryptedBlob];
					if ( CAPI.CryptDecryptMessage(
						ref msgDecodeParam,
						pbEncryptedBlob,
						pbEncryptedBlob.Length,
						pbDecryptedBlob,
						ref cbDecryptedBlob,
						IntPtr.Zero) == 0)
					{
						throw new CryptographicException( string.Format( "Unable to decrypt message ({0}).",
							Marshal.GetLastWin32Error()));
					}

					return pbDecryptedBlob;
				}
				finally
				{
					gch.Free();
				}
			}

			return null;
		}

		/// <summary>
		/// Decrypts the message content.
		/// </summary>
		/// <exception cref="CryptographicException">
		/// <para>The message is already decrypted.</para>
		/// <para>The symmetric key cannot be retrieved.</para>
		/// <para>The content cannot be decrypted.</para>
		/// </exception>
		public void Decrypt()
		{
			if ( !m_Encrypted)
				throw new CryptographicException( "The message is already decrypted.");

			byte[] decryptedContent;
			SymmetricAlgorithm symAlgorithm = GetContentEncryptionAlgorithm();
			if ( symAlgorithm == null)
			{
				decryptedContent = DecryptKeyAgreement();
				if ( decryptedContent == null)
					throw new CryptographicException( "Cannot retrieve the symmetric key.");
			}
			else
			{
				ICryptoTransform decryptor = symAlgorithm.CreateDecryptor();
				decryptedContent = ((EncryptedContentInfo) m_EncryptedContentInfo).ContentBytes;
				decryptedContent = decryptor.TransformFinalBlock( decryptedContent, 0, decryptedContent.Length);
				decryptor.Dispose();
				symAlgorithm.Clear();
			}

			((EncryptedContentInfo) m_EncryptedContentInfo).ContentBytes = decryptedContent;
			m_ContentInfo = null;

			m_Encrypted = false;
		}

		#endregion 

		#region Encoding/decoding

		void Asn1.CheckTag( Asn1Tag tag, bool isConstructed, int index)
		{
			BerDecoder.CheckTag( Asn1Tag.Sequence, tag, isConstructed);
		}

		Asn1 Asn1.GetValueAt( Asn1Tag tag, bool isConstructed, int index)
		{
			switch ( index)
			{
				case 0:
					return m_Version;
				case 65536:
					return m_OriginatorInfo;
				case 1:
					return m_RecipientInfos;
				case 2:
					m_EncryptedContentInfo = new EncryptedContentInfo();
					return m_EncryptedContentInfo;
				case 65537:
					return new ImplicitTag( m_UnprotectedAttributes, 1, Asn1Tag.Set);
			}

			return null;
		}

		void Asn1.SetValueAt( byte[] input, int start, int length)
		{
		}

		void Asn1.VerifyValue()
		{
			if ( m_EncryptedContentInfo == null)
				throw new CryptographicException( "Enveloped data does not contain an encrypted content info.");

			int version = m_Version.ToInt32();
			if ( version < 0)
			{
				// A negative version marks a message stored in decrypted form.
				version = -1 - version;
				m_Version = new Integer( version);
				m_Encrypted = false;
			}
			else
			{
				m_Encrypted = true;
			}

			using ( CertificateStore store = new CertificateStore( m_OriginatorInfo.Certificates))
			{
				foreach ( RecipientInfo recipInfo in m_RecipientInfos)
				{
					recipInfo.SetOwner( this);
					recipInfo.ResolveCertificate( store, m_RecipientSelector);
				}
			}
		}

		void Asn1.Encode( BerEncoder encoder)
		{
			int version;
			if ( m_RecipientInfos.HasPasswordOrOtherRecipients)
			{
				version = 3;
			}
			else if ( !(m_OriginatorInfo.IsEmpty && m_UnprotectedAttributes.Count == 0))
			{
				version = 2;
			}
			else
			{
				version = 0;
				foreach ( RecipientInfo recipInfo in m_RecipientInfos)
				{
					if ( recipInfo.Version != 0)
					{
						version = 2;
						break;
					}
				}
			}

			if ( !m_Encrypted)
				version = -1 - version;

			m_Version = new Integer( version);

			ArrayList items = new ArrayList();
			items.Add( m_Version);
			if ( !m_OriginatorInfo.IsEmpty)
				items.Add( new ImplicitTag( m_OriginatorInfo, 0, Asn1Tag.Sequence));
			items.Add( m_RecipientInfos);
			items.Add( m_EncryptedContentInfo);
			if ( m_UnprotectedAttributes.Count > 0)
				items.Add( new ImplicitTag( m_UnprotectedAttributes, 1, Asn1Tag.Set));

			encoder.Encode( Asn1Tag.Sequence, items);
		}

		private Stream OpenInputStream()
		{
			FreeCms();
			return new BerDecoder( m_RootContent);
		}

		/// <summary>
		/// Decodes a byte array containing the encoded enveloped message.
		/// </summary>
		/// <param name="encodedMessage">A byte array that represents an encoded enveloped message.</param>
		/// <exception cref="ArgumentNullException">
		/// <para>The <paramref name="encodedMessage"/> is null reference (Nothing in Basic).</para>
		/// </exception>
		/// <remarks>
		/// Pass the result from the <see cref="EncodeMessage()"/> method to
		/// the <paramref name="encodedMessage"/> parameter.
		/// </remarks>
		public void DecodeMessage( byte[] encodedMessage)
		{
			if ( encodedMessage == null)
				throw new ArgumentNullException( "encodedMessage");

			Stream stream = OpenInputStream();
			stream.Write( encodedMessage, 0, encodedMessage.Length);
			stream.Close();
		}

		/// <summary>
		/// Encodes the message.
		/// </summary>
		/// <returns>
		/// A byte array that contains the encoded enveloped message.
		/// </returns>
		/// <exception cref="CryptographicException">
		/// <para>The message is not encrypted.</para>
		/// </exception>
		/// <remarks>
		/// <para>EnvelopedCms class can store encrypted or decrypted data.
		/// If <see cref="IsEncrypted"/> property returns <see langword="true"/>, then encrypted
		/// message can be encoded.
		/// Otherwise <see cref="CryptographicException" /> is thrown.
		/// </para>
		/// <para>To encode the decrypted message, use any appropriate constructor to create an object,
		/// set the unencrypted message content with the <see cref="ContentInfo"/> property,
		/// call the <see cref="Encrypt()"/> method to encrypt the data.
		/// </para>
		/// </remarks>
		public byte[] EncodeMessage()
		{
			MemoryStream stream = new MemoryStream();
			Encode( stream);
			return stream.ToArray();
		}

		/// <summary>
		/// Indicates whether an array of bytes contains a serialized enveloped-data message.
		/// </summary>
		/// <param name="input">An array of bytes that represents a serialized message.</param>
		/// <param name="offset">The start of the serialized data in message.</param>
		/// <param name="count">The number of bytes to decode.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="input"/> contains a serialized enveloped-data message; otherwise, <see langword="false"/>.
		/// </returns>
		public static bool IsContentType( byte[] input, int offset, int count)
		{
			OuterContentInfo contentInfo = new OuterContentInfo();
			BerDecoder.Decode( contentInfo, input, offset, count);

			return contentInfo.ContentType.Value == "1.2.840.113549.1.7.3";
		}

		/// <summary>
		/// Reads and decodes a stream containing an encoded enveloped message.
		/// </summary>
		/// <param name="input">A stream that contains an encoded enveloped message.</param>
		/// <exception cref="ArgumentNullException">
		/// <para>The <paramref name="input"/> is a null reference (<see langword="Nothing" /> in Visual Basic).</para>
		/// </exception>
		public void DecodeMessage( Stream input)
		{
			if ( input == null)
				throw new ArgumentNullException( "input");

			FreeCms(); // Initialize CMS specific stuff.

			byte[] inputBytes = new byte[ 1024];
			Stream outputStream = OpenInputStream();
			for ( ; ;)
			{
				int length = input.Read( inputBytes, 0, inputBytes.Length);
				// If we received a length of 0, then we are done reading.
				if ( length == 0)
					break; 

				outputStream.Write( inputBytes, 0, length);
			}
			outputStream.Close();
			input.Close();
		}

		/// <summary>
		/// Encodes and saves an PKCS #7 enveloped message in an <see cref="System.IO.Stream"/> object.
		/// </summary>
		/// <param name="output">The output stream that receives the encoded enveloped message.</param>
		/// <exception cref="CryptographicException">
		/// <para>The message has not been encrypted.</para>
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <para>The <paramref name="output"/> is a null reference (<see langword="Nothing" /> in Visual Basic).</para>
		/// </exception>
		/// <remarks>
		/// <para>EnvelopedCms class can store encrypted or decrypted data.
		/// If <see cref="IsEncrypted"/> property returns <see langword="true"/>, then encrypted
		/// message can be encoded.
		/// Otherwise <see cref="CryptographicException" /> is thrown.
		/// </para>
		/// <para>To encode the decrypted message, use any appropriate constructor to create an object,
		/// set the unencrypted message content with the <see cref="ContentInfo"/> property,
		/// call the <see cref="Encrypt()"/> method to encrypt the data.
		/// </para>
		/// </remarks>
		public void Encode( Stream output)
		{
			if ( output == null)
				throw new ArgumentNullException( "output");
			if ( !m_Encrypted)
				throw new CryptographicException( "The message is not encrypted. Call the Encrypt method first.");

			BerEncoder encoder = new BerEncoder( output);
			encoder.Encode( m_RootContent);
			encoder.Close();
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Populates a <see cref="System.Runtime.Serialization.SerializationInfo"/> with the data needed to encode the message.
		/// </summary>
		/// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination for this serialization (see <see cref="System.Runtime.Serialization.StreamingContext"/> class description for more details).</param>
		[System.Security.SecurityCritical]
		void System.Runtime.Serialization.ISerializable.GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue( "silent", m_Silent);

			MemoryStream output = new MemoryStream();
			BerEncoder encoder = new BerEncoder( output);
			encoder.Encode( m_RootContent);
			encoder.Close();

			byte[] dataValue = output.ToArray();
			info.AddValue( "data", dataValue);
		}

		#endregion

		#region Private methods

		private void FreeCms()
		{
			if ( m_RecipientInfos != null)
			{
				for ( int i = 0; i < m_RecipientInfos.Count; i++) 
					m_RecipientInfos[ i].SetOwner( null);
			}

			m_Version = new Integer( 0);
			m_OriginatorInfo = new OriginatorInfo();
			m_RecipientInfos = new RecipientInfos( this);
			m_EncryptedContentInfo = null;
			m_ContentEncryptionAlgorithm = null;
			m_UnprotectedAttributes = new CmsAttributeCollection();
			m_SymmetricKeyBytes = null;
			m_Encrypted = false;
			m_ContentInfo = null;
			m_RootContent = new OuterContentInfo( this, new ObjectIdentifier( "1.2.840.113549.1.7.3"));
		}

		#endregion

		#region Data

		private IRecipientSelector m_RecipientSelector;
		private bool m_Silent;
		private bool m_Encrypted;
		private ContentInfo m_ContentInfo;
		private byte[] m_SymmetricKeyBytes;
		private AlgorithmIdentifier m_ContentEncryptionAlgorithm;
		private Integer m_Version;
		private OriginatorInfo m_OriginatorInfo;
		private RecipientInfos m_RecipientInfos;
		private EncryptedContentInfo m_EncryptedContentInfo;
		private CmsAttributeCollection m_UnprotectedAttributes;
		private OuterContentInfo m_RootContent;

		#endregion
	}
}
