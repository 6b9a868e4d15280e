/*
 * Throttles reads and writes of a wrapped stream to the kilobytes-per-second caps set through the
 * two Maximum properties, and passes every other member straight through. SetSpeed turns a cap
 * into a block size, a per-block time and a first allowed time. A throttled Read or Write then
 * loops block by block: SafeThrottle waits until the next allowed time, one block moves, and
 * AdjustTimers advances that time by the block's share of the budget. All times are milliseconds
 * since construction multiplied by uint.MaxValue, which is the unit CurrentTime returns.
 */
using System;
using System.IO;
using System.Threading;

namespace ComponentPro.Net
{
	/// <summary>
	/// A stream that allows clients to limit reading and writing speed of an underlying stream.
	/// </summary>
	class CircularStream : Stream
	{
		private enum StreamOperation
		{
			Read = 0,
			Write = 1,
		}

		private readonly Stream baseStream;

		/// <summary>
		/// Zero means unthrottled; SetSpeed also stores zero when given int.MaxValue.
		/// </summary>
		int maximum_read_kilobytes_per_second;
		public int MaximumReadKilobytesPerSecond
		{
			get { return maximum_read_kilobytes_per_second; }
			set { SetSpeed(value, StreamOperation.Read); }
		}

		int maximum_write_kilobytes_per_second;
		public int MaximumWriteKilobytesPerSecond
		{
			get { return maximum_write_kilobytes_per_second; }
			set { SetSpeed(value, StreamOperation.Write); }
		}

		/// <summary>
		/// Per-operation state: the block size in bytes, the scaled time one full block may take,
		/// and the scaled time before which the next block must not start.
		/// </summary>
		int desired_read_block_size;
		long estimated_read_block_time;
		long next_safe_read_time;
		long next_safe_write_time;
		int desired_write_block_size;
		long estimated_write_block_time;
		/// <summary>
		/// Set when the wrapped stream's Read returns 0; later Read calls then return 0 at once,
		/// while Write ignores it.
		/// </summary>
		bool closed;
		readonly int start_tick = Environment.TickCount;

		public CircularStream(Stream baseStream)
		{
			this.baseStream = baseStream;
		}

		public override bool CanRead
		{
			get { return baseStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return baseStream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return baseStream.CanWrite; }
		}

		public override void Flush()
		{
			baseStream.Flush();
		}

		public override long Length
		{
			get { return baseStream.Length; }
		}

		public override long Position
		{
			get
			{
				return baseStream.Position;
			}
			set
			{
				baseStream.Position = value;
			}
		}

		// Returns the first power of 2, starting at lowerLimit and doubling, that is not
		// less than a quarter of x. If no such value is below upperLimit, then it
		// returns upperLimit.
		//
		// Used to adapt block size to the desired speed.
		//
		// Example: "DoublesUntil(65, 512, 8192) = 512
		// Example: "DoublesUntil(65536, 512, 8192) = 8192
		// Example: "DoublesUntil(2097152, 512, 8192) = 8192
		private int DoublesUntil(long x, int lowerLimit, int upperLimit)
		{
			if (x > int.MaxValue)
				return upperLimit;
			// Targets a quarter of the byte rate, so one block takes about 250 ms; 65536 bytes per
			// second gives x = 16384 and a result of 16384.
			x /= 4;

			for (int result = lowerLimit; result < upperLimit; result *= 2)
				if (result >= x)
					return result;					
				
			return upperLimit;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			const StreamOperation op = StreamOperation.Read;

			if (closed || count == 0)
				return 0;

			if (maximum_read_kilobytes_per_second == 0)
			{
				int result = baseStream.Read(buffer, offset, count);
				if (result == 0)
					closed = true;
				return result;
			}

			int bytesRead = 0;
			// Unlike the unthrottled path, this loops until count is filled or the wrapped stream
			// ends.
			while (count > 0)
			{
				long cur = SafeThrottle(op);

				int requestedAmount = Math.Min(count, desired_read_block_size);
				int readResult = baseStream.Read(buffer, offset, requestedAmount);
				offset += readResult;
				count -= readResult;
				bytesRead += readResult;

				if (readResult == 0)
				{
					closed = true;
					return bytesRead; // Read until end of stream
				}

				AdjustTimers(op, cur, readResult, desired_read_block_size);
			}

			return bytesRead;
		}

		private void AdjustTimers(StreamOperation op, long cur, int actual, int requested)
		{
			long next;
			long estimated;

			switch (op)
			{
				case StreamOperation.Read:
					next = next_safe_read_time;
					estimated = estimated_read_block_time;
					break;
				case StreamOperation.Write:
					next = next_safe_write_time;
					estimated = estimated_write_block_time;
					break;
				default:
					return;
			}

			if (estimated == 0)
				return;

			// Charges only the share actually moved: with a 250 ms block time and 4096 of 16384
			// bytes read, next advances by 62.5 ms in scaled units.
			estimated = (estimated * actual) / requested;
			next += estimated;

			// Dividing by uint.MaxValue turns the scaled gap into milliseconds; without the reset,
			// a long stall would be followed by back-to-back blocks until next caught up.
			if (((cur - next) / uint.MaxValue) > 500) // We're more than 500 ms behind, so restart timing from now.
				next = cur + estimated;

			switch (op)
			{
				case StreamOperation.Read:
					next_safe_read_time = next;
					return;
				case StreamOperation.Write:
					next_safe_write_time = next;
					return;
			}
		}

		private void SetSpeed(int value, StreamOperation op)
		{
			if (value < 0)
				throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

			// Zero and int.MaxValue both switch throttling off for the operation and clear its
			// timers.
			if (value == 0 || value == int.MaxValue)
			{
				switch (op)
				{
					case StreamOperation.Read:
						maximum_read_kilobytes_per_second = 0;
						next_safe_read_time = 0;
						estimated_read_block_time = 0;
						desired_read_block_size = 65536;
						break;
					case StreamOperation.Write:
						maximum_write_kilobytes_per_second = 0;
						next_safe_write_time = 0;
						estimated_write_block_time = 0;
						desired_write_block_size = 65536;
						break;
				}
				return;
			}

			switch (op)
			{
				case StreamOperation.Read:
					maximum_read_kilobytes_per_second = value;
					// Example: a cap of 64 gives 65536 bytes per second, a 16384-byte block and
					// 1000 * 16384 / 65536 = 250 ms per block.
					long bytesPerSecond = value * 1024;
					desired_read_block_size = DoublesUntil(bytesPerSecond, 512, 65536);
					estimated_read_block_time = (1000 * desired_read_block_size * uint.MaxValue) / bytesPerSecond;
					next_safe_read_time = CurrentTime();
					return;

				case StreamOperation.Write:
					maximum_write_kilobytes_per_second = value;
					long bytesPerSecond2 = value * 1024;
					desired_write_block_size = DoublesUntil(bytesPerSecond2, 512, 65536);
					estimated_write_block_time = (1000 * desired_write_block_size * uint.MaxValue) / bytesPerSecond2;
					next_safe_write_time = CurrentTime();
					return;
			}
		}

		private long CurrentTime()
		{
			// The tick difference wraps instead of throwing, and is then scaled to the shared
			// unit.
			return unchecked(Environment.TickCount - start_tick) * uint.MaxValue;
		}

		private long SafeThrottle(StreamOperation operation)
		{
			long timer;
			switch (operation)
			{
				case StreamOperation.Read:
					timer = next_safe_read_time;
					break;
				case StreamOperation.Write:
					timer = next_safe_write_time;
					break;
				default:
					return 0;
			}

			// Zero means no allowed time is set, so there is nothing to wait for.
			if (timer == 0)
				return 0;

			// Spin to make sure we don't proceed too soon...
			long current;
			while (true)
			{
				current = CurrentTime();
				long difference = timer - current;

				if (difference <= 0)
					break;

				// Asks to sleep one millisecond less than the remaining wait, then re-checks;
				// under two milliseconds it passes 0 and keeps looping.
				ComponentPro.Thread.Sleep(Math.Max((int)(difference / uint.MaxValue) - 1, 0));
			}

			return current;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return baseStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			baseStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			const StreamOperation op = StreamOperation.Write;

			if (count == 0)
				return;

			if (maximum_write_kilobytes_per_second == 0)
			{
				baseStream.Write(buffer, offset, count);
				return;
			}

			while (count > 0)
			{
				long cur = SafeThrottle(op);

				// The full requested amount is counted as written, since Stream.Write reports no
				// partial count.
				int requestedAmount = Math.Min(count, desired_write_block_size);
				baseStream.Write(buffer, offset, requestedAmount);
				offset += requestedAmount;
				count -= requestedAmount;

				AdjustTimers(op, cur, requestedAmount, desired_write_block_size);
			}
		}
	}
}
