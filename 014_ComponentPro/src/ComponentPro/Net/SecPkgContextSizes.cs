/*
 * Four 32-bit size fields kept in declared order by default sequential struct layout.
 */
using System;

namespace ComponentPro.Net
{
	internal struct SecPkgContextSizes
	{
		public Int32 MaxToken;

		public Int32 MaxSignature;

		public Int32 BlockSize;

		public Int32 SecurityTrailer;
	}
}
