/*
 * Builds a symbolic-link creation request (type 20) whose two path fields are written in an order
 * chosen at construction.
 */
using System.Globalization;

namespace ComponentPro.Net
{
	internal class SftpSymlinkMessage : c_QQC
	{
		private const byte MessageType = 20;

		private string _secondPath;
		private uint _requestId;
		private string _firstPath;

		public SftpSymlinkMessage(uint requestId, string linkPath, string targetPath, bool swapArguments)
		{
			_requestId = requestId;
			// With swapArguments set, the target path goes first and the link path second;
			// otherwise the link path leads. Both ToString and c_CHA use this stored order.
			if (swapArguments)
			{
				_firstPath = targetPath;
				_secondPath = linkPath;
			}
			else
			{
				_firstPath = linkPath;
				_secondPath = targetPath;
			}
		}

		public override string ToString()
		{
            return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_SYMLINK ({0}, '{1}', '{2}')",
       				   			 _requestId, _firstPath, _secondPath);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _firstPath);
			c_CHA(writer, _secondPath);
		}
	}
}
