/*
 * Builds the SSH_FXP_FSTAT request, which asks for the attributes of an open handle. It writes the
 * type byte, request id and handle, and adds a flags word on newer protocol versions.
 */
using System;

namespace ComponentPro.Net {
	class FxpSftpPacketFstat : FxpSftpPacket {
		private byte[] m_handle;
		private SftpAttributeFlags m_flags;
		private uint m_requestId;
		private int m_version;

		#region Constructor

		#region For sending
		public FxpSftpPacketFstat(uint requestId, byte[] handle, SftpAttributeFlags flags, int version)
			: base(FxpType.SSH_FXP_FSTAT) {
			m_requestId = requestId;
			m_handle = handle;
			m_flags = flags;
			m_version = version;
		}
		#endregion
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_FSTAT " +
								"Id: {0}, " +
								"Handle: 0x{1}",
				m_requestId, FxpSftpPacket.HexTable(m_handle));
		}
		#endregion

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_FSTAT);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeBytes(encoder, m_handle, false);

			// The attribute-flags word is sent only for protocol versions above 3; at version 3 or
			// below the packet ends after the handle.
			if (m_version > 3) {
				FxpSftpPacket.EncodeUInt32(encoder, (uint)m_flags);
			}
		}
	}
}
