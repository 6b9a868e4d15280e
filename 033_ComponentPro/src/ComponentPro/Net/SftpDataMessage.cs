/*
 * Represents a data reply (type 103). The parsing constructor checks the type, reads the request
 * id and then the payload, whose size becomes Length. The other constructor only records an id and
 * an expected length.
 */
using System.Text;

namespace ComponentPro.Net
{
	internal class SftpDataMessage : c_QQC
	{
		private const byte MessageType = 103;

		private byte[] _data;
		private int _length;
		private uint _requestId;

		/// <summary>
		/// Data stays null here, and Length reports the length passed in rather than a count of
		/// received bytes.
		/// </summary>
		public SftpDataMessage(uint requestId, int length)
			: base(MessageType)
		{
			_requestId = requestId;
			_length = length;
		}

		public SftpDataMessage(byte[] buffer, int offset, int length, Encoding encoding)
		{
			var reader = new c_RQC(buffer, offset, length, encoding);
			var type = reader.c_SQC();
			if (type != MessageType)
			{
				throw new System.InvalidOperationException("Invalid message.");
			}
			_requestId = reader.c_O8C();
			_data = reader.c_DHD();
			_length = _data.Length;
		}

		public override string ToString()
		{
			return "SSH_FXP_DATA Id:" + _requestId + ", Len: " + _length + " byte" + (_length != 1 ? "s" : "") + ")";
		}

		public byte[] Data
		{
			get
			{
				return _data;
			}
		}

		public int Length
		{
			get
			{
				return _length;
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
