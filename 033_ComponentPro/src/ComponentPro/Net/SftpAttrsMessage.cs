/*
 * Parses an incoming SFTP attributes reply from a byte range. The type code must be 105. Then the
 * request id is read, and the rest of the reader goes to SftpFileAttributes together with the
 * protocol version.
 */
using System;
using System.Text;

namespace ComponentPro.Net
{
	internal class SftpAttrsMessage : c_QQC
	{
		private const byte MessageType = 105;

		private SftpFileAttributes _attributes;
		private uint _requestId;

		public SftpAttrsMessage(byte[] buffer, int offset, int length, Encoding encoding, int version)
			: base(MessageType)
		{
			var reader = new c_RQC(buffer, offset, length, encoding);
			var type = reader.c_SQC();
			// Any other type code means the buffer holds a different reply, so parsing stops with
			// InvalidOperationException.
			if (type != MessageType)
			{
				throw new InvalidOperationException("Invalid message.");
			}
			_requestId = reader.c_O8C();
			_attributes = new SftpFileAttributes(reader, version);
		}

		public override string ToString()
		{
			return "SSH_FXP_ATTRS Id: " + _requestId;
		}

		public SftpFileAttributes Attributes
		{
			get
			{
				return _attributes;
			}
		}

		public uint RequestId
		{
			get
			{
				return _requestId;
			}
		}
	}
}
