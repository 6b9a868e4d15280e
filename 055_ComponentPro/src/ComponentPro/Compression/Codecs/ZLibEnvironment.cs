// Stands in for the zlib stream (ZStream) that the deflate engine drives and that no part holds: the work is done by
// SharpZipLib's Deflater and Inflater (zlib framing, as the engine strips the two-byte header and the trailer itself).
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Keeps zlib's cursor model (next_in/avail_in, next_out/avail_out and running totals) as plain
	/// fields. Each Deflate or Inflate call feeds the pending input to the SharpZipLib codec, pulls
	/// as much output as fits, then advances the cursors.
	/// </summary>
	internal class ZLibEnvironment
	{
		private Deflater deflater;
		private Inflater inflater;
		private int level;
		private byte[] nextIn;
		private int nextInIndex;
		private int availIn;
		/// <summary>
		/// Set by every input setter and cleared once the input has been handed to a codec, so the
		/// same bytes are not given to it twice across calls.
		/// </summary>
		private bool inputPending;
		private byte[] nextOut;
		private int nextOutIndex;
		private int availOut;
		private long totalOut;
		private long totalIn;

		public void set_next_in(byte[] value) { nextIn = value; inputPending = true; }
		public void set_avail_in(int value) { availIn = value; inputPending = true; }
		public int get_avail_in() { return availIn; }
		public void set_next_in_index(int value) { nextInIndex = value; inputPending = true; }
		public int get_next_in_index() { return nextInIndex; }
		public void set_next_out(byte[] value) { nextOut = value; }
		public byte[] get_next_out() { return nextOut; }
		public void set_avail_out(int value) { availOut = value; }
		public int get_avail_out() { return availOut; }
		public void set_next_out_index(int value) { nextOutIndex = value; }
		public void set_total_out(long value) { totalOut = value; }
		public long get_total_out() { return totalOut; }
		public long get_total_in() { return totalIn; }

		/// <summary>The deflate state: null until deflateInit.</summary>
		public ZLibEnvironment get_dstate() { return deflater == null ? null : this; }
		public int get_level() { return level; }

		/// <summary>deflateInit(level).</summary>
		public int DeflateInit(int compressionLevel)
		{
			level = compressionLevel;
			// With noHeader false, the deflater writes the zlib header and the Adler-32 trailer
			// around the compressed data.
			deflater = new Deflater(compressionLevel, false);
			return ZlibConstants.Ok;
		}

		/// <summary>deflateReset.</summary>
		public int DeflateReset(ZLibEnvironment stream)
		{
			// Requires a prior DeflateInit. The stream argument is not used; this instance's
			// deflater is the one that gets reset.
			deflater.Reset();
			totalIn = totalOut = 0;
			return ZlibConstants.Ok;
		}

		/// <summary>deflateEnd.</summary>
		public int DeflateEnd()
		{
			deflater = null;
			return ZlibConstants.Ok;
		}

		/// <summary>inflateInit; negative window bits ask for raw deflate data without the zlib header.</summary>
		public int InflateInit() { return InflateInit(ZlibConstants.DefaultWindowBits); }

		public int InflateInit(int windowBits)
		{
			// Only the sign of windowBits is used: a negative value selects raw deflate (noHeader
			// true), and any other value selects the zlib format.
			inflater = new Inflater(windowBits < 0);
			totalIn = 0;
			return ZlibConstants.Ok;
		}

		/// <summary>inflateEnd.</summary>
		public int InflateEnd()
		{
			inflater = null;
			return ZlibConstants.Ok;
		}

		/// <summary>deflate(flush).</summary>
		public int Deflate(FlushType flush)
		{
			if (deflater == null) return ZlibConstants.StreamError;
			// All pending input is handed over at once and counted as consumed at once. For
			// example, 100 bytes at index 20 leave nextInIndex at 120, availIn at 0, and totalIn
			// 100 higher.
			if (inputPending && availIn > 0)
			{
				deflater.SetInput(nextIn, nextInIndex, availIn);
				totalIn += availIn;
				nextInIndex += availIn;
				availIn = 0;
			}
			inputPending = false;
			if (flush == FlushType.Finish) deflater.Finish();
			else if (flush != FlushType.NoFlush) deflater.Flush();
			while (availOut > 0)
			{
				int written = deflater.Deflate(nextOut, nextOutIndex, availOut);
				if (written == 0) break;
				nextOutIndex += written;
				availOut -= written;
				totalOut += written;
			}
			// With Finish, Ok means output space ran out before the stream was complete, so the
			// caller must supply more space and call again until StreamEnd.
			if (flush == FlushType.Finish)
				return deflater.IsFinished ? ZlibConstants.StreamEnd : ZlibConstants.Ok;
			// BufferError reports that the deflater still holds input it could not emit for lack
			// of output space.
			return deflater.IsNeedingInput ? ZlibConstants.Ok : ZlibConstants.BufferError;
		}

		/// <summary>inflate(flush).</summary>
		public int Inflate(FlushType flush)
		{
			if (inflater == null) return ZlibConstants.StreamError;
			// Input is only handed over once the inflater has used up its previous chunk.
			// Otherwise inputPending stays set and the hand-over is tried again on a later call.
			if (inputPending && availIn > 0 && inflater.IsNeedingInput)
			{
				inflater.SetInput(nextIn, nextInIndex, availIn);
				inputPending = false;
			}
			int startIndex = nextInIndex;
			int given = availIn;
			int produced = 0;
			try
			{
				while (availOut > 0 && !inflater.IsFinished)
				{
					int n = inflater.Inflate(nextOut, nextOutIndex, availOut);
					if (n == 0) break;
					nextOutIndex += n;
					availOut -= n;
					totalOut += n;
					produced += n;
				}
			}
			catch (ICSharpCode.SharpZipLib.SharpZipBaseException)
			{
				// Corrupt data returns DataError without updating the input cursors or totalIn.
				return ZlibConstants.DataError;
			}
			int remaining = inflater.RemainingInput;
			totalIn += availIn - remaining;
			// Consumption is read back from the inflater. For example, 100 bytes given at index 0
			// with 30 remaining leave nextInIndex at 70, availIn at 30, and totalIn 70 higher.
			nextInIndex = startIndex + (given - remaining);
			availIn = remaining;
			if (inflater.IsFinished) return ZlibConstants.StreamEnd;
			if (produced == 0) return ZlibConstants.BufferError;
			return ZlibConstants.Ok;
		}
	}
}
