/*
 * Abstract base storing a type byte; subclasses report an SftpPacketType and turn a byte range and
 * encoding into a c_ij.
 */
using System;
using System.Text;

internal abstract class c_bq : c_ij
{
	#region Methods

	public abstract c_ij c_fc6d76e2(byte[] data, int offset, int count, Encoding encoding);

	#endregion

	#region Properties

	public abstract Type SftpPacketType
	{
		get;
	}

	#endregion

	#region Constructor

	protected c_bq(byte type)
	{
		this.a = type;
	}

	#endregion
}
