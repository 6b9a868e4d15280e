/*
 * Builds the SSH_FXP_SYMLINK request, which sends two paths in an order the caller chooses.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketSymLink : FxpSftpPacket {
		private string m_secondPath;
		private uint m_requestId;
		private string m_firstPath;

		#region Constructor

		#region For sending
		public FxpSftpPacketSymLink(uint requestId, string linkPath, string targetPath, bool reverseOrder)
			: base(FxpType.SSH_FXP_SYMLINK) {
			m_requestId = requestId;

			// With reverseOrder false, the link path goes first and the target second; with true,
			// the two are swapped. ToString shows them in the order they are sent.
			if (reverseOrder) {
				m_firstPath = targetPath;
				m_secondPath = linkPath;
			} else {
				m_firstPath = linkPath;
				m_secondPath = targetPath;
			}
		}
		#endregion
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_SYMLINK ({0}, '{1}', '{2}')",
				m_requestId, m_firstPath, m_secondPath);
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_SYMLINK);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, m_firstPath);
			FxpSftpPacket.EncodeString(encoder, m_secondPath);
		}
	}
}
