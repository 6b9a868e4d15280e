// Stands in for the PPMd (variant I, revision 1) model the PPMd engine drives and that no part holds: SharpCompress's
// PpmdStream does the work. The engine writes and reads the two-byte ZIP PPMd header itself.
using System.IO;
using SharpCompress.Compressors.PPMd;

namespace ComponentPro.Compression
{
	/// <summary>The model's memory: its size in megabytes, set before a stream is coded.</summary>
	internal static class PpmdMemory
	{
		internal static int memorySize;

		/// <summary>Allocates the model memory (size in megabytes).</summary>
		public static void Allocate(int megabytes) { memorySize = megabytes; }

		/// <summary>Frees the model memory.</summary>
		public static void Free() { memorySize = 0; PpmdCoder.Reset(); }
	}

	/// <summary>The PPMd coder. It codes whole streams: input is gathered until the last buffer.</summary>
	internal static class PpmdCoder
	{
		private static int modelOrder;
		private static MemoryStream pending = new MemoryStream();
		private static int entryPoint;

		internal static void Reset() { pending = new MemoryStream(); }

		/// <summary>Starts encoding.</summary>
		public static void StartEncoding(PpmdRestorationMethod restorationMethod, int order) { modelOrder = order; pending = new MemoryStream(); }

		/// <summary>Starts decoding.</summary>
		public static void StartDecoding(int order, PpmdRestorationMethod restorationMethod) { modelOrder = order; pending = new MemoryStream(); entryPoint = 1; }

		/// <summary>Encodes input into output; the stream is coded when the last buffer arrives.</summary>
		public static void Encode(Stream output, Stream input, bool isLast)
		{
			input.CopyTo(pending);
			if (!isLast) return;
			using (var encoder = new PpmdStream(new PpmdProperties(PpmdMemory.memorySize << 20, modelOrder), output, true))
			{
				pending.Position = 0;
				pending.CopyTo(encoder);
			}
			pending = new MemoryStream();
		}

		/// <summary>Ends encoding (the end mark is written when the stream is closed).</summary>
		public static void EndEncoding(Stream output) { }

		/// <summary>Decodes input into output; the stream is decoded when the last buffer arrives.</summary>
		public static void Decode(Stream output, Stream input, bool isLast)
		{
			input.CopyTo(pending);
			if (!isLast) return;
			pending.Position = 0;
			using (var decoder = new PpmdStream(new PpmdProperties(PpmdMemory.memorySize << 20, modelOrder), pending, false))
				decoder.CopyTo(output);
			pending = new MemoryStream();
			entryPoint = 0;
		}

		/// <summary>Zero once the end of the coded stream has been reached.</summary>
		public static int get_EntryPoint() { return entryPoint; }
	}
}
