using System;
using ComponentPro;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    class ThrottledSecureShellChannel
    {
        /// <summary>
        /// Fixed-point scale. Millisecond tick values are multiplied by this factor so that
        /// per-block intervals keep their fractional milliseconds.
        /// </summary>
        private const long MilliUnit = 4294967295L;
        private const int MinBufferSize = 512;
        private const int MaxBufferSize = 65536;

        private readonly SecureShellChannel inner;

        private enum TransferDirection : int
        {
            Read,
            Write,
        }

        private int readMilliseconds;
        private int writeMilliseconds;
        private int maxRead;
        private int maxWrite;
        private long nextRead;
        private long nextWrite;
        private long readStart;
        private long writeStart;
        private bool isEofRead;

        public ThrottledSecureShellChannel(SecureShellChannel inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Picks a power-of-two block size of about a quarter of a second's worth of bytes, limited
        /// to the range from min to max. For example, 100 KB/s is 102400 bytes, a quarter of that
        /// is 25600, and the result is 32768.
        /// </summary>
        private int ComputeBufferSize(long bufferBytes, int min, int max)
        {
            if (bufferBytes > int.MaxValue)
                return max;

            bufferBytes /= 4;

            for (int rc = min; rc < max; rc *= 2)
                if (rc >= bufferBytes)
                    return rc;

            // Bytes requested are greater than the maximum buffer size we use.
            return max;
        }

        /// <summary>
        /// After end of stream has been seen once, every later call returns 0 without touching the
        /// inner channel.
        /// </summary>
        public int Receive(byte[] buffer, int offset, int size)
        {
            // Edge case for handling additional calls to receive after we got EOF, or a zero length.
            if (isEofRead || size == 0)
                return 0;

            // If we do not throttle at all, return directly.
            if (readMilliseconds == 0)
            {
                int rcount = inner.Receive(buffer, offset, size);

                // when we get EOF, set the flag.
                if (rcount == 0)
                    isEofRead = true;

                return rcount;
            }
            else
            {
                int total = 0;

                while (size > 0)
                {
                    // ensure correct timing based on historical input rate
                    // wait if the next slot has not arrived
                    long tick = GetNextSendTime(TransferDirection.Read);

                    // Each throttled read is at most one block, so the delay added per step stays
                    // at one block's time slot.
                    int count = Math.Min(size, maxRead);
                    int rcount = inner.Receive(buffer, offset, count);

                    offset += rcount;
                    size -= rcount;
                    total += rcount;

                    // we may not receive all requested bytes.
                    // return if we did receive all or received EOF.
                    if (rcount == 0)
                    {
                        // When we get EOF, set the flag.
                        isEofRead = true;
                        break;
                    }

                    // The next slot is advanced in proportion to the bytes actually received, so a
                    // short read costs a smaller part of the interval.
                    UpdateRate(TransferDirection.Read, tick, rcount, maxRead);

                    // exhausted any incoming data, quit trying to read
                    if (inner.Available == 0)
                        break;
                }

                return total;
            }
        }

        /// <summary>
        /// Moves the next allowed start time forward by interval × processed / max. For example, at
        /// 100 KB/s the interval for a full 32768-byte block is 320 ms, so reading 16384 bytes adds
        /// 160 ms.
        /// </summary>
        private void UpdateRate(TransferDirection dir, long currTick, int processedBytes, int maxBytes)
        {
            long nextTick, interval;

            switch (dir)
            {
                case TransferDirection.Read:
                    nextTick = this.readStart;
                    interval = this.nextRead;
                    break;
                case TransferDirection.Write:
                    nextTick = this.writeStart;
                    interval = this.nextWrite;
                    break;
                default:
                    return;
            }

            if (interval == 0)
                return;

            interval = interval * processedBytes / maxBytes;

            nextTick += interval;

            // Do not let a long idle period build up a burst allowance:
            long tickDelay = (currTick - nextTick) / MilliUnit;
            // If the schedule is more than 500 ms behind the clock, it is reset to start from now,
            // so an idle period cannot be used later as a burst.
            if (tickDelay > 500) // more than 0.5 second behind
                nextTick = currTick + interval;

            switch (dir)
            {
                case TransferDirection.Read:
                    this.readStart = nextTick;
                    break;
                case TransferDirection.Write:
                    this.writeStart = nextTick;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike Receive, this keeps sending until every requested byte has been passed to the
        /// inner channel.
        /// </summary>
        public int Send(byte[] buffer, int offset, int count)
        {
            if (count == 0)
                return 0;

            if (writeMilliseconds == 0)
                return inner.Send(buffer, offset, count);

            int total = 0;

            while (count > 0)
            {
                // ensure correct timing based on historical input rate
                // wait if the next slot has not arrived
                long tick = GetNextSendTime(TransferDirection.Write);

                long rcount = Math.Min(count, maxWrite);

                rcount = inner.Send(buffer, offset, (int)rcount);
                total += (int)rcount;
                offset += (int)rcount;
                count -= (int)rcount;

                UpdateRate(TransferDirection.Write, tick, (int)rcount, maxWrite);
            }

            return total;
        }

        private void SetMaximumSpeed(int value, TransferDirection dir)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

            // Both 0 and int.MaxValue turn throttling off in that direction and restore the full
            // block size. A negative value throws.
            switch (value)
            {
                case 0:
                case int.MaxValue:
                    switch (dir)
                    {
                        case TransferDirection.Read:
                            this.readMilliseconds = 0;
                            this.nextRead = 0;
                            this.readStart = 0;
                            this.maxRead = MaxBufferSize;
                            return;
                        case TransferDirection.Write:
                            this.writeMilliseconds = 0;
                            this.nextWrite = 0;
                            this.writeStart = 0;
                            this.maxWrite = MaxBufferSize;
                            return;
                    }
                    break;

                default:
                    switch (dir)
                    {
                        case TransferDirection.Read:
                            this.readMilliseconds = value;

                            // calculate I/O ticks and buffer size for speed limit
                            long bufLong = (value * 1024);
                            this.maxRead = ComputeBufferSize(bufLong, MinBufferSize, MaxBufferSize);
                            // This is the time slot for one full block, in scaled ticks. For
                            // example, at 100 KB/s with a 32768-byte block, 1000 × 32768 / 102400
                            // gives 320 ms.
                            this.nextRead = 1000 * this.maxRead * MilliUnit / bufLong;
                            this.readStart = Environment.TickCount * MilliUnit;
                            return;

                        case TransferDirection.Write:
                            this.writeMilliseconds = value;

                            // calculate I/O ticks and buffer size for speed limit
                            bufLong = (value * 1024);
                            this.maxWrite = ComputeBufferSize(bufLong, MinBufferSize, MaxBufferSize);
                            this.nextWrite = 1000 * this.maxWrite * MilliUnit / bufLong;
                            this.writeStart = Environment.TickCount * MilliUnit;
                            return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sleeps until the next slot for this direction and returns the current scaled tick. It
        /// returns 0 at once when no start time is set.
        /// </summary>
        private long GetNextSendTime(TransferDirection dir)
        {
            long interval;

            switch (dir)
            {
                case TransferDirection.Read:
                    interval = this.readStart;
                    break;
                case TransferDirection.Write:
                    interval = this.writeStart;
                    break;
                default:
                    return 0;
            }

            if (interval == 0)
                return 0;

            // Signed difference since tick counter may wrap around...
            long currTick;
            while (true)
            {
                currTick = Environment.TickCount * MilliUnit;
                long nextTick = interval - currTick;
                // The difference is compared as a signed value so that the wait is driven by the
                // difference rather than by absolute tick values.
                if (nextTick <= 0)
                    break;
                // Sleeps one millisecond less than the remaining time and then checks again, so
                // the loop does not oversleep the slot.
                int wait = Math.Max((int)(nextTick / MilliUnit) - 1, 0);
                System.Threading.Thread.Sleep(wait);
            }

            return currTick;
        }

        /// <summary>
        /// Gets the inner SecureShellChannel object.
        /// </summary>
        public SecureShellChannel Inner
        {
            get
            {
                return this.inner;
            }
        }

        /// <summary>
        /// Limit the maximum read throughput in kilobytes per second.
        /// </summary>
        public int MaximumReadKilobytesPerSecond
        {
            // The field keeps the limit in kilobytes per second, despite its name. A value of 0
            // means no limit.
            get { return this.readMilliseconds; }
            set { SetMaximumSpeed(value, TransferDirection.Read); }
        }

        /// <summary>
        /// Limit the maximum write speed in kilobytes per second.
        /// </summary>
        public int MaximumWriteKilobytesPerSecond
        {
            get { return this.writeMilliseconds; }
            set { SetMaximumSpeed(value, TransferDirection.Write); }
        }
    }
}
