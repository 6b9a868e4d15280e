/*
 * Argument guards that throw the standard argument exceptions with messages from ResourcesX.
 */
using System;
using System.IO;

namespace ComponentPro
{
	internal static class Require
	{
		public static void NotNullAndNotEmpty(string value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
			if (value.Length == 0)
				throw new ArgumentException(ResourcesX.ArgumentCannotBeEmpty, name);
		}

		/// <summary>
		/// index must be zero or more, while length may also be -1, so -1 passes and -2 throws.
		/// </summary>
		public static void IndexAndLengthWithMinus1(long index, string indexName,
			long length, string lengthName)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException(indexName, index, ResourcesX.ArgumentOutOfRange);
			if (length < -1)
				throw new ArgumentOutOfRangeException(lengthName, length, ResourcesX.ArgumentOutOfRange);
		}

		public static void SeekOriginAndOffset(SeekOrigin origin, long offset, string paramName)
		{
			// Begin and Current reject negative offsets. End accepts any offset, and other origin
			// values pass unchecked.
			switch (origin)
			{
				case SeekOrigin.Begin:
				case SeekOrigin.Current:
					if (offset < 0)
						throw new ArgumentOutOfRangeException("offset", offset, ResourcesX.ArgumentOutOfRange);
					break;
				case SeekOrigin.End:
					break;
			}
		}
	}
}
