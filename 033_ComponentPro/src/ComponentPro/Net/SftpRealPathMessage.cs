/*
 * Builds a request asking the server to resolve a path to its canonical form, written as type 16,
 * then the request id, then the path.
 */
namespace ComponentPro.Net
{
	internal class SftpRealPathMessage : c_QQC
	{
		private const byte MessageType = 16;

		private string _path;
		private uint _requestId;

		public SftpRealPathMessage(uint requestId, string path)
			: base(MessageType)
		{
			_requestId = requestId;
			_path = path;
		}

		public override string ToString()
		{
			return "SSH_FXP_REALPATH Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
		}
	}
}
