using System;
using System.Collections;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a comparer object that compares and sorts SftpFileInfo objects based on a specified SftpFileComparerType.
	/// </summary>
	public class SftpFileComparer : IComparer
	{
		// private fields
		private readonly SftpFileComparerType comparerType;
		private readonly c_GJA sortOrder;

		/// <summary>
		/// Initializes a new instance of the <see cref="SftpFileComparer"/> class that compares objects by name.
		/// </summary>
		public SftpFileComparer()
			: this(SftpFileComparerType.Name)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SftpFileComparer"/> class according to the specified comparer type.
		/// </summary>
		/// <param name="comparerType">A SftpFileComparerType value that specifies what comparison to use when sorting the objects.</param>
		public SftpFileComparer(SftpFileComparerType comparerType)
			: this(comparerType, c_GJA.A)
		{
		}

		internal SftpFileComparer(SftpFileComparerType comparerType, c_GJA sortOrder)
		{
			this.comparerType = comparerType;
			this.sortOrder = sortOrder;
		}

		/// <summary>
		/// Compares two objects.
		/// </summary>
		/// <param name="x">The object compared.</param>
		/// <param name="y">The object compared.</param>
		/// <returns>If x is less than y, it returns a value less than zero. If x equals to y, it returns zero. If x is
		/// greater than y, it returns a value greater than zero.</returns>
		public int Compare(object x, object y)
		{
			SftpFileInfo first = null, second = null;

			// The sort order only swaps the operands, so the B order reverses every comparison
			// below without changing it.
			switch (sortOrder)
			{
				case c_GJA.A:
					first = x as SftpFileInfo;
					second = y as SftpFileInfo;
					break;

				case c_GJA.B:
					first = y as SftpFileInfo;
					second = x as SftpFileInfo;
					break;

				default:
					throw new InvalidOperationException(string.Format("Unsupported SortOrder type '{0}'.", sortOrder));
			}

			// A null or non-SftpFileInfo argument is rejected rather than sorted; after a swap the
			// message names x or y by position, not by the caller's argument.
			if (first == null) {
				throw new ArgumentException("x is null or not an SftpFileInfo object.");
			}

			if (second == null) {
				throw new ArgumentException("y is null or not an SftpFileInfo object.");
			}

			switch (comparerType)
			{
				case SftpFileComparerType.Size:
					return first.Length.CompareTo(second.Length);

				case SftpFileComparerType.DateCreated:
					return first.CreationTime.CompareTo(second.CreationTime);

				case SftpFileComparerType.DateModified:
					return first.LastWriteTime.CompareTo(second.LastWriteTime);

				case SftpFileComparerType.DateAccessed:
					return first.LastAccessTime.CompareTo(second.LastAccessTime);

				case SftpFileComparerType.Name:
					// Name compares with the current culture through string.CompareTo, so listing
					// order can vary by culture.
					return first.Name.CompareTo(second.Name);

				case SftpFileComparerType.FileType:
					return first.FileType.CompareTo(second.FileType);

				// An undefined comparer type is only detected when Compare is called, not at
				// construction.
				default:
					throw new InvalidOperationException(string.Format("Unsupported FtpItem comparison type '{0}'.", comparerType));
			}
		}
	}
}
