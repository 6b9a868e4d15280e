/*
 * Holds SFTP packet types and transfer bookkeeping. The version reply and status packets are
 * parsed from a byte range, and the type byte is checked before any field is read. The write
 * request serializes itself into a WritePipe through the SftpMessage helpers. SftpTransferContext
 * describes one upload or download stream. Each SftpTransferBlock ties a byte range of that stream
 * to its context, a request id and any error.
 */
namespace ComponentPro.Net {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;

	internal class SftpResponseMessage : SftpMessage {
		private const byte SSH_FXP_VERSION = 2;

		private SftpServerBrand brand;
		private readonly int version;
        private readonly System.Collections.Hashtable extensions = new System.Collections.Hashtable();

		/// <summary>
		/// Reads the type byte and a 32-bit version, then name and value string pairs until the
		/// range is used up. When a name repeats, the first value is kept.
		/// </summary>
		public SftpResponseMessage(byte[] data, int offset, int length, Encoding encoding)
			: base(SSH_FXP_VERSION) {
			SegmentedReader reader = new SegmentedReader(data, offset, length, encoding);
			byte type = reader.ReadType();
			if (type != SSH_FXP_VERSION) {
				throw new InvalidOperationException("Invalid message.");
			}

			this.version = (int)reader.ReadUInt32();
			while (reader.Remaining > 0) {
				string name = reader.ReadString();
				string value = reader.ReadString();
				if (!this.extensions.ContainsKey(name)) {
					this.extensions.Add(name, value);
				}
			}
		}

		public string GetExtension(string name) {
			// The Hashtable indexer gives null for an unknown name, so a missing extension returns
			// null.
			return this.extensions[name] as string;
		}

		public string[] GetExtensionNames() {
            string[] extensionNames = new string[this.extensions.Keys.Count];
			this.extensions.Keys.CopyTo(extensionNames, 0);
			return extensionNames;
		}

		public override string ToString() {
			CultureInfo info = CultureInfo.InvariantCulture;
			string format = "SSH_FXP_VERSION v{0} - {1} extension{2})";
			object[] args = new object[3];
			args[0] = this.version;
			args[1] = this.extensions.Count;
			args[2] = (this.extensions.Count != 1) ? "s" : "";
			return string.Format(info, format, args);
		}

		public SftpServerBrand ServerBrand {
			get {
				return this.brand;
			}
			set {
				this.brand = value;
			}
		}
		public int Version {
			get {
				return this.version;
			}
		}
	}

	internal class SftpStatusMessage : SftpMessage {
		private const byte SSH_FXP_STATUS = 101;

		private uint statusCode;
		private string message;
		private uint id;

		/// <summary>
		/// Reads the request id and status code; the text after them is optional and becomes an
		/// empty string when the packet ends there.
		/// </summary>
		public SftpStatusMessage(byte[] data, int offset, int length, Encoding encoding)
			: base(SSH_FXP_STATUS) {
			SegmentedReader reader = new SegmentedReader(data, offset, length, encoding);
			byte type = reader.ReadType();
			if (type != SSH_FXP_STATUS) {
				throw new InvalidOperationException("Invalid message.");
			}

			this.id = reader.ReadUInt32();
			this.statusCode = reader.ReadUInt32();
			if (reader.Remaining > 0) {
				this.message = reader.ReadString();
			} else {
				this.message = "";
			}
		}

		public override string ToString() {
			CultureInfo info = CultureInfo.InvariantCulture;
			string format = "SSH_FXP_STATUS Id: {0}, Code: {1}, Message: '{2}'";
			object[] args = new object[3];
			args[0] = this.id;
			args[1] = this.statusCode;
			args[2] = this.message;
			return string.Format(info, format, args);
		}

		public uint StatusCode {
			get {
				return this.statusCode;
			}
		}
		public string Message {
			get {
				return this.message;
			}
		}
		public uint Id {
			get {
				return this.id;
			}
		}
	}

	internal class SftpWriteMessage : SftpMessage {
		private const byte SSH_FXP_WRITE = 6;

		private byte[] writeData;
		private int offset;
		private int dataLength;
		private byte[] handle;
		private long fileOffset;
		private uint id;

		/// <summary>
		/// Stores the caller's arrays without copying, so the data slice must stay unchanged until
		/// Write runs.
		/// </summary>
		public SftpWriteMessage(uint id, byte[] handle, long offset, byte[] data, int dataOffset, int dataLength)
			: base(SSH_FXP_WRITE) {
			this.id = id;
			this.handle = handle;
			this.fileOffset = offset;
			this.writeData = data;
			this.offset = dataOffset;
			this.dataLength = dataLength;
		}

		public override string ToString() {
			CultureInfo info = CultureInfo.InvariantCulture;
			string format = "SSH_FXP_WRITE Id: {0}, Handle: 0x{1}, Offset: {2}, {3} byte{4}";
			object[] args = new object[5];
			args[0] = this.id;
			args[1] = SftpMessage.ToString(this.handle);
			args[2] = this.fileOffset;
			args[3] = this.dataLength;
			args[4] = (this.dataLength != 1) ? "s" : "";
			return string.Format(info, format, args);
		}

		/// <summary>
		/// Field order is type, request id, handle, 64-bit file offset, then only the dataLength
		/// bytes starting at offset.
		/// </summary>
		public override void Write(WritePipe pipe) {
			SftpMessage.WriteType(pipe, SSH_FXP_WRITE);
			SftpMessage.WriteUInt32(pipe, this.id);
			SftpMessage.WriteString(pipe, this.handle, false);
			SftpMessage.WriteUInt64(pipe, this.fileOffset);
			SftpMessage.WriteString(pipe, this.writeData, this.offset, this.dataLength, false);
		}
	}

	internal class SftpTransferContext {
		public readonly bool IsUpload;
		public int Status;
		public readonly Stream Stream;
		public bool Completed;

		public SftpTransferContext(Stream stream, bool isUpload) {
			this.Stream = stream;
			this.IsUpload = isUpload;
			// Status starts at -1 until another part of the code sets it.
			this.Status = -1;
		}
	}

	internal class SftpTransferBlock {
		public readonly int Length;
		public Exception Error;
		public readonly SftpTransferContext Context;
		public readonly long Offset;
		public uint Id;

		/// <summary>
		/// Id is not set here and stays 0 until it is assigned.
		/// </summary>
		public SftpTransferBlock(SftpTransferContext context, long offset, int length) {
			this.Context = context;
			this.Offset = offset;
			this.Length = length;
		}
	}
}
