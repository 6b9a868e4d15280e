/*
 * Builds a request for the attributes of an open handle, written as type 8, then the request id,
 * then the handle.
 */
namespace ComponentPro.Net
{
	internal class SftpFStatMessage : c_QQC
	{
		private const byte MessageType = 8;

		private c_MVW _flags;
		private byte[] _handle;
		private uint _requestId;
		private int _version;

		public SftpFStatMessage(uint requestId, byte[] handle, c_MVW flags, int version)
			: base(MessageType)
		{
			_version = version;
			_requestId = requestId;
			_handle = handle;
			_flags = flags;
		}

		public override string ToString()
		{
			return "SSH_FXP_FSTAT Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _handle, false);
			// Only protocol versions above 3 carry the flags word; for version 3 or lower the
			// message ends after the handle.
			if (_version > 3)
			{
				c_CHA(writer, (uint)_flags);
			}
		}
	}
}
