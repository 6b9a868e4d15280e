/*
 * Builds and reads the ClientHello handshake body. The parsing constructor accepts two layouts: an
 * SSL 2 style hello handled by ParseSslV2, and the regular handshake layout. Both fill the same
 * fields, so callers see one shape. The v2 path maps its challenge into the 32-byte random and
 * reports no compression methods. The building constructor takes the random from the current time,
 * picks cipher suite codes from the c_YI.c_NUD table by mask, and puts a preferred suite first.
 * c_ACC sizes the buffer that c_G8B then fills.
 */
using System;
using System.Collections;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.NetworkSecure
{
	/*
	 * ClientHello handshake message content structure:
	 *
	 * ClientHello
	 * Client version (2)
	 * Random time from 1970-01-01 in seconds (4)
	 * Random data (28)
	 * Length of session ID (1): maximum 32
	 * Session ID (0-32), 0 if new session
	 * Length of cipher suites (2)
	 * Cipher suites supported by client (variable)
	 * Length of compression methods (1)
	 * Compression methods supported by client (variable)
	 */
	internal class ClientHelloMessage : c_YI
	{
		private int clientVersion;
		private byte[] random;
		private byte[] sessionId;
		private byte[] cipherSuites;
		private byte[] compressionMethods;

		public override int c_ACC
		{
			get
			{
				// 42 = 4 prefix + 2 version + 32 random + 1 session ID length + 2 cipher suite
				// length + 1 compression length. For example, an empty session ID, 10 suite bytes
				// and one compression method give 53.
				return 42 + sessionId.Length + cipherSuites.Length + compressionMethods.Length;
			}
		}

		public int ClientVersion
		{
			get
			{
				return this.clientVersion;
			}
		}

		public byte[] Random
		{
			get
			{
				return this.random;
			}
		}

		public byte[] SessionId
		{
			get
			{
				return this.sessionId;
			}
		}

		public byte[] CompressionMethods
		{
			get
			{
				return this.compressionMethods;
			}
		}

		public byte[] CipherSuites
		{
			get
			{
				return this.cipherSuites;
			}
		}

		public override void c_G8B(byte[] buffer, int offset)
		{
			base.c_G8B(buffer, offset);

			buffer[offset + 4] = (byte)((this.clientVersion >> 8) & 0xff);
			buffer[offset + 5] = (byte)((this.clientVersion) & 0xff);
			offset += 6;

			this.random.CopyTo(buffer, offset);
			offset += this.random.Length;
			
			// The session ID and compression method counts are written as single bytes, so both
			// arrays must stay below 256 bytes; the suite list gets a 2-byte length.
			buffer[offset] = (byte)this.sessionId.Length;
			this.sessionId.CopyTo(buffer, offset + 1);
			offset += 1 + this.sessionId.Length;

			buffer[offset] = (byte)(this.cipherSuites.Length >> 8);
			buffer[offset + 1] = (byte)(this.cipherSuites.Length);
			this.cipherSuites.CopyTo(buffer, offset + 2);
			offset += 2 + this.cipherSuites.Length;

			buffer[offset] = (byte)this.compressionMethods.Length;
			this.compressionMethods.CopyTo(buffer, offset + 1);
		}

		void ParseSslV2(byte[] data, int offset, int length)
		{
			// The v2 header is 9 bytes: one byte that is skipped, then four big-endian 16-bit
			// fields holding the version, the cipher spec length, the session ID length and the
			// challenge length.
			if (length < 9)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "ClientHello"));
			}
			this.clientVersion = ((data[offset + 1] << 8) + data[offset + 2]);
			int cipherSpecLength = (data[offset + 3] << 8) + data[offset + 4];
			int sessionIdLength = (data[offset + 5] << 8) + data[offset + 6];
			int challengeLength = (data[offset + 7] << 8) + data[offset + 8];
			ArrayList suites = new ArrayList();
			int position = offset + 9;
			// Each v2 cipher spec is 3 bytes, and all three variable parts must fit inside the
			// message before any of them is copied.
			if (cipherSpecLength % 3 != 0 || position + cipherSpecLength + sessionIdLength + challengeLength > offset + length)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "ClientHello"));
			}
			for (int i = 0; i < cipherSpecLength; i += 3)
			{
				// Only specs whose first byte is 0 are kept, as their last two bytes. For example,
				// 00 00 2F yields 00 2F, while 07 00 C0 is dropped.
				if (data[position] == 0)
				{
					suites.Add(data[position + 1]);
					suites.Add(data[position + 2]);
				}

				position += 3;
			}
			this.cipherSuites = (byte[])suites.ToArray(typeof(byte));
			
			this.sessionId = new byte[sessionIdLength];
			Array.Copy(data, position, this.sessionId, 0, sessionIdLength);
			position += sessionIdLength;

			this.random = new byte[32];
			// A short challenge is right-aligned in the random: a 16-byte challenge fills bytes
			// 16..31 and leaves the first 16 as zero. A longer challenge keeps only its last 32
			// bytes.
			if (challengeLength > 0)
			{
				if (challengeLength <= 32)
				{
					Array.Copy(data, position, this.random, 32 - challengeLength, challengeLength);
				}
				else
				{//  according to openssl behavior
					Array.Copy(data, position + challengeLength - 32, this.random, 0, 32);
				}
			}
			position += challengeLength;

			this.compressionMethods = new byte[0];
		}

		public ClientHelloMessage(byte[] data, int offset, int length) : base(c_KJ.B)
		{
			// The v2 branch is taken whenever the byte at offset + 1 is 2 or more; in the v2
			// layout that byte is the high byte of the version.
			if (data[offset + 1] >= 2)
			{
				ParseSslV2(data, offset, length);
				return;
			}

			int end = offset + length;

			if (length < 39)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "ClientHello"));
			}

			// The session ID length sits at offset 38 (4 prefix + 2 version + 32 random) and may
			// be at most 32. 42 is the smallest valid size once the suite and compression length
			// bytes that follow are counted.
			if (data[38+offset] < 0 || data[38+offset] > 32 || length - data[38+offset] - 42 < 0)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, "Message with invalid SessionID.");
			}

			this.clientVersion = (data[offset + 4] << 8) + data[offset + 5];

			this.random = new byte[32];
			Array.Copy(data, offset + 6, this.random, 0, 32);
			offset += 38;

			int count = data[offset];
			this.sessionId = new byte[count];
			offset++;
			if (count > 0)
			{
				Array.Copy(data, offset, this.sessionId, 0, count);
				offset += count;
			}

			count = (data[offset] << 8) + data[offset + 1];
			// The extra 1 ensures that the compression method count byte that follows is still
			// inside the message.
			if (offset + 2 + count + 1 > end)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "ClientHello"));
			}
			this.cipherSuites = new byte[count];
			offset += 2;
			if (count > 0)
			{
				Array.Copy(data, offset, this.cipherSuites, 0, count);
				offset += count;
			}

			count = data[offset];
			if (offset + 1 + count > end)
			{
				throw new ComponentPro.Net.TlsSslException(c_LJ.InternalError, String.Format("Invalid {0} message.", "ClientHello"));
			}
			this.compressionMethods = new byte[count];
			offset++;
			if (count > 0)
			{
				Array.Copy(data, offset, this.compressionMethods, 0, count);
				offset += count;
			}
		}

		public ClientHelloMessage(c_XJ version, c_FK suites, byte[] sessionId, int preferredSuite) : base(c_KJ.B)
		{
			this.clientVersion = (int)version;

			// The first four random bytes are the UTC seconds since 1970-01-01 in big-endian
			// order, keeping only the low 32 bits. The remaining 28 bytes are filled by
			// c_XH.c_LSD.
			TimeSpan elapsed = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
			long seconds = (long)elapsed.TotalSeconds;
			this.random = new byte[32];
			this.random[0] = (byte)((seconds >> 24) & 0xFF);
			this.random[1] = (byte)((seconds >> 16) & 0xFF);
			this.random[2] = (byte)((seconds >> 8) & 0xFF);
			this.random[3] = (byte)(seconds & 0xFF);
			c_XH.c_LSD(this.random, 4, 28);

			if (sessionId == null)
			{
				this.sessionId = new byte[0];
			}
			else
			{
				this.sessionId = sessionId;
			}

			ArrayList list = new ArrayList();
			int i;
			// c_YI.c_NUD is read as pairs of mask and suite code. A code is added when its mask
			// intersects suites, and preferredSuite is skipped here so it is not listed twice.
			for (i = 0; i < c_YI.c_NUD.Length; i+=2)
			{
				long mask = c_YI.c_NUD[i];
				int code = (int)c_YI.c_NUD[i + 1];
				if (code != preferredSuite)
				{
					if ((((long)suites) & mask) != 0)
					{
						list.Add((byte)(code >> 8));
						list.Add((byte)(code & 0xFF));
					}
				}
			}

			// Inserting the low byte and then the high byte at index 0 puts the preferred code
			// first in big-endian order; for example, 0x002F becomes 00 2F at the head. A negative
			// value means no preference. The preferred suite is added even if its mask is not set
			// in suites.
			if (preferredSuite >= 0)
			{
				list.Insert(0, (byte)(preferredSuite & 0xFF));
				list.Insert(0, (byte)(preferredSuite >> 8));
			}
			this.cipherSuites = (byte[])list.ToArray(typeof(byte));

			// A single compression method byte, 0, is offered.
			this.compressionMethods = new byte[] { 0x00 };
		}
	}
}
