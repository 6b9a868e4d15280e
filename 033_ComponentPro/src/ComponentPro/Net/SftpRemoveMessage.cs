/*
 * Builds a file-deletion request written as type 13, then the request id, then the path, in that
 * order.
 */
namespace ComponentPro.Net
{
	internal class SftpRemoveMessage : c_QQC
	{
		private const byte MessageType = 13;

		private string _path;
		private uint _requestId;

		public SftpRemoveMessage(uint requestId, string path)
			: base(MessageType)
		{
			_requestId = requestId;
			_path = path;
		}

		public override string ToString()
		{
			return "SSH_FXP_REMOVE Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
		}
	}
}
