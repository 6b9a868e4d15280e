/// <summary>
/// Reads a stream until the requested byte count arrives or input ends, and copies one stream into
/// another with a growing buffer.
/// </summary>
internal class StreamHelper
{
	internal static int ReadFully(System.IO.Stream stream, byte[] buffer, int offset, int count)
	{
		int total = 0;
		int read = 0;
		do {
			read = stream.Read(buffer, offset + total, count - total);
			total += read;
		}
		while (read != 0 && total != count);
		// A total below count means the stream ended first.
		return total;
	}

	internal static void CopyStream(System.IO.Stream source, System.IO.Stream destination)
	{
		byte[] buffer = new byte[256];
		while (true) {
			int read = source.Read(buffer, 0, buffer.Length);
			if (read == 0) return;
			destination.Write(buffer, 0, read);
			// Each full read doubles the buffer (256, 512, 1024, 2048, 4096 bytes), stopping at
			// 4096.
			if (read == buffer.Length && buffer.Length < 0x1000) {
				buffer = new byte[buffer.Length * 2];
			}
		}
	}
}
