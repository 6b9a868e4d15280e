/*
 * Builds the SSH_FXP_FSETSTAT request, which applies attributes to an open handle. Send writes the
 * type byte, request id and handle, then lets the attributes object append its own encoding.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketFSetStat : FxpSftpPacket {
		#region Constructor

		#region For sending
		public FxpSftpPacketFSetStat(uint requestId, byte[] handle, SftpFileAttributes attributes, FileCloseHandler fileClose)
			: base(FxpType.SSH_FXP_FSETSTAT) {
			m_fileClose = fileClose;
			m_requestId = requestId;
			m_handle = handle;
			m_attributes = attributes;
		}
		#endregion
		#endregion

		private SftpFileAttributes m_attributes;
		private byte[] m_handle;
		private uint m_requestId;
		private FileCloseHandler m_fileClose;

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_FSETSTAT " +
								"Id: {0}, " +
								"Handle: 0x{1}",
				m_requestId, FxpSftpPacket.HexTable(m_handle));
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_FSETSTAT);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeBytes(encoder, m_handle, false);
			// The FileCloseHandler given to the constructor is passed through to
			// SftpFileAttributes.Send, which writes the attribute block last.
			m_attributes.Send(encoder, m_fileClose);
		}
	}
}
