using System;
using System.IO;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Builds the exception reported when a file cannot be opened, from a message and the original
	/// exception.
	/// </summary>
	internal delegate Exception FileOpenErrorHandler(string message, Exception e);

	/// <summary>
	/// Opens the source and target files of the file encryptor.
	/// </summary>
	internal static class FileHelper
	{
		internal static Stream OpenRead(string file)
		{
			return new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Opens the file; an I/O or access failure is reported as the exception the handler builds.
		/// </summary>
		internal static Stream OpenStream(string file, FileMode mode, FileAccess access, FileShare share,
			FileOpenErrorHandler createError)
		{
			try
			{
				return new FileStream(file, mode, access, share);
			}
			catch (Exception e)
			{
				if (!(e is IOException) && !(e is UnauthorizedAccessException))
					throw;
				throw createError(String.Format("Unable to open file '{0}'. {1}", file, e.Message), e);
			}
		}
	}
}
