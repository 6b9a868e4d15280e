/*
 * Parses an SSH_FXP_HANDLE reply: after checking the type byte, it reads the request id and the
 * handle bytes and exposes both read-only.
 */
using System;
using System.Text;

namespace ComponentPro.Net {
	class FxpSftpPacketHandle : FxpSftpPacket {
		private byte[] m_handle;
		private uint m_requestId;

		#region Constructors
		public FxpSftpPacketHandle(byte[] data, int start, int length, Encoding encoding)
			: base(FxpType.SSH_FXP_HANDLE) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_HANDLE) {
				throw new InvalidOperationException("Invalid message.");
			}

			m_requestId = decoder.ReadUInt32();
			// The handle is kept as an opaque byte array, the same form that the close, read,
			// fstat and fsetstat requests send.
			m_handle = decoder.ReadBinaryString();
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_HANDLE Id: {0}, Handle: 0x{1}",
				m_requestId, FxpSftpPacket.HexTable(m_handle));
		}
		#endregion

		public byte[] Handle {
			get {
				return m_handle;
			}
		}

		public uint RequestId {
			get {
				return m_requestId;
			}
		}
	}
}
