/*
 * Builds one USTAR header per entry from the given metadata and writes its 512 bytes to the output
 * stream of the base writer. Paths are turned into '/'-separated, normalized names first, and the
 * user and group names are derived from the numeric ids.
 */
using System;
using System.IO;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	/// <summary>
	/// This class provides methods and properties to write Tar archives to stream using sequential
	/// access.
	/// </summary>
	internal class TarWriter : TarWriterBase
	{
		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="TarWriter"/> class.
		/// </summary>
		/// <param name="stream">The stream to be used for writing.</param>
		/// <param name="encoding">Archive encoding page.</param>
		public TarWriter(Stream stream, int encoding)
			: base(stream, encoding)
		{
		}
		#endregion // Public Methods

		#region Protected Methods

		/// <summary>
		/// Writes an entry header to the stream.
		/// </summary>
		internal override void ComposeHeader(string fileName, DateTime modificationTime, long size, int userId,
					int groupId, int mode, char typeFlag)
		{
			TarArchiveHeader header = new TarArchiveHeader(m_Encoding);

			// Replace backslashes of Windows by slash of Linux and clean incorrect references like for instance a/b/../c.
			fileName = fileName.Replace('\\', '/');
			// This runs after the backslash replacement, because '/' is the only separator it is
			// given.
			fileName = FileSystemPath.NormalizePath(fileName, new char[] { '/' }, true, OptionValue.Auto, OptionValue.Auto);


			// The setter throws a ZipException if the normalized name is longer than 100
			// characters, since this writer produces no long-name entries.
			header.FileName = fileName;
			header.LastModification = modificationTime;
			header.SizeInBytes = size;
			header.UserId = userId;
			// The user name is the id written in octal, so id 1000 gives "1750", and the group
			// name is built the same way.
			header.UserName = Convert.ToString(userId, 8); // Octal represention
			header.GroupId = groupId;
			header.GroupName = Convert.ToString(groupId, 8);
			header.Mode = mode;
			header.TypeFlag = typeFlag;


			// Write the header to the stream.
			if (!ArchiverCommon.WriteToStream(header.GetHeaderValue(), 0, header.HeaderSize, OutStream))
				throw new ZipException("Failed to compress file '{0}'.");
		}
		#endregion // Protected Methods
	}
}
