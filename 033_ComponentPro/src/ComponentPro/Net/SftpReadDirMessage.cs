/*
 * Builds a request for the next batch of entries from an open directory handle, written as type
 * 12, then the request id, then the handle bytes.
 */
namespace ComponentPro.Net
{
	internal class SftpReadDirMessage : c_QQC
	{
		private const byte MessageType = 12;

		private byte[] _handle;
		private uint _requestId;

		public SftpReadDirMessage(uint requestId, byte[] handle)
			: base(MessageType)
		{
			_requestId = requestId;
			_handle = handle;
		}

		public override string ToString()
		{
			return "SSH_FXP_READDIR Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _handle, false);
		}
	}
}
