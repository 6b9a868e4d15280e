/*
 * Parses extended replies from the server into typed objects. Each constructor wraps the received
 * bytes in an FxpDecoder and rejects anything whose first byte is not SSH_FXP_EXTENDED_REPLY. It
 * then reads the fields in their fixed wire order. The checksum reply splits its body into
 * fixed-size hashes, using a static table of digest lengths. The two file-system replies read
 * fixed runs of integers and turn them into an SftpFileSystemInfo through GetFileSystemInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.IO;
using System.Globalization;

namespace ComponentPro.Net {
	class FxpSftpPacketCheckFileExtendedReply : FxpSftpPacket {
		/// <summary>
		/// Maps each checksum algorithm to its digest size in bytes; the static constructor fills
		/// it once. An algorithm missing from this table makes the constructor's lookup throw
		/// KeyNotFoundException.
		/// </summary>
		static Dictionary<FileChecksumType, int> s_hashLengths;
		static FxpSftpPacketCheckFileExtendedReply() {
			s_hashLengths = new Dictionary<FileChecksumType, int>();
			s_hashLengths.Add(FileChecksumType.Crc, 4);
			s_hashLengths.Add(FileChecksumType.MD5, 16);
			s_hashLengths.Add(FileChecksumType.SHA1, 20);
			s_hashLengths.Add(FileChecksumType.SHA224, 28);
			s_hashLengths.Add(FileChecksumType.SHA256, 32);
			s_hashLengths.Add(FileChecksumType.SHA384, 48);
			s_hashLengths.Add(FileChecksumType.SHA512, 64);
		}

		private FileChecksumType m_algo;
		private uint m_siq;
		private List<byte[]> m_checksum;

		public FxpSftpPacketCheckFileExtendedReply(byte[] data, int start, int length, Encoding encoding)
			: base(FxpType.SSH_FXP_EXTENDED_REPLY) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_EXTENDED_REPLY) {
				throw new InvalidOperationException("Invalid message.");
			}

			// The first 32-bit value after the type byte is stored as Siq; the other replies keep
			// their request id in the same position.
			m_siq = decoder.ReadUInt32();
			var l_sType = decoder.ReadString();

			// The name is upper-cased with the invariant culture and matched case-insensitively,
			// so "sha256" maps to SHA256. A name with no matching member makes Enum.Parse throw.
			m_algo = (FileChecksumType)Enum.Parse(typeof(FileChecksumType), l_sType.ToUpper(CultureInfo.InvariantCulture), true);

			var l_iByteCount = s_hashLengths[m_algo];

			m_checksum = new List<byte[]>();

			// The rest of the body is read as back-to-back hashes of the digest size, one list
			// entry per call, until the decoder has nothing left. For example, 64 bytes under MD5
			// give four 16-byte entries.
			while(decoder.Remaining > 0) {
				m_checksum.Add(decoder.ReadBinaryString(l_iByteCount));
			}
		}

		public override string ToString() {
			return string.Format("SSH_FXP_EXTENDED_REPLY ({0}, '{1}', count:{2})", m_siq, m_algo, m_checksum.Count);
		}

		public FileChecksumType Algorithm {
			get {
				return m_algo;
			}
		}

		public List<byte[]> Checksum {
			get {
				return m_checksum;
			}
		}

		public uint Siq {
			get {
				return m_siq;
			}
		}
	}

	/// <summary>
	/// Reply to the statvfs request; it carries eleven 64-bit file-system values after the request
	/// id.
	/// </summary>
	class FxpSftpPacketExtendedReplyStatVfs : FxpSftpPacketExtendedReply {
		#region Flag Bits
		/// <summary>
		/// Only the read-only bit is consulted, in GetFileSystemInfo.
		/// </summary>
		const int SSH_FXE_STATVFS_ST_RDONLY = 0x00000001;  /* read-only */
		const int SSH_FXE_STATVFS_ST_NOSUID = 0x00000002;  /* no setuid */
		#endregion

		private ulong m_bsize;
		private ulong m_frsize;
		private uint m_requestId;
		private ulong m_blocks;
		private ulong m_bfree;
		private ulong m_bavail;
		private ulong m_files;
		private ulong m_ffree;
		private ulong m_favail;
		private ulong m_fsId;
		private ulong m_flag;
		private ulong m_nameMax;

		#region Constructor
		public FxpSftpPacketExtendedReplyStatVfs(byte[] data, int start, int length, Encoding encoding)
			: base(FxpType.SSH_FXP_EXTENDED_REPLY) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_EXTENDED_REPLY) {
				throw new InvalidOperationException("Invalid message.");
			}

			// The reads must follow the wire layout exactly; swapping any two of them shifts every
			// later value.
			m_requestId = decoder.ReadUInt32();
			m_bsize = decoder.ReadUInt64();
			m_frsize = decoder.ReadUInt64();
			m_blocks = decoder.ReadUInt64();
			m_bfree = decoder.ReadUInt64();
			m_bavail = decoder.ReadUInt64();
			m_files = decoder.ReadUInt64();
			m_ffree = decoder.ReadUInt64();
			m_favail = decoder.ReadUInt64();
			m_fsId = decoder.ReadUInt64();
			m_flag = decoder.ReadUInt64();
			m_nameMax = decoder.ReadUInt64();
		}
		#endregion

		#region Overrides
		public override SftpFileSystemInfo GetFileSystemInfo() {
			// The block size is kept only when it fits in an int; otherwise it becomes null rather
			// than wrapping to a negative number.
			var l_blockSize = m_bsize <= int.MaxValue ? (int?)(int)m_bsize : null;

			// Each unsigned count above long.MaxValue becomes null instead of turning negative, so
			// a server reporting 2^64-1 yields an unknown value. The last argument is true when
			// the read-only bit is set in the flag word.
			return new SftpFileSystemInfo(
				m_blocks <= long.MaxValue ? (long?)m_blocks : null,
				l_blockSize.HasValue ? (long?)l_blockSize.Value : null,
				m_bfree <= long.MaxValue ? (long?)m_bfree : null,
				m_bavail <= long.MaxValue ? (long?)m_bavail : null,
				m_fsId <= long.MaxValue ? (long?)m_fsId : null,
				(m_flag & SSH_FXE_STATVFS_ST_RDONLY) != 0);
		}
		#endregion

		#region Public Methods
		public override string ToString() {
			return String.Format("SSH_FXP_EXTENDED_REPLY " +
								"({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11})",
				m_requestId, m_bsize, m_frsize, m_blocks,
				m_bfree, m_bavail, m_files, m_ffree,
				m_favail, m_fsId, m_flag, m_nameMax);
		}
		#endregion
	}

	class FxpSftpPacketExtendedReplyVfsStat : FxpSftpPacketExtendedReply {
		private ulong m_unusedAvailableSpace;
		private uint m_allocationUnitSize;
		private ulong m_totalSpace;
		private ulong m_freeSpace;
		private uint m_requestId;
		private ulong m_availableSpace;

		#region Constructor
		public FxpSftpPacketExtendedReplyVfsStat(byte[] data, int start, int length, Encoding encoding)
			: base(FxpType.SSH_FXP_EXTENDED_REPLY) {
			FxpDecoder decoder = new FxpDecoder(data, start, length, encoding);

			if (decoder.ReadByte() != (int)FxpType.SSH_FXP_EXTENDED_REPLY) {
				throw new InvalidOperationException("Invalid message.");
			}

			// Four 64-bit sizes follow the request id, then a 32-bit allocation unit size.
			m_requestId = decoder.ReadUInt32();
			m_totalSpace = decoder.ReadUInt64();
			m_freeSpace = decoder.ReadUInt64();
			m_availableSpace = decoder.ReadUInt64();
			m_unusedAvailableSpace = decoder.ReadUInt64();
			m_allocationUnitSize = decoder.ReadUInt32();
		}
		#endregion

		#region Overrides
		public override SftpFileSystemInfo GetFileSystemInfo() {
			// Zero is treated as unknown here: any field that is zero is passed as null.
			return new SftpFileSystemInfo(
				m_totalSpace > 0 ? (long?)m_totalSpace : null,
				m_freeSpace > 0 ? (long?)m_freeSpace : null,
				m_unusedAvailableSpace > 0 ? (long?)m_unusedAvailableSpace : null,
				m_allocationUnitSize > 0 ? (int?)(int)m_allocationUnitSize : null);
		}
		#endregion

		#region Public Methods
		public override string ToString() {
			return String.Format("SSH_FXP_EXTENDED_REPLY " +
								 "({0}, {1}, {2}, {3}, {4})",
				m_requestId,
				m_totalSpace,
				m_freeSpace,
				m_availableSpace,
				m_unusedAvailableSpace);
		}
		#endregion
	}
}
