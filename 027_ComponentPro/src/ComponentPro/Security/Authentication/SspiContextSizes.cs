/*
 * Four integer sizes for a security context, in the field order of SSPI's SecPkgContext_Sizes.
 */
namespace ComponentPro.Security.Authentication
{
	internal struct SspiContextSizes
	{
		public int MaxToken;

		public int MaxSignature;

		public int BlockSize;

		public int SecurityTrailer;
	}
}
