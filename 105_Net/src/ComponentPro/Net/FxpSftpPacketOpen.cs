/*
 * Builds the SSH_FXP_OPEN request, writing the type byte, request id, file name, open flags and an
 * attribute block in that order.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketOpen : FxpSftpPacket {
		private SftpFileAttributes m_attributes;
		private string m_filename;
		private uint m_requestId;
		private FileCloseHandler m_fileClose;
		private uint m_flags;

		#region Constructors		
		public FxpSftpPacketOpen(uint requestId, string filename, SftpOpenFlags flags, FileCloseHandler fileClose)
			: base(FxpType.SSH_FXP_OPEN) {
			m_fileClose = fileClose;
			m_requestId = requestId;
			m_filename = filename;
			// The flags are stored as the raw uint value of SftpOpenFlags, which is the value sent
			// on the wire.
			m_flags = (uint)flags;
			m_attributes = new SftpFileAttributes();
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_OPEN Id: {0}, Path: '{1}', Flag: {2}",
				m_requestId, m_filename, m_flags);
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_OPEN);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, m_filename);
			FxpSftpPacket.EncodeUInt32(encoder, m_flags);
			// The attributes are always a fresh default instance; the caller supplies only the
			// FileCloseHandler.
			m_attributes.Send(encoder, m_fileClose);
		}
	}
}
