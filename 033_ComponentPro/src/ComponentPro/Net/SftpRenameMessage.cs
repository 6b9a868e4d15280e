/*
 * Builds a plain rename request: type 18, the request id, then the old path followed by the new
 * path. Swapping the two fields would ask for the rename in the opposite direction.
 */
namespace ComponentPro.Net
{
	internal class SftpRenameMessage : c_QQC
	{
		private const byte MessageType = 18;

		private string _newPath;
		private string _oldPath;
		private uint _requestId;

		public SftpRenameMessage(uint requestId, string oldPath, string newPath)
			: base(MessageType)
		{
			_requestId = requestId;
			_oldPath = oldPath;
			_newPath = newPath;
		}

		public override string ToString()
		{
			return "SSH_FXP_RENAME Id: " + _requestId + ", Old Path: '" +
				   _oldPath + "', New Path: '" + _newPath + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _oldPath);
			c_CHA(writer, _newPath);
		}
	}
}
