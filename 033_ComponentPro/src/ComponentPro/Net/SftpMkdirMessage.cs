/*
 * Builds a create-directory request: type 14, the request id and the path, then an attribute block
 * written for the stored version.
 */
namespace ComponentPro.Net
{
	internal class SftpMkdirMessage : c_QQC
	{
		private const byte MessageType = 14;

		private SftpFileAttributes _attributes;
		private string _path;
		private uint _requestId;
		private c_JWW _version;

		public SftpMkdirMessage(uint requestId, string path, c_JWW version)
			: base(MessageType)
		{
			_version = version;
			_requestId = requestId;
			_path = path;
			// A fresh default attribute object is always sent, so this message never carries
			// caller-chosen attributes for the new directory.
			_attributes = new SftpFileAttributes();
		}

		public override string ToString()
		{
			return "SSH_FXP_MKDIR Id: " + _requestId + ", Path: '" + _path + "'";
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
