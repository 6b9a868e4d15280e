/*
 * Builds extended requests; each is sent as SSH_FXP_EXTENDED with a request id and an extension
 * name string, followed by its own arguments. The rename request derives directly from
 * FxpSftpPacket. The checksum, statvfs and space-available requests derive from
 * FxpSftpPacketExtended, and each names a reply class in two places: CreateExtendedReplyPacket
 * builds that reply from received bytes, and SftpPacketType returns its type. In each class, both
 * point at the same reply class.
 */
using System;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net {	
	class FxpSftpPacketPosixRename : FxpSftpPacket {
		private string m_newPath;
		private uint m_requestId;
		private string m_oldPath;

		#region Constructor

		#region For sending
		public FxpSftpPacketPosixRename(uint requestId, string oldPath, string newPath)
			: base(FxpType.SSH_FXP_EXTENDED) {
			m_requestId = requestId;
			m_oldPath = oldPath;
			m_newPath = newPath;
			#endregion
		}
		#endregion

		public override string ToString() {
			return String.Format("SSH_FXP_EXTENDED " +
								"Id:{0}, '{1}', " +
								"Old Path: '{2}', " +
								"New Path: '{3}'",
				m_requestId, "posix-rename@openssh.com", m_oldPath, m_newPath);
		}

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_EXTENDED);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			// The extension name comes right after the request id, before the old and new paths.
			FxpSftpPacket.EncodeString(encoder, "posix-rename@openssh.com");
			FxpSftpPacket.EncodeString(encoder, m_oldPath);
			FxpSftpPacket.EncodeString(encoder, m_newPath);
		}
	}

	class FxpSftpPacketCheckFile : FxpSftpPacketExtended {
		/// <summary>
		/// The extension name is sent as the first string after the request id.
		/// </summary>
		public const string ExtensionIdentifier = "check-file-name";
		private string m_hash;
		private long m_endOffset;
		private uint m_requestId;
		private int m_blockSize;
		private long m_beginOffset;
		private string m_filename;

		#region Constructor

		#region For sending
		/// <summary>
		/// The algorithm is passed and sent as a plain string. The reply names the algorithm that
		/// was used, and that name is then parsed into FileChecksumType.
		/// </summary>
		public FxpSftpPacketCheckFile(uint requestId, string filename, string hashingAlgorithm, long beginOffset, long endOffset, int blockSize)
			: base(FxpType.SSH_FXP_EXTENDED) {
			m_requestId = requestId;
			m_filename = filename;
			m_hash = hashingAlgorithm;
			m_beginOffset = beginOffset;
			m_endOffset = endOffset;
			m_blockSize = blockSize;
		}
		#endregion

		#endregion

		/// <summary>
		/// Builds the same reply class that SftpPacketType returns below.
		/// </summary>
		public override FxpSftpPacket CreateExtendedReplyPacket(byte[] data, int start, int length, Encoding encoding) {
			return new FxpSftpPacketCheckFileExtendedReply(data, start, length, encoding);
		}

		public override string ToString() {
			return string.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}')",
				m_requestId, ExtensionIdentifier, m_filename, m_hash, m_beginOffset, m_endOffset, m_blockSize);
		}

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_EXTENDED);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, ExtensionIdentifier);
			FxpSftpPacket.EncodeString(encoder, m_filename);
			FxpSftpPacket.EncodeString(encoder, m_hash);
			// The offsets are each sent as 64-bit values and the block size as a 32-bit value,
			// after the name and algorithm strings.
			FxpSftpPacket.EncodeUInt64(encoder, m_beginOffset);
			FxpSftpPacket.EncodeUInt64(encoder, m_endOffset);
			// The block size is cast to uint for the 32-bit field.
			FxpSftpPacket.EncodeUInt32(encoder, (uint)m_blockSize);
		}

		public override Type SftpPacketType {
			get {
				return typeof(FxpSftpPacketCheckFileExtendedReply);
			}
		}
	}

	class FxpSftpPacketStatVfs : FxpSftpPacketExtended {
		/// <summary>
		/// Asks for file-system statistics of a path; the reply is parsed as eleven 64-bit values
		/// after the request id.
		/// </summary>
		public const string ExtensionIdentifier = "statvfs@openssh.com";
		private uint m_requestId;
		private string m_path;

		#region Constructor

		#region For sending
		public FxpSftpPacketStatVfs(uint requestId, string path)
			: base(FxpType.SSH_FXP_EXTENDED) {
			m_requestId = requestId;
			m_path = path;
		}
		#endregion

		#endregion

		public override FxpSftpPacket CreateExtendedReplyPacket(byte[] data, int start, int length, Encoding encoding) {
			return new FxpSftpPacketExtendedReplyStatVfs(data, start, length, encoding);
		}

		public override string ToString() {
			return String.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')",
				m_requestId, ExtensionIdentifier, m_path);
		}

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_EXTENDED);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, ExtensionIdentifier);
			FxpSftpPacket.EncodeString(encoder, m_path);
		}

		public override Type SftpPacketType {
			get {
				return typeof(FxpSftpPacketExtendedReplyStatVfs);
			}
		}
	}

	class FxpSftpPacketVfsStat : FxpSftpPacketExtended {
		/// <summary>
		/// Unlike the other two extended requests, this identifier is private.
		/// </summary>
		private const string ExtensionIdentifier = "space-available";
		private uint m_requestId;
		private string m_path;

		#region Constructor

		#region For sending
		public FxpSftpPacketVfsStat(uint requestId, string path)
			: base(FxpType.SSH_FXP_EXTENDED) {
			m_requestId = requestId;
			m_path = path;
		}
		#endregion

		#endregion

		/// <summary>
		/// The space-available reply carries byte sizes rather than block counts and has its own
		/// reply class.
		/// </summary>
		public override FxpSftpPacket CreateExtendedReplyPacket(byte[] data, int start, int length, Encoding encoding) {
			return new FxpSftpPacketExtendedReplyVfsStat(data, start, length, encoding);
		}

		public override string ToString() {
			return String.Format("SSH_FXP_EXTENDED ({0}, '{1}', '{2}')",
				m_requestId, ExtensionIdentifier, m_path);
		}

		public override void Send(FxpEncoder encoder) {
			FxpSftpPacket.EncodeByte(encoder, (byte)FxpType.SSH_FXP_EXTENDED);
			FxpSftpPacket.EncodeUInt32(encoder, m_requestId);
			FxpSftpPacket.EncodeString(encoder, ExtensionIdentifier);
			FxpSftpPacket.EncodeString(encoder, m_path);
		}

		public override Type SftpPacketType {
			get {
				return typeof(FxpSftpPacketExtendedReplyVfsStat);
			}
		}
	}
}
