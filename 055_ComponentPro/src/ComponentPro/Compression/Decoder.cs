using System;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.GZip;

namespace ComponentPro.Compression
{
	/// <summary>
	/// The algorithm a <see cref="Decoder"/> undoes.
	/// </summary>
	internal enum CompressionAlgorithmType
	{
		/// <summary>Inflates a gzip container (RFC 1952): header, deflate data, CRC-32 and size trailer.</summary>
		Inflater = 0
	}

	/// <summary>
	/// Reads the uncompressed data of a whole gzip container from its start. The inflating, the header parsing and the
	/// CRC-32 and size checks of the trailer are handed to SharpZipLib's GZipInputStream.
	/// </summary>
	internal class Decoder : IDisposable
	{
		readonly GZipInputStream m_input;

		public Decoder(Stream stream, CompressionAlgorithmType algorithm, bool leaveOpen)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			m_input = new GZipInputStream(stream);
			m_input.IsStreamOwner = !leaveOpen;
		}

		/// <summary>
		/// Reads up to count uncompressed bytes; 0 at the end of the data. A damaged container throws a ZipException.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			try
			{
				return m_input.Read(buffer, offset, count);
			}
			catch (SharpZipBaseException x)
			{
				throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.DecompressionFailed, x);
			}
		}

		public void Dispose()
		{
			m_input.Dispose();
		}
	}
}
