/*
 * Builds the SSH_FXP_OPENDIR request for a directory path; Send writes the type byte, request id
 * and the path as a string.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketOpenDir : FxpSftpPacket {
		private string m_path;
		private uint m_requestId;

		#region Constructors

		#region For sending
		public FxpSftpPacketOpenDir(uint requestId, string path)
			: base(FxpType.SSH_FXP_OPENDIR) {
			m_requestId = requestId;
			m_path = path;
		}
		#endregion
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_OPENDIR Id: {0}, Path: '{1}'",
				m_requestId, m_path);
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_OPENDIR);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			// Unlike the open and mkdir requests, no attribute block follows the path.
			FxpSftpPacket.EncodeString(encoder, m_path);
		}
	}
}
