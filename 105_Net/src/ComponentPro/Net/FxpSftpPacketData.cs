/*
 * Represents an SSH_FXP_DATA reply in one of two ways: built from a request id and an expected
 * length, or parsed from received bytes after the type byte is checked.
 */
using System;
using System.Text;

namespace ComponentPro.Net {
	class FxpSftpPacketData : FxpSftpPacket {
		private byte[] m_data;
		private int m_length;
		private uint m_requestId;

		/// <summary>
		/// Packets built this way carry no payload, so Data returns null for them.
		/// </summary>
		public FxpSftpPacketData(uint requestId, int length)
			: base(FxpType.SSH_FXP_DATA) {
			m_requestId = requestId;
			m_length = length;
		}

		#region Constructors
		public FxpSftpPacketData(byte[] data, int start, int length, Encoding encoding) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_DATA) {
				throw new InvalidOperationException("Invalid message.");
			}

			m_requestId = decoder.ReadUInt32();
			m_data = decoder.ReadBinaryString();
			// For parsed packets, Length always equals the size of the decoded payload.
			m_length = m_data.Length;
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_DATA Id:{0}, Len: {1} byte{2})",
				m_requestId, m_length, m_length != 1 ? "s" : "");
		}
		#endregion

		public byte[] Data {
			get {
				return m_data;
			}
		}

		public int Length {
			get {
				return m_length;
			}
		}

		public uint RequestId {
			get {
				return m_requestId;
			}
		}
	}
}
