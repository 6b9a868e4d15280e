namespace ComponentPro.Net
{
	using System;
	using ComponentPro.IO;

	/// <summary>
	/// Represents a collection of <see cref="FtpFileInfo"/> objects.
	/// </summary>
	public class FtpFileInfoCollection : FileInfoCollection<FtpFileInfo>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfoCollection"/> class.
		/// </summary>
		public FtpFileInfoCollection()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfoCollection"/> class using
		/// the specified raw lines from an FTP session.
		/// </summary>
		/// <param name="rawList">The raw lines.</param>
		/// <exception cref="ArgumentNullException">
		///  <paramref name="rawList"/> is <see langword="null" />.
		/// </exception>
		public FtpFileInfoCollection(string[] rawList)
			: this(rawList, FtpListingCommand.List)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfoCollection"/> class using
		/// the specified raw lines from an FTP session.
		/// </summary>
		/// <param name="rawList">The raw lines.</param>
		/// <param name="listingType">The listing command used.</param>
		/// <exception cref="ArgumentNullException">
		///  <paramref name="rawList"/> is <see langword="null" />.
		/// </exception>
		public FtpFileInfoCollection(string[] rawList, FtpListingCommand listingType)
			: this()
		{
			// Lines are fed one by one to the converter, which decides what ends up in this
			// collection; the argument is checked first so nothing is added on null.
			if (rawList == null)
				throw new ArgumentNullException("rawList");
			FtpLineConverter conv = new FtpLineConverter(this, listingType);
			for (int i = 0; i < rawList.Length; i++)
				conv.RawLine(rawList[i]);
		}
	}
}
