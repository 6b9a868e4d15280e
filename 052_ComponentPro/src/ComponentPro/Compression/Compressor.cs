/*
 * Builds a new engine for a CompressionMethod and passes along the init mode, level and progress
 * settings. A method it does not recognise raises a ZipException with UnknownCompressionMethod
 * status.
 */
using ComponentPro.Compression;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Compression
{
	internal class Compressor
	{
		static public CompressionEngine CreateCompressionEngine(
			CompressionMethod compressionMethod, 
			byte compressionLevel, 
			InitializationMode initMode, 
			bool useRAWDeflate, 
			ProgressFileItem fileItem,
			bool fileProgressReporting)
		{
			switch (compressionMethod)
			{
				case CompressionMethod.None:
					// The uncompressed engine takes neither an init mode nor a level.
					return new UncompressedEngine(
						fileItem,
						fileProgressReporting);

				case CompressionMethod.Deflate:
					// useRAWDeflate is used only here; the other engines never receive it.
					return new DeflateEngine(
						initMode, 
						compressionLevel, 
						useRAWDeflate, 
						fileItem,
						fileProgressReporting);

				case CompressionMethod.BZIP2:
					return new BZip2Engine(
						initMode,
						compressionLevel,
						fileItem,
						fileProgressReporting);

				case CompressionMethod.PPMd:
					return new PPMdEngine(
						initMode,
						compressionLevel,
						fileItem,
						fileProgressReporting);

				default:
					throw new ZipException(
						"Unknown compression method.",
						ZipExceptionStatus.UnknownCompressionMethod);
			}
		}

	}
}
