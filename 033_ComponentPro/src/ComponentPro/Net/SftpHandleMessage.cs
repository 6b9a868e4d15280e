/*
 * Parses a handle reply (type 102) from a byte range. After the type check it reads the request id
 * and then the handle bytes. Those bytes are the same kind the close, read, readdir and fstat
 * messages in this document take as their handle argument.
 */
using System.Text;

namespace ComponentPro.Net
{
	internal class SftpHandleMessage : c_QQC
	{
		private const byte MessageType = 102;

		private byte[] _handle;
		private uint _requestId;

		public SftpHandleMessage(byte[] buffer, int offset, int length, Encoding encoding)
			: base(MessageType)
		{
			var reader = new c_RQC(buffer, offset, length, encoding);
			var type = reader.c_SQC();
			if (type != MessageType)
			{
				throw new System.InvalidOperationException("Invalid message.");
			}
			_requestId = reader.c_O8C();
			_handle = reader.c_DHD();
		}

		public override string ToString()
		{
			return "SSH_FXP_HANDLE Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle);
		}

		public byte[] Handle
		{
			get
			{
				return _handle;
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
