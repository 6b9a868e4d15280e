/*
 * Builds an open-directory request written as type 11, then the request id, then the directory
 * path, in that order.
 */
namespace ComponentPro.Net
{
	internal class SftpOpenDirMessage : c_QQC
	{
		private const byte MessageType = 11;

		private string _path;
		private uint _requestId;

		public SftpOpenDirMessage(uint requestId, string path)
			: base(MessageType)
		{
			_requestId = requestId;
			_path = path;
		}

		public override string ToString()
		{
			return "SSH_FXP_OPENDIR Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
		}
	}
}
