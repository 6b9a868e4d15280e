/*
 * Parses an SFTP attributes reply from a byte range. It checks the message type, reads the value
 * exposed as RequestId, then passes the rest of the message and the protocol version to
 * SftpFileAttributes.
 */
using System;
using System.Text;
using System.Globalization;
using ComponentPro.Net;

/// <exclude/>
internal class SftpAttrsResponse : c_HG {
	public SftpAttrsResponse(Byte[] buffer, int offset, int count, Encoding encoding, int version)
		: base()
	{
		// message parser

		c_VGA message = new c_VGA(buffer, offset, count, encoding);

		byte type = message.c_O7D();
		// Any other type byte throws InvalidOperationException before further fields are read.
		if (type != c_EG.SSH_FXP_ATTRS) {
			throw new InvalidOperationException("Invalid message.");
		}

		id = message.c_EUF();

		attributes = new SftpFileAttributes(message, version);
	}

	public override string ToString()
	{
		return String.Format(CultureInfo.InvariantCulture, "SSH_FXP_ATTRS, Id: {0}", id);
	}

	// private fields

	private uint id;
	private SftpFileAttributes attributes;

	// public properties

	public uint RequestId	{ get { return id; }	}
	public SftpFileAttributes Attributes { get { return attributes; } }
}
