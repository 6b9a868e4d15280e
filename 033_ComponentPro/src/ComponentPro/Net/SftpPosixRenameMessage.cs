/*
 * Builds a rename sent under the extended request type 200. After the request id it writes the
 * extension name, then the old and new paths. The server therefore picks the operation by that
 * name rather than by the type code.
 */
namespace ComponentPro.Net
{
	internal class SftpPosixRenameMessage : c_QQC
	{
		public const string ExtensionName = "posix-rename@openssh.com";

		private const byte MessageType = 200;

		private string _newPath;
		private string _oldPath;
		private uint _requestId;

		public SftpPosixRenameMessage(uint requestId, string oldPath, string newPath)
			: base(MessageType)
		{
			_requestId = requestId;
			_oldPath = oldPath;
			_newPath = newPath;
		}

		public override string ToString()
		{
			return "SSH_FXP_EXTENDED Id:" + _requestId + ", '" + ExtensionName + "', Old Path: '" +
				   _oldPath + "', New Path: '" + _newPath + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, ExtensionName);
			c_CHA(writer, _oldPath);
			c_CHA(writer, _newPath);
		}
	}
}
