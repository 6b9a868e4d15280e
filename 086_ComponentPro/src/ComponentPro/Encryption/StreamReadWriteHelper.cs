/*
 * An extension that keeps calling Read until readCount bytes have arrived or a read returns 0, and
 * returns the total, so short reads never end a copy early.
 */
using System.IO;

namespace ComponentPro.Encryption
{
	static class StreamReadWriteHelper
	{
		public static int ReadAll (this Stream sourceStream, byte[] buffer, int offset, int readCount)
		{
			int totalBytesRead = 0;
			int bytesRead;
			do {
				bytesRead = sourceStream.Read (buffer, offset + totalBytesRead, readCount - totalBytesRead);
				totalBytesRead += bytesRead;
			} while (bytesRead != 0 && totalBytesRead != readCount);
			return totalBytesRead;
		}
	}
}
