/*
 * Builds a file-open request: type 3, the request id, the path, the open flags as an unsigned
 * word, then an attribute block written for the stored version.
 */
using System.Globalization;

namespace ComponentPro.Net
{
	internal class SftpOpenMessage : c_QQC
	{
		private const byte MessageType = 3;

		private SftpFileAttributes _attributes;
		private string _path;
		private uint _flags;
		private uint _requestId;
		private c_JWW _version;

		public SftpOpenMessage(uint requestId, string path, c_YWW openFlags, c_JWW version)
			: base(MessageType)
		{
			_version = version;
			_requestId = requestId;
			_path = path;
			// The enum is kept as its raw numeric value, which both the wire format and ToString
			// use.
			_flags = (uint)openFlags;
			// Attributes are always default ones, so callers cannot supply attributes for a newly
			// created file through this class.
			_attributes = new SftpFileAttributes();
		}

		public override string ToString()
		{
        	return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_OPEN Id: {0}, Path: '{1}', Flag: {2}",
        						 _requestId, _path, _flags);
        }

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _requestId);
			c_CHA(writer, _path);
			c_CHA(writer, _flags);
			_attributes.c_CHA(writer, _version);
		}
	}
}
