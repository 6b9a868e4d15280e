/*
 * Public MAC algorithm choice: None 0, MD5 1, SHA1 2.
 */
namespace ComponentPro.Net
{
	public enum TlsSslMacAlgorithm
	{
		None,
		MD5,
		SHA1
	}
}
