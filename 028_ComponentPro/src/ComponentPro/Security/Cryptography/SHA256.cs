/*
 * Abstract hash base that reports a 256-bit hash size; Create always returns a new SHA256Managed.
 */
using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography;

[System.Runtime.InteropServices.ComVisible(true)]
public abstract class SHA256 : HashAlgorithm
{
	protected SHA256()
	{
		HashSizeValue = 256;
	}

	public static SHA256 Create()
	{
		return new SHA256Managed();
	}
}
