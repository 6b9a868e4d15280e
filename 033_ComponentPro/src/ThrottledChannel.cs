/*
 * Wraps an SshChannel and caps its read and write throughput separately, by moving data in blocks
 * and sleeping until each block's scheduled start. Setting ReadLimit or WriteLimit picks a block
 * size and a per-block interval. Read and Write then call WaitForSlot before each block and
 * UpdateNextTime after it. Times are Environment.TickCount milliseconds multiplied by
 * uint.MaxValue, which keeps fractions of a millisecond in integer math. With a limit of 0, calls
 * pass straight to the inner channel.
 */
using System;
using System.Threading;

internal class ThrottledChannel
{
    const int MaxReadBlockSize = 64 * 1024;
    const int MaxWriteBlockSize = 64 * 1024;
    const int MinBlockSize = 512;

    readonly SshChannel _inner;
    /// <summary>
    /// Limits are in units of 1024 bytes per second, and 0 means unlimited.
    /// </summary>
    int _readLimit;
    int _writeLimit;
    long _readInterval;
    long _writeInterval;
    /// <summary>
    /// Scaled time before which the next block may not start; 0 turns waiting off.
    /// </summary>
    long _nextReadTime;
    long _nextWriteTime;
    int _readBlockSize;
    int _writeBlockSize;
    bool _endOfStream;

    private enum Direction
    {
        Read,
        Write
    }

    public SshChannel InnerChannel
    {
        get { return _inner; }
    }

    public int ReadLimit
    {
        get { return _readLimit; }
        set { SetLimit(value, Direction.Read); }
    }

    public int WriteLimit
    {
        get { return _writeLimit; }
        set { SetLimit(value, Direction.Write); }
    }

    /// <summary>
    /// Returns the smallest power of two from min upward that is at least a quarter of
    /// bytesPerSecond, capped at max. For example, 100 KB/s is 102400 bytes/s; a quarter is 25600,
    /// and doubling from 512 stops at 32768.
    /// </summary>
    int GetBlockSize(long bytesPerSecond, int min, int max)
    {
        if (bytesPerSecond > int.MaxValue)
            return max;

        bytesPerSecond /= 4;
        for (int c = min; c < max; c *= 2)
        {
            if (c >= bytesPerSecond)
                return c;
        }
        return max;
    }

    /// <summary>
    /// Negative values throw, and 0 or int.MaxValue both reset to unlimited. For 100 KB/s, a
    /// 32768-byte block at 102400 bytes/s takes 320 ms, so the interval becomes 320 times
    /// uint.MaxValue. The schedule starts at the current tick, so the first block does not wait.
    /// </summary>
    void SetLimit(int value, Direction direction)
    {
        if (value < 0)
            throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

        long c;
        // set to unlimited
        if (value == 0 || value == int.MaxValue)
        {
            switch (direction)
            {
                case Direction.Read:
                    _readLimit = 0;
                    _nextReadTime = 0;
                    _readInterval = 0;
                    _readBlockSize = 64 * 1024;
                    break;
                case Direction.Write:
                    _writeLimit = 0;
                    _nextWriteTime = 0;
                    _writeInterval = 0;
                    _writeBlockSize = 64 * 1024;
                    break;
            }
            return;
        }

        switch (direction)
        {
            case Direction.Read:
                _readLimit = value;
                c = value * 1024L;
                _readBlockSize = GetBlockSize(c, MinBlockSize, 64 * 1024);
                _readInterval = 1000 * _readBlockSize * (long)uint.MaxValue / c;
                _nextReadTime = Environment.TickCount * (long)uint.MaxValue;
                break;
            case Direction.Write:
                _writeLimit = value;
                c = value * 1024L;
                _writeBlockSize = GetBlockSize(c, MinBlockSize, 64 * 1024);
                _writeInterval = 1000 * _writeBlockSize * (long)uint.MaxValue / c;
                _nextWriteTime = Environment.TickCount * (long)uint.MaxValue;
                break;
        }
    }

    /// <summary>
    /// Sleeps until the direction's scheduled time and returns the scaled current time, or returns
    /// 0 at once when no schedule is set.
    /// </summary>
    long WaitForSlot(Direction direction)
    {
        long c;
        switch (direction)
        {
            case Direction.Read:
                c = _nextReadTime;
                break;
            case Direction.Write:
                c = _nextWriteTime;
                break;
            default:
                return 0;
        }
        if (c == 0)
            return 0;

        while (true)
        {
            long now = Environment.TickCount * (long)uint.MaxValue;
            long remaining = c - now;
            if (remaining <= 0)
                return now;

            // Sleeps one whole millisecond less than remains, and Sleep(0) once under two remain,
            // so the loop rechecks the clock instead of oversleeping.
            int sleep = Math.Max((int)(remaining / uint.MaxValue) - 1, 0);
            Thread.Sleep(sleep);
        }
    }

    /// <summary>
    /// Advances the schedule by the interval prorated to the bytes moved: 8192 bytes against a
    /// 32768-byte block at 320 ms adds 80 ms. If the schedule is still over 500 ms behind now, it
    /// restarts from now plus that amount, so idle time cannot build up a burst allowance.
    /// </summary>
    void UpdateNextTime(Direction direction, long now, int bytes, int blockSize)
    {
        long c, d;
        switch (direction)
        {
            case Direction.Read:
                c = _nextReadTime;
                d = _readInterval;
                break;
            case Direction.Write:
                c = _nextWriteTime;
                d = _writeInterval;
                break;
            default:
                return;
        }
        if (d == 0)
            return;

        d = d * bytes / blockSize;
        c += d;
        long lag = (now - c) / uint.MaxValue;
        if (lag > 500)
            c = now + d;

        switch (direction)
        {
            case Direction.Read:
                _nextReadTime = c;
                break;
            case Direction.Write:
                _nextWriteTime = c;
                break;
        }
    }
    #region Constructors

    public ThrottledChannel(SshChannel inner)
    {
        _inner = inner;
    }

    #endregion

    public int Read(byte[] buffer, int offset, int count)
    {
        if (_endOfStream || count == 0)
            return 0;

        int c;
        if (_readLimit == 0)
        {
            c = _inner.Read(buffer, offset, count);
            //Limit = 0 means we don't have limit.
            if (c == 0)
            {
                //End of read stream
                _endOfStream = true;
            }
            return c;
        }

        int total = 0;
        // Each pass waits for its slot and reads at most one block. The loop stops once the inner
        // channel reports nothing Available, so a call can return fewer than count bytes instead
        // of blocking for more.
        while (count > 0)
        {
            long now = WaitForSlot(Direction.Read);
            int toRead = Math.Min(count, _readBlockSize);
            int read = _inner.Read(buffer, offset, toRead);
            offset += read;
            count -= read;
            total += read;

            // end of read stream
            if (read == 0)
            {
                _endOfStream = true;
                break;
            }

            UpdateNextTime(Direction.Read, now, read, _readBlockSize);

            if (_inner.Available == 0)
                break;
        }
        return total;
    }

    public int Write(byte[] buffer, int offset, int count)
    {
        if (count == 0)
            return 0;

        if (_writeLimit == 0)
            return _inner.Write(buffer, offset, count);

        int total = 0;
        // Unlike Read, this loop keeps going until count reaches zero, and it charges the schedule
        // only for the bytes the inner Write reports.
        while (count > 0)
        {
            long now = WaitForSlot(Direction.Write);

            int chunk = Math.Min(count, _writeBlockSize);
            chunk = _inner.Write(buffer, offset, chunk);
            total += chunk;
            offset += chunk;
            count -= chunk;

            UpdateNextTime(Direction.Write, now, chunk, _writeBlockSize);
        }
        return total;
    }

    public void Close()
    {
        _inner.Close();
    }
}
