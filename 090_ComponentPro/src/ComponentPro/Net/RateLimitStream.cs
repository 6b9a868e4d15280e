using System;
using System.IO;
using System.Threading;

namespace ComponentPro.Net
{
    /// <summary>
    /// Wraps a stream and limits read and write throughput separately. Data is moved in fixed
    /// chunks, and each chunk waits for its scheduled time slot. A rate of 0 means no limit.
    /// </summary>
    internal class RateLimitStream : Stream
    {
        private enum RateType
        {
            Read,
            Write
        }

        /// <summary>
        /// Times are held as tick milliseconds multiplied by this factor, so that an interval keeps
        /// its fractional part in integer math.
        /// </summary>
        private const long TimeScale = 0xFFFFFFFFL;

        private readonly Stream _baseStream;
        private int _maxReadRate;
        private int _maxWriteRate;
        private int _writeChunk;
        private int _readChunk;
		private long _readInterval;
		private long _writeInterval;
        private long _nextReadTime;
        private long _nextWriteTime;
        private bool _readEof;

        internal RateLimitStream(Stream baseStream)
        {
            _baseStream = baseStream;
        }

		/// <summary>
		/// Picks the smallest power of two, starting at min, that is at least a quarter of the
		/// input, capped at max. For example, 20480 B/s gives a quarter of 5120, so the chunk is
		/// 8192.
		/// </summary>
		private static int CalculateChunkSize(long interval, int min, int max)
        {
            if (interval > Int32.MaxValue)
                return max;

            interval /= 4;
            for (int chunk = min; chunk < max; chunk *= 2)
            {
                if (chunk < interval)
                    continue;

                return chunk;
            }

            return max;
        }

        protected override void Dispose(bool disposing)
        {
            // Closing this wrapper also closes the wrapped stream.
            base.Dispose(disposing);
            if (disposing)
                _baseStream.Close();
        }

        public override bool CanRead
        {
            get { return _baseStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _baseStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _baseStream.CanWrite; }
        }

        public override void Flush()
        {
            _baseStream.Flush();
        }

        public override long Length
        {
            get { return _baseStream.Length; }
        }

        private long GetNextInterval(RateType rateType)
        {
            long nextInterval;

            if (rateType == RateType.Read)
                nextInterval = _nextReadTime;
            else
                nextInterval = _nextWriteTime;

            // Zero means throttling is off, so the call returns at once.
            if (nextInterval == 0)
                return 0;

            long now;
            while (true)
            {
                // TickCount wraps after about 24.8 days; the scaled times wrap with it in long
                // arithmetic, so the wait stays right across the wrap (within a millisecond).
                now = Environment.TickCount * TimeScale;
                long wait = nextInterval - now;

                if (wait <= 0)
                    break;

                // Sleeps one millisecond less than the remaining time and then checks the clock
                // again, so the loop does not overshoot the deadline.
                int waitms = Math.Max((int)(wait / TimeScale) - 1, 0);
                Thread.Sleep(waitms);
            }

            return now;
        }

        public int MaximumReadKilobytesPerSecond
        {
            get { return _maxReadRate; }
            set { SetMaximumRate(value, RateType.Read); }
        }

        public int MaximumWriteKilobytesPerSecond
        {
            get { return _maxWriteRate; }
            set { SetMaximumRate(value, RateType.Write); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Once the wrapped stream has returned 0, every later read returns 0 without touching
            // it again.
            if (_readEof || count == 0)
                return 0;

            // Handle unthrottled reads
            if (_maxReadRate == 0)
            {
                int readCount = _baseStream.Read(buffer, offset, count);
                if (readCount == 0)
                    _readEof = true;
                return readCount;
            }

            // Handle throttled reads...the tricky part is that we may receive
            // much fewer bytes than requested (sockets!)...so a single chunk
            // is read per call and whatever arrived is returned.
            int totalBytes = 0;
            while (count > 0)
            {
                // Wait until the read interval deadline has passed and retrieve
                // the current time
                long ticks = GetNextInterval(RateType.Read);

                // Calculate our read count
                int readSize = Math.Min(count, _readChunk);

                // Invoke a single Read of readSize from the stream
                int subreadCount = _baseStream.Read(buffer, offset, readSize);

                // Advance our buffer to the start of the region we want filled
                // subsequent iterations (using modified args)
                offset += subreadCount;

                // We will need to read (hopefully) count-subreadCount not on
                // this pass, so we can decrease count by subreadCount (note
                // that if subreadCount is zero this will exit the throttling
                // loop as we assume the stream is empty)
                count -= subreadCount;

                // totalBytes accumulates the amount of data we have read into
                // the stream...it could take some time for it to happen!
                totalBytes += subreadCount;

                if (subreadCount == 0)
                {
                    _readEof = true;
                    return totalBytes;
                }

                // Examine and possibly modify the next read interval
                FixInterval(subreadCount, _readChunk, ticks, RateType.Read);

                // Return what arrived instead of waiting for more, which may never come
                break;
            }

            // Return the total of bytes read into the buffer from the start
            // when this function was called
            return totalBytes;
        }

        /// <summary>
        /// Moves the schedule forward in proportion to the bytes actually moved. A short read of
        /// half a chunk advances the deadline by half an interval.
        /// </summary>
        private void FixInterval(int count, int totalMaxChunk, long ticks, RateType rateType)
        {
            long next;
            long interval;

            if (rateType == RateType.Read)
            {
                next = _nextReadTime;
                interval = _readInterval;
            }
            else
            {
                next = _nextWriteTime;
                interval = _writeInterval;
            }

            if (interval == 0)
                return;

            // calculate the next read or write estimated finish time
            interval = interval * count / totalMaxChunk;
            next += interval;
            // The lag is measured in milliseconds. A positive lag means the transfer is running
            // behind its schedule.
            long lag = (ticks - next) / TimeScale;

            // Restart the schedule when it has fallen more than 500 ms behind
            if (lag > 500)
                next = ticks + interval;

            if (rateType == RateType.Read)
                _nextReadTime = next;
            else
                _nextWriteTime = next;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            _baseStream.SetLength(value);
        }

        private void SetMaximumRate(int value, RateType rateType)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");

            // Int32.MaxValue is treated the same as 0, meaning unlimited, and the chunk size goes
            // back to 64 KB.
            if (value == 0 || value == Int32.MaxValue)
            {
                if (rateType == RateType.Read)
                {
                    _maxReadRate = 0;
                    _nextReadTime = 0;
                    _readInterval = 0;
                    _readChunk = 64*1024;
                }
                else
                {
                    _maxWriteRate = 0;
                    _nextWriteTime = 0;
                    _writeInterval = 0;
                    _writeChunk = 64 * 1024;
                }
                
                return;
            }

            if (rateType == RateType.Read)
            {
                _maxReadRate = value;
                // Example: 20 KB/s gives 20480 B/s and an 8192-byte chunk. The interval is then
                // 400 ms times TimeScale, so two and a half chunks go out each second.
                long bytesPerSecond = value * 1024;
                _readChunk = CalculateChunkSize(bytesPerSecond, 512, 64 * 1024);
                _readInterval = 1000 * _readChunk * TimeScale / bytesPerSecond;
                // The first chunk is allowed immediately, and after that the pace is measured from
                // this moment.
                _nextReadTime = Environment.TickCount * TimeScale;
            }
            else
            {
                _maxWriteRate = value;
                long bytesPerSecond = value * 1024;
                _writeChunk = CalculateChunkSize(bytesPerSecond, 512, 64 * 1024);
                _writeInterval = 1000 * _writeChunk * TimeScale / bytesPerSecond;
                _nextWriteTime = Environment.TickCount * TimeScale;
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count == 0)
                return;

            // Handle unthrottled writes
            if (_maxWriteRate == 0)
            {
                _baseStream.Write(buffer, offset, count);
                return;
            }

            // Handle throttled writes...
            while (count > 0)
            {
                // Wait until the write interval deadline has passed and retrieve
                // the current time
                long ticks = GetNextInterval(RateType.Write);

                // Calculate our write count
                int writeSize = Math.Min(count, _writeChunk);

                // Invoke a single Write of writeSize to the stream
                _baseStream.Write(buffer, offset, writeSize);

                // Advance our buffer to the next region to write these
                // subsequent iterations
                offset += writeSize;

                // We decrease the total amount we need to write this time
                count -= writeSize;

                // Examine and possibly modify the next write interval
                FixInterval(writeSize, _writeChunk, ticks, RateType.Write);
            }
        }

        public override long Position
        {
            get { return _baseStream.Position; }
            set { _baseStream.Position = value; }
        }

    }
}
