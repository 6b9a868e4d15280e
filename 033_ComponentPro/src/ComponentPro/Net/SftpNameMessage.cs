/*
 * Parses a name reply (type 104) into file entries. After the type check it reads the request id
 * and an entry count, then builds that many SftpFileInfo objects from the same reader. Each entry
 * is given the client, the requested path, the version and the option flag.
 */
using System.Text;

namespace ComponentPro.Net
{
	internal class SftpNameMessage : c_QQC
	{
		private const byte MessageType = 104;

		private SftpFileInfo[] _files;
		private uint _requestId;

		public SftpNameMessage(Sftp client, string path, byte[] buffer, int offset, int length, Encoding encoding, int version,
					 bool option)
			: base(MessageType)
		{
			var reader = new c_RQC(buffer, offset, length, encoding);
			var type = reader.c_SQC();
			if (type != MessageType)
			{
				throw new System.InvalidOperationException("Invalid message.");
			}
			_requestId = reader.c_O8C();
			var count = reader.c_O8C();
			var list = new System.Collections.ArrayList();
			for (var i = 0; i < count; i++)
			{
				var file = new SftpFileInfo(client, path, reader, version, option);
				list.Add(file);
			}
			// A count of zero yields an empty array, so Files is not null after parsing succeeds.
			_files = (SftpFileInfo[]) list.ToArray(typeof(SftpFileInfo));
		}

		public override string ToString()
		{
			return "SSH_FXP_NAME Id: " + _requestId + ", " + _files.Length +
				   " item" + (_files.Length != 1 ? "s" : "");
		}

		public SftpFileInfo[] Files
		{
			get
			{
				return _files;
			}
		}

		public uint RequestId
		{
			get
			{
				return _requestId;
			}
		}
	}
}
