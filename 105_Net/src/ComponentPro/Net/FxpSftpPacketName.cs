/*
 * Parses an SSH_FXP_NAME reply into SftpFileInfo entries. After checking the type byte, it reads
 * the request id and an entry count, then builds that many entries from the same decoder.
 */
using System;
using System.Collections;
using System.Text;

namespace ComponentPro.Net {
	class FxpSftpPacketName : FxpSftpPacket {
		private SftpFileInfo[] m_fileInfos;
		private uint m_id;

		#region Constructors		
		public FxpSftpPacketName(Sftp sftp, string initialDirectory, byte[] data, int start, int length, Encoding encoding, int version, bool ignoreCase)
			: base(FxpType.SSH_FXP_NAME) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_NAME) {
				throw new InvalidOperationException("Invalid message.");
			}

			m_id = decoder.ReadUInt32();
			uint count = decoder.ReadUInt32();

			ArrayList l_aItems = new ArrayList();

			for (int i = 0; i < count; i++) {
				// Each entry consumes its part of the shared decoder, so entries must be read
				// strictly in sequence. The version and case setting are passed on to the entry
				// parser.
				SftpFileInfo el_item = new SftpFileInfo(sftp, initialDirectory, decoder, version, ignoreCase);

				l_aItems.Add(el_item);
			}

			// A count of zero yields an empty array rather than null, so Items and ToString stay
			// usable.
			m_fileInfos = (SftpFileInfo[])l_aItems.ToArray(typeof(SftpFileInfo));
		}
		#endregion

		#region Public Methods

		public override string ToString() {
			return String.Format("SSH_FXP_NAME Id: {0}, {1} item{2}",
				m_id, m_fileInfos.Length, m_fileInfos.Length != 1 ? "s" : "");
		}
		#endregion

		public SftpFileInfo[] Items {
			get {
				return m_fileInfos;
			}
		}

		public uint RequestId {
			get {
				return m_id;
			}
		}
	}
}
