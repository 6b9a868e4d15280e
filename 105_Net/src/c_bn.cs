/*
 * Abstract base whose constructor stores a type byte; subclasses supply SftpFileSystemInfo.
 */
using ComponentPro.Net;

internal abstract class c_bn : c_ij
{
	#region Methods

	public abstract SftpFileSystemInfo c_556abf56();

	#endregion

	#region Constructor

	protected c_bn(byte type)
	{
		this.a = type;
	}

	#endregion
}
