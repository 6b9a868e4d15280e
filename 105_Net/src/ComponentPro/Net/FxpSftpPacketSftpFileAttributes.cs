/*
 * Parses an SSH_FXP_ATTRS reply: after checking the type byte, it reads the request id and leaves
 * the rest to SftpFileAttributes.
 */
using System;
using System.Text;
using ComponentPro.Net;
using ComponentPro.IO;

namespace ComponentPro.Net {
	class FxpSftpPacketSftpFileAttributes : FxpSftpPacket {
		private SftpFileAttributes m_attributes;
		private uint m_requestId;

		#region Constructors
		public FxpSftpPacketSftpFileAttributes(byte[] data, int start, int length, Encoding encoding, int version)
			: base(FxpType.SSH_FXP_ATTRS) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_ATTRS) {
				throw new InvalidOperationException("Invalid message.");
			}

			m_requestId = decoder.ReadUInt32();
			// The decoder is positioned just after the request id. The protocol version is passed
			// on because attribute parsing depends on it.
			m_attributes = new SftpFileAttributes(decoder, version);
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_ATTRS Id: {0}", m_requestId);
		}
		#endregion

		public SftpFileAttributes Attributes {
			get {
				return m_attributes;
			}
		}

		public uint RequestId {
			get {
				return m_requestId;
			}
		}
	}
}
