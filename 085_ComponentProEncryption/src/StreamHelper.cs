/*
 * Fills the requested range by repeating Read, since one Read may return fewer bytes; the result
 * is below count only if the stream ends first.
 */
using System.IO;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Contains stream related utility functions.
	/// </summary>
	internal class StreamHelper
	{
		internal static int ReadStream(Stream stream, byte[] buff,
			int offset, int count)
		{
			int totalBytesRead = 0;
			int bytesRead;

			do
			{
				bytesRead = stream.Read(buff, offset + totalBytesRead,
					count - totalBytesRead);

				totalBytesRead += bytesRead;
			} while (bytesRead != 0 && totalBytesRead != count);

			return totalBytesRead;
		}
	}
}
