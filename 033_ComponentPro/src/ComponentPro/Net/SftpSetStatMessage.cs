/*
 * Builds a request that sets attributes on a path: type 9, the request id and the path, then the
 * caller's attribute object serialised for the stored version. It is the path-based counterpart of
 * the handle-based type 10 message.
 */
namespace ComponentPro.Net
{
	internal class SftpSetStatMessage : c_QQC
	{
		private const byte MessageType = 9;

		private SftpFileAttributes _attributes;
		private string _path;
		private uint _requestId;
		private c_JWW _version;

		public SftpSetStatMessage(uint requestId, string path, SftpFileAttributes attributes, c_JWW version)
			: base(MessageType)
		{
			_version = version;
			_requestId = requestId;
			_path = path;
			_attributes = attributes;
		}

		public override string ToString()
		{
			return "SSH_FXP_SETSTAT Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
			_attributes.c_CHA(writer, _version);
		}
	}
}
