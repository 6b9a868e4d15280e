/*
 * Builds a request that sets attributes on an open handle. c_CHA writes type 10, the request id
 * and the handle, then the attributes object writes itself in the format chosen by the stored
 * version value.
 */
namespace ComponentPro.Net
{
	internal class SftpFSetStatMessage : c_QQC
	{
		private const byte MessageType = 10;

		private SftpFileAttributes _attributes;
		private byte[] _handle;
		private uint _requestId;
		private c_JWW _version;

		public SftpFSetStatMessage(uint requestId, byte[] handle, SftpFileAttributes attributes, c_JWW version)
			: base(MessageType)
		{
			_version = version;
			_requestId = requestId;
			_handle = handle;
			_attributes = attributes;
		}

		public override string ToString()
		{
			return "SSH_FXP_FSETSTAT Id: " + _requestId + ", Handle: 0x" + c_ASA(_handle);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _handle, false);
			_attributes.c_CHA(writer, _version);
		}
	}
}
