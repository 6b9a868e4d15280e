/*
 * Builds the SSH_FXP_INIT packet that opens the session; it holds only the protocol version.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketInit : FxpSftpPacket {
		private readonly uint m_version;

		#region Constructors
		public FxpSftpPacketInit(int version)
			: base(FxpType.SSH_FXP_INIT) {
			m_version = (uint)version;
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_INIT Version: {0}", m_version);
		}
		#endregion

		/// <summary>
		/// Unlike the other requests, this packet has no request id: it holds only the type byte
		/// and the version.
		/// </summary>
		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_INIT);
			FxpSftpPacket.EncodeUInt32(encoder, m_version);
		}
	}
}
