/*
 * Builds the SSH_FXP_CLOSE request that releases a server handle: the constructor only stores the
 * request id and handle, and Send writes the type byte, the id and the handle bytes in that order.
 */
using System;

namespace ComponentPro.Net {	
	class FxpSftpPacketClose : FxpSftpPacket {
		private byte[] m_handle;
		private uint m_requestId;

		#region Constructor

		#region For sending
		public FxpSftpPacketClose(uint requestId, byte[] handle)
			: base(FxpType.SSH_FXP_CLOSE) {
			m_requestId = requestId;
			m_handle = handle;
			#endregion
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_CLOSE " +
								"Id: {0}, " +
								"Handle: 0x{1}",
				m_requestId, FxpSftpPacket.HexTable(m_handle));
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_CLOSE);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeBytes(encoder, m_handle, false);
		}
	}
}
