/*
 * Builds the SSH_FXP_READ request for a byte range of an open handle. It writes the type byte,
 * request id, handle, a 64-bit offset and a 32-bit length.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketRead : FxpSftpPacket {
		private byte[] m_handle;
		private uint m_length;
		private uint m_requestId;
		private long m_offset;

		#region Constructor

		#region For sending
		public FxpSftpPacketRead(uint requestId, byte[] handle, long offset, int length)
			: base(FxpType.SSH_FXP_READ) {
			m_requestId = requestId;
			m_handle = handle;
			m_offset = offset;
			// The length is stored as uint because it is sent as a 32-bit value, while the long
			// offset goes through EncodeUInt64.
			m_length = (uint)length;
		}
		#endregion
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_READ Id: {0}, Handle: 0x{1}, Offset: {2}, Len: {3}",
				m_requestId, FxpSftpPacket.HexTable(m_handle), m_offset, m_length);
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_READ);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeBytes(encoder, m_handle, false);
			FxpSftpPacket.EncodeUInt64(encoder, m_offset);
			FxpSftpPacket.EncodeUInt32(encoder, m_length);
		}
	}
}
