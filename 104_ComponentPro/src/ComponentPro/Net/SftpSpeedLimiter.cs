/*
 * Throttles reads and writes on a SecureShellChannel to set kilobyte-per-second limits, separately
 * for each direction. Setting a limit through the Maximum properties calls SetupSpeedLimiter,
 * which picks a chunk size and a time cost per chunk. Receive and Send then move at most one chunk
 * per pass. Before each pass GetSpeedLimitTicks sleeps until that chunk is allowed, and afterwards
 * SetSpeedLimitTicks pushes the allowed time forward by the share of the cost the bytes used.
 * Times are Environment.TickCount milliseconds multiplied by uint.MaxValue, a fixed-point scale
 * that keeps fractions of a millisecond in a long; a limit of 0 passes every call straight to the
 * channel.
 */
using System;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Threading;

namespace ComponentPro.Net
{
    internal class SftpSpeedLimiter
    {
        private readonly SecureShellChannel _socket;
        /// <summary>
        /// A value of 0 means no limit in that direction, which is also the state before any limit
        /// is set.
        /// </summary>
        private int _limitMaxKiloBytesPerSecondRead = 0;
        private int _limitMaxKiloBytesPerSecondWrite = 0;

        /// <summary>
        /// Selects which set of read or write fields the shared helpers use.
        /// </summary>
        enum ChannelType
        {
            Read, Write
        }

        /// <summary>
        /// Largest transfer per pass while limited; reset to 64 KiB when limiting is switched off.
        /// </summary>
        private int _MinimumChunkSizeRead;
        private int _MinimumChunkSizeWrite;
        /// <summary>
        /// Scaled time that one full chunk costs; 0 makes SetSpeedLimitTicks do nothing.
        /// </summary>
        private long _minimumTicksRead = 0L;
        private long _minimumTicksWrite = 0L;
        /// <summary>
        /// Scaled time at which the next chunk may go; 0 makes GetSpeedLimitTicks return at once.
        /// </summary>
        private long _tickAllowedNextSendRead = 0L;
        private long _tickAllowedNextSendWrite = 0L;
        /// <summary>
        /// Set once the channel returns 0 bytes; from then on Receive returns 0 without touching
        /// the channel.
        /// </summary>
        private Boolean EndOfFileRead = false;

        public SftpSpeedLimiter(SecureShellChannel socket)
        {
            _socket = socket;
        }

        /// <summary>
        /// Get reasonable chunk size
        /// </summary>
        private int GetOptimalChunkSize(long leftBytes, int minimumChunkSize, int maximumChunkSize)
        {
            // Picks the smallest power-of-two multiple of the minimum that reaches a quarter of
            // leftBytes, capped at the maximum: for 102400 the quarter is 25600, so 512 doubles up
            // to 32768. Anything above Int32.MaxValue gets the maximum at once.
            if (leftBytes > 0x7FFFFFFFL)
            {
                return maximumChunkSize;
            }

            leftBytes /= 4L;

            for (int chunkSize = minimumChunkSize; chunkSize < maximumChunkSize; chunkSize *= 2)
            {
                if (chunkSize >= leftBytes) return chunkSize;
            }

            return maximumChunkSize;
        }

        /// <summary>
        /// Read from secure shell channel
        /// </summary>
        public int Receive(byte[] buffer, int offset, int size)
        {
            // A zero size returns without a channel call, and after end of stream every call
            // returns 0.
            if (EndOfFileRead || size == 0)
            {
                return 0;
            }

            // Unlimited path: one channel read of the full size, recording end of stream when it
            // returns 0.
            if (_limitMaxKiloBytesPerSecondRead == 0)
            {
                int bytes = _socket.Receive(buffer, offset, size);
                if (bytes == 0)
                    EndOfFileRead = true;
                return bytes;
            }
            else
            {
                int bytes = 0;
                while (size > 0)
                {
                    // Blocks until the next chunk is allowed and returns the scaled current time
                    // that SetSpeedLimitTicks schedules from.
                    long tickNow = GetSpeedLimitTicks(ChannelType.Read);
                    int sizeToRead = Math.Min(size, _MinimumChunkSizeRead);

                    int bytesRead = _socket.Receive(buffer, offset, sizeToRead);
                    offset += bytesRead;
                    size -= bytesRead;
                    bytes += bytesRead;

                    if (bytesRead != 0)
                    {
                        SetSpeedLimitTicks(ChannelType.Read, tickNow, bytesRead, _MinimumChunkSizeRead);

                        // Stops once the channel has nothing buffered, so the caller is not held
                        // waiting for the full size; a partial count is a normal result.
                        if (_socket.Available == 0)
                        {
                            return bytes;
                        }
                    }
                    else
                    {
                        // End of stream: return what was read before it; later calls return 0.
                        EndOfFileRead = true;
                        return bytes;
                    }
                }

                return bytes;
            }
        }

        /// <summary>
        /// Advances the allowed time by the cost of the bytes moved: at 100 KB/s a 32768-byte chunk
        /// costs 320 ms, so 16384 bytes add 160 ms. Scheduling from the previous allowed time
        /// rather than from now lets short delays even out.
        /// </summary>
        private void SetSpeedLimitTicks(ChannelType type, long tickNow, int bytesSent, int dataChunk)
        {
            long tickAllowedNextSend;
            long minimumTicks;

            switch (type)
            {
                case ChannelType.Read:
                    tickAllowedNextSend = this._tickAllowedNextSendRead;
                    minimumTicks = this._minimumTicksRead;
                    break;

                case ChannelType.Write:
                    tickAllowedNextSend = this._tickAllowedNextSendWrite;
                    minimumTicks = this._minimumTicksWrite;
                    break;

                default:
                    return;
            }

            if (minimumTicks == 0L)
            {
                return;
            }

            minimumTicks = minimumTicks * bytesSent / dataChunk;
            tickAllowedNextSend += minimumTicks;

            // Dividing by the scale turns the gap back into milliseconds. When now is more than
            // 500 ms past the allowed time, the schedule restarts from now so saved-up time cannot
            // release a burst.
            if (((tickNow - tickAllowedNextSend) / 0xffffffffL) > 500L)
            {
                tickAllowedNextSend = tickNow + minimumTicks;
            }

            switch (type)
            {
                case ChannelType.Read:
                    this._tickAllowedNextSendRead = tickAllowedNextSend;
                    break;

                case ChannelType.Write:
                    this._tickAllowedNextSendWrite = tickAllowedNextSend;
                    break;
            }
        }

        /// <summary>
        /// Send data to secure shell channel
        /// </summary>
        public int Send(byte[] buffer, int offset, int size)
        {
            if (size == 0)
            {
                return 0;
            }

            // Unlimited path returns whatever the channel sends in one call.
            if (_limitMaxKiloBytesPerSecondWrite == 0)
            {
                return _socket.Send(buffer, offset, size);
            }
            else
            {
                int bytes = 0;
                // Limited path sends chunk by chunk until size reaches zero, waiting before each
                // chunk, and returns the sum of the counts the channel reported.
                while (size > 0)
                {
                    long tickNow = this.GetSpeedLimitTicks(ChannelType.Write);

                    int sizeToWrite = Math.Min(size, _MinimumChunkSizeWrite);
                    sizeToWrite = _socket.Send(buffer, offset, sizeToWrite);

                    bytes += sizeToWrite;
                    offset += sizeToWrite;
                    size -= sizeToWrite;

                    SetSpeedLimitTicks(ChannelType.Write, tickNow, sizeToWrite, _MinimumChunkSizeWrite);
                }

                return bytes;
            }
        }

        /// <summary>
        /// Applies a new limit to one direction: a negative value throws, 0 or Int32.MaxValue
        /// switch limiting off, and anything else computes the chunk size and the per-chunk cost.
        /// </summary>
        void SetupSpeedLimiter(int newMaxSpeed, ChannelType type)
        {
            int minimumChunkSize;

            if (newMaxSpeed < 0)
            {
                throw new ArgumentOutOfRangeException("value", newMaxSpeed, "Argument is out of range of valid values.");
            }

            switch (newMaxSpeed)
            {
                case 0:     // No limiter
                case 0x7fffffff:
                    {
                        switch (type)
                        {
                            case ChannelType.Read:
                                _limitMaxKiloBytesPerSecondRead = 0;
                                this._tickAllowedNextSendRead = 0L;
                                this._minimumTicksRead = 0L;
                                _MinimumChunkSizeRead = 0x10000;
                                break;

                            case ChannelType.Write:
                                _limitMaxKiloBytesPerSecondWrite = 0;
                                this._tickAllowedNextSendWrite = 0L;
                                this._minimumTicksWrite = 0L;
                                _MinimumChunkSizeWrite = 0x10000;
                                break;
                        }

                        return;
                    }
            }

            switch (type)
            {
                case ChannelType.Read:
                    _limitMaxKiloBytesPerSecondRead = newMaxSpeed;
                    // For example, 100 gives 102400 bytes per second, a 32768-byte chunk and a
                    // cost of 1000 × 32768 / 102400 = 320 ms per chunk in scaled units.
                    int bytesPerSecondRead = newMaxSpeed * 0x400;
                    minimumChunkSize = GetOptimalChunkSize(bytesPerSecondRead, 0x200, 0x10000);
                    this._MinimumChunkSizeRead = minimumChunkSize;
                    this._minimumTicksRead = ((long)(0x3e8 * minimumChunkSize)) * uint.MaxValue / bytesPerSecondRead;
                    // Starting the schedule at the current time lets the first chunk go without
                    // waiting.
                    this._tickAllowedNextSendRead = (long)Environment.TickCount * uint.MaxValue;
                    break;

                case ChannelType.Write:
                    _limitMaxKiloBytesPerSecondWrite = newMaxSpeed;
                    int bytesPerSecondWrite = newMaxSpeed * 0x400;
                    minimumChunkSize = this.GetOptimalChunkSize(bytesPerSecondWrite, 0x200, 0x10000);
                    this._MinimumChunkSizeWrite = minimumChunkSize;
                    this._minimumTicksWrite = ((long)(0x3e8 * minimumChunkSize)) * uint.MaxValue / bytesPerSecondWrite;
                    this._tickAllowedNextSendWrite = (long)Environment.TickCount * uint.MaxValue;
                    break;
            }
        }

        /// <summary>
        /// Returns 0 when limiting is off; otherwise it sleeps until the allowed time has come and
        /// returns the scaled current time.
        /// </summary>
        private long GetSpeedLimitTicks(ChannelType type)
        {
            long ticks;

            switch (type)
            {
                case ChannelType.Read:
                    ticks = this._tickAllowedNextSendRead;
                    break;

                case ChannelType.Write:
                    ticks = this._tickAllowedNextSendWrite;
                    break;

                default:
                    return 0L;
            }

            if (ticks == 0L)
            {
                return 0L;
            }

            long tickNow;

            while (true)
            {
                tickNow = Environment.TickCount * uint.MaxValue;
                long delay = ticks - tickNow;

                if (delay <= 0)
                {
                    break;
                }

                // Sleeps the remaining milliseconds minus one, then checks again, so the loop
                // wakes slightly early and finishes in short steps instead of overshooting.
                Thread.Sleep(Math.Max((int)(delay / uint.MaxValue) - 1, 0));
            }

            return tickNow;
        }

        /// <summary>
        /// The wrapped channel, for calls that go around the limiter.
        /// </summary>
        public SecureShellChannel Inner
        { get { return _socket; } }

        /// <summary>
        /// Reads 0 when unlimited, even after setting Int32.MaxValue; setting a value reconfigures
        /// the read direction.
        /// </summary>
        public int MaximumReadKilobytesPerSecond
        {
            get
            {
                return _limitMaxKiloBytesPerSecondRead;
            }
            set
            {
                SetupSpeedLimiter(value, ChannelType.Read);
            }
        }

        /// <summary>
        /// Write-direction counterpart of MaximumReadKilobytesPerSecond.
        /// </summary>
        public int MaximumWriteKilobytesPerSecond
        {
            get
            {
                return _limitMaxKiloBytesPerSecondWrite;
            }
            set
            {
                SetupSpeedLimiter(value, ChannelType.Write);
            }
        }
    }
}
