/*
 * Defines what every compression engine provides: Compress is called once per input chunk, there
 * are two forms of Decompress, and Dispose ends the engine. Decompressed data is not handed back
 * through return values. Subclasses push each block they produce through
 * OnDecompressedBufferReadyEvent, which forwards it to the subscribed handler along with the file
 * item and progress flag stored at construction.
 */
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	internal abstract class CompressionEngine
	{
		public ProgressFileItem fileItem;
		
		public bool fileProgressReporting;

		private DecompressedBufferReadyHandler decompressedBufferReady;

		public abstract bool Compress(
			uint crc32,
			long sourceSizeInBytes, 
			bool lastBuffer, 
			byte[] sourceBuffer, 
			ref long destinationSizeInBytes, 
			ref byte[] destinationBuffer);

		public abstract bool Decompress(
			long position,
			int sourceSizeInBytes, 
			bool useFixedDestinationSize, 
			byte[] sourceBuffer, 
			out long destinationSizeInBytes);

		public abstract bool Decompress(
			long position,
			int sourceSizeInBytes, 
			ref byte[] sourceBuffer, 
			out long destinationSizeInBytes,
			out bool outputBufferSizeModified);

		public abstract void Dispose();

		protected CompressionEngine(ProgressFileItem fileItem, bool fileProgressReporting)
		{
			this.fileItem = fileItem;
			this.fileProgressReporting = fileProgressReporting;
		}		

		#region Event: OnDecompressedBufferReady

		public event DecompressedBufferReadyHandler OnDecompressedBufferReady
		{
			add
			{
				decompressedBufferReady += value;
			}
			remove
			{
				decompressedBufferReady -= value;
			}
		}

		/// <summary>
		/// The handler is called without a null check, so one must be subscribed before any
		/// Decompress call, or this throws NullReferenceException. Callers pass the output position
		/// as decompressedSizeInBytes and the block's byte count as the third argument.
		/// </summary>
		protected void OnDecompressedBufferReadyEvent(
			byte[] decompressedBuffer, 
			long decompressedSizeInBytes, 
			int unconsumedSizeInInputBufferInBytes,
			out bool abort)
		{
			this.decompressedBufferReady(
				fileItem,
				fileProgressReporting,
				this, 
				decompressedBuffer, 
				decompressedSizeInBytes,
				unconsumedSizeInInputBufferInBytes,
				out abort);
		}

		#endregion

		public delegate void DecompressedBufferReadyHandler(
			ProgressFileItem fileItem,
			bool fileProgressReporting,
			CompressionEngine engine, 
			byte[] decompressedBuffer, 
			long decompressedSizeInBytes, 
			int unconsumedSizeInInputBufferInBytes, 
			out bool abort);
	}
}
