/*
 * Decrypts block-cipher TLS/SSL records in place, validates server certificates, and builds or
 * parses the messages carried in records. BlockCipherRecordDecryptor decrypts everything after the
 * 5-byte header, strips the padding and, for newer protocols, the leading cipher block. It then
 * checks the MAC and returns where the payload ends. StrictCertificateValidator turns the
 * verification flags from a report into one acceptance verdict. Every TlsMessage is serialized by
 * sizing a buffer from ToByteArrayLength and then filling it with WriteToBinaryWriter.
 * HandshakeMessage.Parse picks a concrete handshake class from the first byte, and
 * ClientHelloMessage both parses and builds a ClientHello.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security.Certificates;

internal class BlockCipherRecordDecryptor : c_FB
{
	/// <summary>
	/// Records start with a 5-byte header whose bytes 3 and 4 hold the length; decryption and all
	/// offsets below begin after it.
	/// </summary>
	private const int RecordHeaderSize = 5;

	private ICryptoTransform m_Decryptor;
	private int m_MacSize;
	private bool m_CheckPadding;
	private int m_InputBlockSize;

	public BlockCipherRecordDecryptor(c_KP context, ICryptoTransform decryptor, bool checkPadding, TlsSslProtocol protocol)
		: base(context, protocol)
	{
		m_Decryptor = decryptor;
		// c_KJB divided by 8 is used as the number of MAC bytes that trail the payload and are
		// compared in c_SHB.
		m_MacSize = context.c_KJB / 8;
		m_CheckPadding = checkPadding;
		// Cached so the TLS 1.1+ path can drop one cipher block from the front of the decrypted
		// data.
		m_InputBlockSize = m_Decryptor.InputBlockSize;
	}

	public override bool c_RHB
	{
		get { return !m_CheckPadding; }
	}

	public override ICryptoTransform c_F6
	{
		get { return m_Decryptor; }
	}

	/// <summary>
	/// Returns the index just past the payload, counted from the start of the header, so the
	/// payload occupies input[5..result). recordLength also counts the header.
	/// </summary>
	public override int c_SHB(byte[] input, int recordLength)
	{
		try
		{
			// Decrypts in place: output overwrites the ciphertext at the same offset, so input
			// holds plaintext from here on. Any cipher exception becomes a DecryptionFailed alert.
			m_Decryptor.TransformBlock(input,
			                           RecordHeaderSize,
			                           recordLength - RecordHeaderSize,
			                           input,
			                           RecordHeaderSize);
		}
		catch (Exception e)
		{
			throw new c_WC(AlertDescription.DecryptionFailed, e);
		}

		//Check the padding and MAC code
		//Calculated standard data length.
		int length = recordLength - m_MacSize;
		// Padding and MAC failures only set this flag, and a single BadRecordMAC is thrown after
		// both checks; negative lengths still throw at once.
		bool error = false; //whether there is an error

		//Check the padding
		byte paddingByte;
		if (m_CheckPadding)
		{
			paddingByte = input[recordLength - 1];
			// Worked example: recordLength 53, MAC 20 bytes, last byte 2 gives length 53-20-3 =
			// 30, the end of header plus IV plus payload.
			length = length - paddingByte - 1;
			//Check whether the length is negative.
			if (length < RecordHeaderSize)
			{
				throw new c_WC(AlertDescription.BadRecordMAC);
			}

			if (c_XHB >= TlsSslProtocol.Tls_1)
			{
				// Checks every padding byte, from the end of the MAC up to and including the
				// length byte itself, against the padding value. Older protocols skip this check.
				for (int i = length + m_MacSize; i < recordLength; i++)
				{
					if (input[i] != paddingByte) error = true;
				}
			}

			if (c_XHB >= TlsSslProtocol.Tls_11)
			{
				// Skips the leading block; with a 16-byte block the example length 30 becomes 14.
				length = length - m_InputBlockSize;
				if (length < RecordHeaderSize)
				{
					throw new c_WC(AlertDescription.BadRecordMAC);
				}

				// Shifts the payload and MAC left over that block so they directly follow the
				// header. In the example this moves 14-5+20 = 29 bytes from offset 21 to offset 5.
				Array.Copy(input, RecordHeaderSize + m_InputBlockSize,
						   input, RecordHeaderSize,
						   length - RecordHeaderSize + m_MacSize);
			}
		}

		//Write the message length.
		input[3] = (byte)((length - RecordHeaderSize) >> 8);
		// The header now holds the plaintext payload length (9 in the example), and c_AJB reads
		// the record from offset 0, so the MAC input carries that length rather than the
		// ciphertext length.
		input[4] = (byte)((length - RecordHeaderSize) & 0xFF);

		//Check the MAC code
		byte[] hash = c_AJB(input, 0, length);
		// Compares the MAC stored right after the payload with the computed one, byte by byte, up
		// to m_MacSize.
		for (int j = 0; j < m_MacSize; j++)
		{
			if (input[length + j] != hash[j]) error = true;
		}

		if (error)
		{
			throw new c_WC(AlertDescription.BadRecordMAC);
		}

		// Reached only when padding and MAC both matched.
		c_ZHB();
		return length;
	}

	public override void c_ZNA()
	{
		// The decryptor is disposed here before the base cleanup runs, so this object must not
		// decrypt after c_ZNA.
		m_Decryptor.Dispose();
		base.c_ZNA();
	}
}

internal abstract class CertificateValidators
{
	/// <summary>
	/// A private constructor leaves only the static validator instances usable.
	/// </summary>
	private CertificateValidators()
	{
	}

	/// <summary>
	/// The default and strict entries are separate instances of the same strict validator.
	/// </summary>
	public static readonly c_UB DefaultValidator = new StrictCertificateValidator();
	public static readonly c_UB StrictValidator = new StrictCertificateValidator();

	private class AcceptAllCertificateValidator : c_UB
	{
		public TlsCertificateAcceptance c_LJB(c_ZC connection, string host, c_QJ report)
		{
			return TlsCertificateAcceptance.Accept;
		}
	}

	private class StrictCertificateValidator : c_UB
	{
		public TlsCertificateAcceptance c_LJB(c_ZC connection, string host, c_QJ report)
		{
			// When the connection reports c_CD.B, a null host is passed to the report instead of
			// the given host.
			if (connection.c_QJB.c_RJB == c_CD.B)
			{
				host = null;
			}

			// A successful result accepts. Otherwise the flags are tested in a fixed priority, so
			// a certificate that is both expired and revoked is reported as Expired.
			c_SK result = report.c_SJB(host, c_TK.A);

			if (result.c_TJB)
			{
				return TlsCertificateAcceptance.Accept;
			}

			if ((result.c_UJB & CertificateVerificationStatus.TimeNotValid) != 0)
			{
				return TlsCertificateAcceptance.Expired;
			}

			if ((result.c_UJB & CertificateVerificationStatus.Revoked) != 0)
			{
				return TlsCertificateAcceptance.Revoked;
			}

			if ((result.c_UJB & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.IncompleteChain)) != 0)
			{
				return TlsCertificateAcceptance.UnknownAuthority;
			}

			if ((result.c_UJB & CertificateVerificationStatus.UnknownError) != 0)
			{
				return TlsCertificateAcceptance.Other;
			}

			if ((result.c_UJB & CertificateVerificationStatus.CNNotMatch) != 0)
			{
				return TlsCertificateAcceptance.CommonNameMismatch;
			}

			// Reached only when none of the flags above are set. Any remaining status, or none at
			// all, ends as Other.
			if ((result.c_UJB & (CertificateVerificationStatus.UnknownRev | CertificateVerificationStatus.OfflineRev)) != 0)
			{
				return TlsCertificateAcceptance.RevocationCheckFailed;
			}

			return TlsCertificateAcceptance.Other;
		}
	}
}

namespace ComponentPro.Net
{
	internal abstract class TlsMessage
	{
		private c_LC m_ContentType;

		public abstract int ToByteArrayLength
		{
			get;
		}

		public abstract void WriteToBinaryWriter(byte[] buffer, int index);

		public c_LC ContentType
		{
			get { return m_ContentType; }
		}

		/// <summary>
		/// Subclasses must report the exact byte count in ToByteArrayLength, because the buffer is
		/// sized from it and written from index 0.
		/// </summary>
		public byte[] ToByteArray()
		{
			byte[] buffer = new byte[ToByteArrayLength];
			WriteToBinaryWriter(buffer, 0);
			return buffer;
		}

		public TlsMessage(c_LC contentType)
		{
			m_ContentType = contentType;
		}
	}
}

namespace ComponentPro.Net
{
	internal class AlertMessage : TlsMessage
	{
		private byte m_AlertLevel;
		private byte m_AlertDescription;

		/// <summary>
		/// Gets the alert level.
		/// </summary>
		/// <value>The level.</value>
		public byte Level
		{
			get { return m_AlertLevel; }
		}

		/// <summary>
		/// Gets the alert description.
		/// </summary>
		/// <value>The description.</value>
		public byte Description
		{
			get { return m_AlertDescription; }
		}

		public bool IsFatal
		{
			get
			{
				// Any level other than 1 is treated as fatal whatever the description; with level
				// 1, only the listed descriptions are non-fatal.
				if (m_AlertLevel != 1)
				{
					return true;
				}

				switch (m_AlertDescription)
				{
					case 0:
					case 42:
					case 43:
					case 44:
					case 45:
					case 46:
					case 51:
					case 90:
					case 100:
						return false;

					default:
						return true;
				}
			}
		}

		public bool IsCloseNotify
		{
			get { return m_AlertDescription == 0; }
		}

		public override int  ToByteArrayLength
		{
			get { return 2; }
		}

		public override void WriteToBinaryWriter(byte[] buffer, int index)
		{
			buffer[index] = m_AlertLevel;
			buffer[index + 1] = m_AlertDescription;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AlertMessage"/> class.
		/// </summary>
		/// <param name="level">The level.</param>
		/// <param name="description">The description.</param>
		public AlertMessage(c_OC level, AlertDescription description)
			: base(c_LC.B)
		{
			m_AlertLevel = (byte)level;
			m_AlertDescription = (byte)description;
		}

		/// <summary>
		/// Takes raw bytes so that values received off the wire can be stored without mapping them
		/// to the enums.
		/// </summary>
		public AlertMessage(byte level, byte description)
			: base(c_LC.B)
		{
			m_AlertLevel = level;
			m_AlertDescription = description;
		}
	}
}
namespace ComponentPro.Net
{
	internal class ChangeCipherSpecMessage : TlsMessage
	{
		public override int ToByteArrayLength
		{
			get { return 1; }
		}

		public override void WriteToBinaryWriter(byte[] buffer, int index)
		{
			// The whole message body is the single byte 1.
			buffer[index] = 1;
		}

		public ChangeCipherSpecMessage()
			: base(c_LC.A)
		{
		}
	}
}

namespace ComponentPro.Net
{
	internal abstract class HandshakeMessage : TlsMessage
	{
		private c_NC m_HandshakeType;

	    /// <summary>
	    /// Writes the 4-byte handshake header: type, then the body length (total minus these 4
	    /// bytes) as a 24-bit big-endian value. Subclasses call this and then write their body from
	    /// index + 4.
	    /// </summary>
	    public override void WriteToBinaryWriter(byte[] buffer, int index) 
		{
			int length = ToByteArrayLength - 4;
			buffer[index] = (byte) m_HandshakeType;
			buffer[index + 1] = (byte) ((length >> 16) & 0xFF);
			buffer[index + 2] = (byte) ((length >> 8) & 0xFF);
			buffer[index + 3] = (byte) (length & 0xFF);
		}

		public c_NC HandshakeType
		{
			get { return m_HandshakeType; }
		}

		public HandshakeMessage(c_NC handshakeType)
			: base(c_LC.C)
		{
			m_HandshakeType = handshakeType;
		}

		/// <summary>
		/// Dispatches on the first byte, the handshake type, and hands the whole message, header
		/// included, to the matching class. Unknown types return null rather than throwing.
		/// </summary>
		public static HandshakeMessage Parse(byte[] input, int index, int length)
		{
			//Check the message type
			int type = input[index];

			switch (type)
			{
				case 0:
					return new HelloRequestMessage(input, index, length);

				case 1:
					return new ClientHelloMessage(input, index, length);

				case 2:
					return new c_DC(input, index, length);

				case 11:
					return new c_EC(input, index, length);

				case 12:
					return new c_HC(input, index, length);

				case 13:
					return new c_GC(input, index, length);

				case 14:
					return new c_JC(input, index, length);

				case 15:
					return new c_FC(input, index, length);

				case 16:
					return new c_KC(input, index, length);

				case 20:
					return new c_MC(input, index, length);

				default:
					return null;
			}
		}
	}

	internal abstract class CipherSuiteHandshakeMessage : HandshakeMessage
	{
		protected const long CipherSuiteMask1 = 522240L;
		protected const long CipherSuiteMask2 = 16254975L;
		protected const long CipherSuiteMask3 = 8935141660719839232L;
		protected const long CipherSuiteMask4 = 8935141660703064064L;
		protected const long CipherSuiteMask5 = 864691128455661593L;
		protected const long CipherSuiteMask6 = 196992L;

		public CipherSuiteHandshakeMessage(c_NC handshakeType) : base(handshakeType) { }

		/// <summary>
		/// Read as pairs: even slots hold a bit tested against a cipher suite flag value, and odd
		/// slots hold the suite number emitted when that bit is set.
		/// </summary>
		protected static readonly long[] CipherSuiteTable = new long[]
		{
			4194304L, 51L,
			8388608L, 57L,
			512L, 47L,
			1024L, 53L,
			16384L, 50L,
			32768L, 56L,
			2097152L, 22L,
			64L, 10L,
			8192L, 19L,
			4L, 5L,
			2L, 4L,
			262144L, 102L,
			1048576L, 21L,
			32L, 9L,
			4096L, 18L,
			128L, 98L,
			256L, 100L,
			65536L, 99L,
			131072L, 101L,
			524288L, 20L,
			1L, 1L,
			8L, 6L,
			16L, 8L,
			2048L, 17L,
			4611686018427387904L, 24L,
			2305843009213693952L, 27L,
			1152921504606846976L, 26L,
			576460752303423488L, 23L,
			288230376151711744L, 25L
		};
	}
}
namespace ComponentPro.Net
{
	/// <summary>
	/// Has no body, so its serialized form is just the 4-byte header with length 0.
	/// </summary>
	internal class HelloRequestMessage : HandshakeMessage
	{
		public override int ToByteArrayLength
		{
			get { return 4; }
		}

		public override void WriteToBinaryWriter(byte[] buffer, int index)
		{
			base.WriteToBinaryWriter(buffer, index);
		}

		public HelloRequestMessage(byte[] input, int index, int length)
			: base(c_NC.A)
		{
		}


		public HelloRequestMessage() : base(c_NC.A)
		{
		}

		
	}
}

namespace ComponentPro.Net
{
	internal class ClientHelloMessage : CipherSuiteHandshakeMessage
	{
		private int m_ClientMaxProtocolVersion;
		private byte[] m_ClientRandom;
		private byte[] m_SessionID;
		private byte[] m_CipherSuites;
		private byte[] m_CompressionMethods;

		public override int ToByteArrayLength
		{
			// 42 counts the fixed bytes: 4 header, 2 version, 32 random, 1 session-ID length, 2
			// cipher-list length and 1 compression-list length.
			get { return 42 + m_SessionID.Length + m_CipherSuites.Length + m_CompressionMethods.Length; }
		}

		public int ClientMaxProtocolVersion
		{
			get { return m_ClientMaxProtocolVersion; }
		}

		public byte[] ClientRandom
		{
			get { return m_ClientRandom; }
		}

		public byte[] SessionID
		{
			get { return m_SessionID; }
		}

		public byte[] CompressionMethods
		{
			get { return m_CompressionMethods; }
		}

		public byte[] CipherSuites
		{
			get { return m_CipherSuites; }
		}

		/// <summary>
		/// Layout after the header: version, random, length-prefixed session ID, 2-byte big-endian
		/// cipher-list length with the list, and length-prefixed compression methods.
		/// </summary>
		public override void WriteToBinaryWriter(byte[] buffer, int index)
		{
			base.WriteToBinaryWriter(buffer, index);

			//The version number supported by the client
			buffer[index + 4] = (byte)((m_ClientMaxProtocolVersion >> 8) & 0xFF);
			buffer[index + 5] = (byte)(m_ClientMaxProtocolVersion & 0xFF);

			index += 6;

			//Client random number
			m_ClientRandom.CopyTo(buffer, index);
			index += m_ClientRandom.Length;

			//SessionID
			buffer[index] = (byte)m_SessionID.Length;
			m_SessionID.CopyTo(buffer, index + 1);
			index += 1 + m_SessionID.Length;

			//CipherSuite
			buffer[index] = (byte)(m_CipherSuites.Length >> 8);
			buffer[index + 1] = (byte)(m_CipherSuites.Length & 0xFF);
			m_CipherSuites.CopyTo(buffer, index + 2);
			index += 2 + m_CipherSuites.Length;

			//Compression methods
			buffer[index] = (byte)m_CompressionMethods.Length;
			m_CompressionMethods.CopyTo(buffer, index + 1);
		}

		/// <summary>
		/// Inputs the data.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="index">The index.</param>
		/// <param name="length">The length.</param>
		private void ParseVersion2Hello(byte[] input, int index, int length)
		{
			//Version number
			m_ClientMaxProtocolVersion = (input[index + 1] << 8) + input[index + 2];

			//Length of the supported cryptographic suite
			int lengthOfCipherSuite = (input[index + 3] << 8) + input[index + 4];

			//Length of the SessionID
			int lengthOfSessionID = (input[index + 5] << 8) + input[index + 6];

			//Length of the challenge
			int lengthOfChallenge = (input[index + 7] << 8) + input[index + 8];


			ArrayList ciphers = new ArrayList();
			int i = index + 9;

			// Cipher specs are 3 bytes each. Only specs whose first byte is 0 are kept, as their
			// last two bytes, so the resulting list can be shorter than the input.
			for (int j = 0; j < lengthOfCipherSuite; j += 3)
			{
				if (input[i] == 0)
				{
					ciphers.Add(input[i + 1]);
					ciphers.Add(input[i + 2]);
				}

				i += 3;
			}
			m_CipherSuites = (byte[])ciphers.ToArray(typeof(byte));

			m_SessionID = new byte[lengthOfSessionID];
			Array.Copy(input, i, m_SessionID, 0, lengthOfSessionID);
			i += lengthOfSessionID;

			m_ClientRandom = new byte[32];

			//32-byte client random number. If the challenge is shorter than 32 bytes, it fills the end of the client random number.
			if (lengthOfChallenge > 0)
			{
				if (lengthOfChallenge <= 32)
				{
					// A short challenge is right-aligned, so a 16-byte challenge fills bytes
					// 16..31 and leaves 0..15 zero. A longer challenge keeps only its last 32
					// bytes.
					Array.Copy(input, i, m_ClientRandom, 32 - lengthOfChallenge, lengthOfChallenge);
				}
				else
				{
					Array.Copy(input, i + lengthOfChallenge - 32, m_ClientRandom, 0, 32);
				}
			}
			i += lengthOfChallenge;

			// This format carries no compression list, so the list is left empty.
			m_CompressionMethods = new byte[0];
		}

		public ClientHelloMessage(byte[] input, int index, int messageLength)
			: base(c_NC.B)
		{
			//Check the version number to see whether it is v3.
			if (input[index + 1] >= 2)
			{
				ParseVersion2Hello(input, index, messageLength);
				return;
			}

			//Check the data length. (Record type [1 byte] + Version number [2 bytes] + Random number value [32 bytes] + SessionID length [1 byte] + 2 cipher suite length bytes + 1 compressed method length byte)
			if (messageLength < 37)
			{
				throw new global::c_WC(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ClientHello"));
			}

			//Check whether the SessionID length is correct
			if (input[38 + index] < 0 || input[38 + index] > 32 || messageLength - input[38 + index] - 42 < 0)
			{
				throw new global::c_WC(AlertDescription.DecodeError, "Message with invalid SessionID.");
			}

			//Version number
			m_ClientMaxProtocolVersion = (input[index + 4] << 8) + input[index + 5];

			//Random number
			m_ClientRandom = new byte[32];
			// Offsets count from the start of the header, so the version is at index + 4 and the
			// 32-byte random at index + 6.
			Array.Copy(input, index + 6, m_ClientRandom, 0, 32);

			//SessionID
			index = index + 38;
			int length = input[index];
			m_SessionID = new byte[length];
			index = index + 1;
			if (length > 0)
			{
				Array.Copy(input, index, m_SessionID, 0, length);
				index = index + length;
			}

			//Cipher
			length = (input[index] << 8) + input[index + 1];
			m_CipherSuites = new byte[length];
			index = index + 2;
			if (length > 0)
			{
				Array.Copy(input, index, m_CipherSuites, 0, length);
				index = index + length;
			}

			//Compressed method
			length = input[index];
			m_CompressionMethods = new byte[length];
			index = index + 1;
			if (length > 0)
			{
				Array.Copy(input, index, m_CompressionMethods, 0, length);
				index = index + length;
			}
		}

		public ClientHelloMessage(TlsSslProtocol protocol,
		                  TlsSslCipherSuite cipher,
		                  byte[] sessionID, int checkType)
			: base(c_NC.B)
		{
			m_ClientMaxProtocolVersion = (int)protocol;

			//Client random number: The first four bytes are the GMT UNIX timestamp, and the remaining 28 bytes are produced randomly.
			TimeSpan span = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
			// Seconds since 1970 in UTC. Only the low 32 bits go into bytes 0..3, big-endian.
			long time = (long)span.TotalSeconds;
			m_ClientRandom = new byte[32];
			m_ClientRandom[0] = (byte)((time >> 24) & 0xFF);
			m_ClientRandom[1] = (byte)((time >> 16) & 0xFF);
			m_ClientRandom[2] = (byte)((time >> 8) & 0xFF);
			m_ClientRandom[3] = (byte)(time & 0xFF);
			global::c_EJ.c_HJB(m_ClientRandom, 4, 28);

			//SessionID
			if (sessionID == null)
			{
				m_SessionID = new byte[0];
			}
			else
			{
				// The caller's array is stored, not copied.
				m_SessionID = sessionID;
			}

			//Cipher
			var ciphers = new ArrayList();

			for (int i = 0; i < CipherSuiteTable.Length; i += 2)
			{
				long item = CipherSuiteTable[i];
				int value = (int)CipherSuiteTable[i + 1];

				// Each table entry whose bit is set in cipher adds its suite number as two
				// big-endian bytes. checkType is skipped here so that it is not listed twice.
				if (value != checkType && ((long)cipher & item) != 0)
				{
					ciphers.Add((byte)(value >> 8));
					ciphers.Add((byte)(value & 0xff));
				}
			}

			// A non-negative checkType is placed first. Inserting the low byte and then the high
			// byte at position 0 leaves them in big-endian order. Example: checkType 47 gives the
			// leading bytes 0, 47. A negative checkType matches no table value and adds nothing.
			if (checkType >= 0)
			{
				ciphers.Insert(0, (byte)(checkType & 0xff));
				ciphers.Insert(0, (byte)(checkType >> 8));
			}

			m_CipherSuites = (byte[])ciphers.ToArray(typeof(byte));

			//Compressed method:
			m_CompressionMethods = new byte[] { 0 }; //No compression
		}
	}
}
