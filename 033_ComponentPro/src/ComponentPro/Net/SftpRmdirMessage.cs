/*
 * Builds a remove-directory request written as type 15, then the request id, then the directory
 * path.
 */
namespace ComponentPro.Net
{
	internal class SftpRmdirMessage : c_QQC
	{
		private const byte MessageType = 15;

		private string _path;
		private uint _requestId;

		public SftpRmdirMessage(uint requestId, string path)
			: base(MessageType)
		{
			_requestId = requestId;
			_path = path;
		}

		public override string ToString()
		{
			return "SSH_FXP_RMDIR Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
		}
	}
}
