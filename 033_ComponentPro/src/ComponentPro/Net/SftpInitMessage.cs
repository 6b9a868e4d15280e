/*
 * Builds the version-negotiation request: type 1 followed by the version as an unsigned value.
 * Unlike the other requests here, it carries no request id.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
	internal class SftpInitMessage : c_QQC
	{
		private const byte MessageType = 1;

		private readonly uint _version;

		public SftpInitMessage(int version)
			: base(MessageType)
		{
			_version = (uint)version;
		}

		public override string ToString()
		{
        	return string.Format(CultureInfo.InvariantCulture, "SSH_FXP_INIT Version: {0}", _version);
		}

		public override void c_CHA(c_K8C writer)
		{
			c_CHA(writer, MessageType);
			c_CHA(writer, _version);
		}
	}
}
