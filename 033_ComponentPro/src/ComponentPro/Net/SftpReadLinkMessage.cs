/*
 * Builds a request to read a symbolic link's target, written as type 19, then the request id, then
 * the link path.
 */
namespace ComponentPro.Net
{
	internal class SftpReadLinkMessage : c_QQC
	{
		private const byte MessageType = 19;

		private string _path;
		private uint _requestId;

		public SftpReadLinkMessage(uint requestId, string path)
			: base(MessageType)
		{
			_requestId = requestId;
			_path = path;
		}

		public override string ToString()
		{
			return "SSH_FXP_READLINK Id: " + _requestId + ", Path: '" + _path + "'";
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
		}
	}
}
