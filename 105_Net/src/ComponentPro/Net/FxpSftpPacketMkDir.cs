/*
 * Builds the SSH_FXP_MKDIR request, which sends the type byte, request id, directory path and an
 * attribute block.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketMkDir : FxpSftpPacket {
		private SftpFileAttributes m_attributes;
		private string m_path;
		private uint m_requestId;
		private FileCloseHandler m_fileClose;

		#region Constructor

		#region For sending
		public FxpSftpPacketMkDir(uint requestId, string path, FileCloseHandler fileClose)
			: base(FxpType.SSH_FXP_MKDIR) {
			m_fileClose = fileClose;
			m_requestId = requestId;
			m_path = path;
			// A new default SftpFileAttributes is always used, so this packet cannot carry
			// attributes chosen by the caller. Only the FileCloseHandler reaches the attribute
			// encoder.
			m_attributes = new SftpFileAttributes();
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_MKDIR " +
								"Id: {0}, " +
								"Path: '{1}'",
				m_requestId,
				m_path);
		}
		#endregion

		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_MKDIR);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, m_path);
			m_attributes.Send(encoder, m_fileClose);
		}
	}
}
