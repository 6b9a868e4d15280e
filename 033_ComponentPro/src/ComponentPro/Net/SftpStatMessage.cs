/*
 * Builds an attribute query for a path that either follows symbolic links (type 17) or reports on
 * the link itself (type 7). The same followLinks flag picks the type passed to the base class, the
 * ToString label and the byte c_CHA writes.
 */
namespace ComponentPro.Net
{
	internal class SftpStatMessage : c_QQC
	{
		private const byte StatMessageType = 17;
		private const byte LStatMessageType = 7;

		private c_MVW _flags;
		private bool _followLinks;
		private string _path;
		private uint _requestId;
		private int _version;

		public SftpStatMessage(uint requestId, string path, bool followLinks, c_MVW flags, int version)
			: base(followLinks ? StatMessageType : LStatMessageType)
		{
			_version = version;
			_requestId = requestId;
			_path = path;
			_followLinks = followLinks;
			_flags = flags;
		}

		public override string ToString()
		{
			if (_followLinks)
			{
				return "SSH_FXP_STAT Id: " + _requestId + ", Path: '" + _path + "'";
			}
			else
			{
				return "SSH_FXP_LSTAT Id: " + _requestId + ", Path: '" + _path + "'";
			}
		}

		public override void c_CHA(c_K8C writer)
		{
			if (_followLinks)
			{
				c_CHA(writer, StatMessageType);
			}
			else
			{
				c_CHA(writer, LStatMessageType);
			}
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
			// Versions 3 and lower end the message after the path; only later versions get the
			// flags word.
			if (_version > 3)
			{
				c_CHA(writer, (uint)_flags);
			}
		}
	}
}
