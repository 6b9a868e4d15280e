/*
 * Builds a close request for an open handle: c_CHA writes type 4, then the request id, then the
 * handle bytes, and that order is the wire layout.
 */
namespace ComponentPro.Net
{
	internal class SftpCloseMessage : c_QQC
	{
		private const byte MessageType = 4;

		private byte[] _handle;
		private uint _requestId;

		public SftpCloseMessage(uint requestId, byte[] handle)
			: base(MessageType)
		{
			_requestId = requestId;
			_handle = handle;
		}

		public override string ToString()
		{
			return "SSH_FXP_CLOSE Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _handle, false);
		}
	}
}
