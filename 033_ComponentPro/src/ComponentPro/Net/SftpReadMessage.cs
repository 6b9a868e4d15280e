/*
 * Builds a read request for an open handle: type 5, the request id, the handle, a 64-bit file
 * offset and then the byte count.
 */
namespace ComponentPro.Net
{
	internal class SftpReadMessage : c_QQC
	{
		private const byte MessageType = 5;

		private byte[] _handle;
		private uint _length;
		private long _offset;
		private uint _requestId;

		public SftpReadMessage(uint requestId, byte[] handle, long offset, int length)
			: base(MessageType)
		{
			_requestId = requestId;
			_handle = handle;
			_offset = offset;
			// The count arrives as int but is kept as an unsigned 32-bit value, which is the field
			// written after the offset.
			_length = (uint)length;
		}

		public override string ToString()
		{
			return "SSH_FXP_READ Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle) +
				   ", Offset: " + _offset + ", Len: " + _length;
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _handle, false);
			c_CHA(writer, _offset);
			c_CHA(writer, _length);
		}
	}
}
