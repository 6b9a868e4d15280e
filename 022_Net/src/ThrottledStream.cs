/*
 * Wraps a stream and caps read and write speed in kilobytes per second, passing everything else
 * straight to the inner stream. SetSpeed picks a block size and the time one block may take,
 * WaitForSlot sleeps until the next scheduled start, and AdvanceSchedule pushes that start forward
 * by the share of a block actually moved. Times are Environment.TickCount milliseconds multiplied
 * by TimeScale, so fractions of a millisecond survive integer division. A speed of 0 turns
 * throttling off for that direction.
 */
using System;
using System.IO;
using System.Threading;

internal class ThrottledStream : StreamBase, IDisposable
{
    private const int DefaultReadBlockSize = 65536;
    private const int DefaultWriteBlockSize = 65536;
    private const int MinBlockSize = 512;
    /// <summary>
    /// Fixed-point factor for scheduled times: a value of n * TimeScale means n milliseconds.
    /// </summary>
    private const long TimeScale = 4294967295L;

    private readonly Stream _inner;
    private int _maxReadSpeed;
    private int _maxWriteSpeed;
    private long _readBlockDuration;
    private long _writeBlockDuration;
    private long _nextReadTime;
    private long _nextWriteTime;
    private int _readBlockSize;
    private int _writeBlockSize;
    /// <summary>
    /// Set once the inner stream returns 0 from Read; later reads return 0 without calling it.
    /// </summary>
    private bool _endOfStream;

    public int MaxReadSpeed
    {
        get { return _maxReadSpeed; }
        set { SetSpeed(value, Direction.Read); }
    }

    public int MaxWriteSpeed
    {
        get { return _maxWriteSpeed; }
        set { SetSpeed(value, Direction.Write); }
    }

    /// <summary>
    /// Picks the smallest power-of-two size from minSize that covers a quarter second of traffic,
    /// capped at maxSize. At 100 KB/s, or 102400 bytes, a quarter second is 25600 bytes, so 32768
    /// is chosen.
    /// </summary>
    private int GetBlockSize(long bytesPerSecond, int minSize, int maxSize)
    {
        if (bytesPerSecond > int.MaxValue)
        {
            return maxSize;
        }

        bytesPerSecond /= 4;
        for (int size = minSize; size < maxSize; size *= 2)
        {
            if (size >= bytesPerSecond)
            {
                return size;
            }
        }

        return maxSize;
    }

    private void SetSpeed(int kilobytesPerSecond, Direction direction)
    {
        long bytesPerSecond;
        // 0 and int.MaxValue both mean unlimited: speed, schedule and duration are zeroed and the
        // default block size is restored.
        if (kilobytesPerSecond == 0 || kilobytesPerSecond == int.MaxValue)
        {
            switch (direction)
            {
                case Direction.Read:
                    _maxReadSpeed = 0;
                    _nextReadTime = 0;
                    _readBlockDuration = 0;
                    _readBlockSize = DefaultReadBlockSize;
                    return;
                case Direction.Write:
                    _maxWriteSpeed = 0;
                    _nextWriteTime = 0;
                    _writeBlockDuration = 0;
                    _writeBlockSize = DefaultWriteBlockSize;
                    return;
            }

            return;
        }

        switch (direction)
        {
            case Direction.Read:
                _maxReadSpeed = kilobytesPerSecond;
                bytesPerSecond = kilobytesPerSecond * 1024;
                _readBlockSize = GetBlockSize(bytesPerSecond, MinBlockSize, DefaultReadBlockSize);
                // Duration of one full block in scaled time. At 100 KB/s a 32768-byte block takes
                // 1000 * 32768 / 102400 = 320 ms, and the schedule starts at the current tick.
                _readBlockDuration = 1000 * _readBlockSize * TimeScale / bytesPerSecond;
                _nextReadTime = Environment.TickCount * TimeScale;
                return;
            case Direction.Write:
                _maxWriteSpeed = kilobytesPerSecond;
                bytesPerSecond = kilobytesPerSecond * 1024;
                _writeBlockSize = GetBlockSize(bytesPerSecond, MinBlockSize, DefaultWriteBlockSize);
                _writeBlockDuration = 1000 * _writeBlockSize * TimeScale / bytesPerSecond;
                _nextWriteTime = Environment.TickCount * TimeScale;
                return;
        }
    }

    private long WaitForSlot(Direction direction)
    {
        long nextTime;
        switch (direction)
        {
            case Direction.Read:
                nextTime = _nextReadTime;
                break;
            case Direction.Write:
                nextTime = _nextWriteTime;
                break;
            default:
                return 0;
        }

        // A zero schedule means the direction is unthrottled, so no wait happens and 0 is returned
        // as the start time.
        if (nextTime == 0)
        {
            return 0;
        }

        while (true)
        {
            long now = Environment.TickCount * TimeScale;
            long remaining = nextTime - now;
            if (remaining <= 0)
            {
                return now;
            }

            // Sleeps one millisecond less than the whole milliseconds remaining and then rechecks,
            // so the wake-up lands just before the slot. For example, 10.5 ms remaining sleeps 9
            // ms.
            int delay = Math.Max((int)(remaining / TimeScale) - 1, 0);
            Thread.Sleep(delay);
        }
    }

    private void AdvanceSchedule(Direction direction, long startTime, int bytesTransferred, int blockSize)
    {
        long nextTime;
        long duration;
        switch (direction)
        {
            case Direction.Read:
                nextTime = _nextReadTime;
                duration = _readBlockDuration;
                break;
            case Direction.Write:
                nextTime = _nextWriteTime;
                duration = _writeBlockDuration;
                break;
            default:
                return;
        }

        if (duration == 0)
        {
            return;
        }

        // Charges only the share of a block actually moved: 8192 bytes of a 32768-byte, 320 ms
        // block add 80 ms.
        duration = duration * bytesTransferred / blockSize;
        nextTime += duration;
        long lag = (startTime - nextTime) / TimeScale;
        // If the schedule has fallen more than 500 ms behind the start time, it restarts from that
        // start time, so idle time is not saved up as a burst.
        if (lag > 500)
        {
            nextTime = startTime + duration;
        }

        switch (direction)
        {
            case Direction.Read:
                _nextReadTime = nextTime;
                return;
            case Direction.Write:
                _nextWriteTime = nextTime;
                return;
        }
    }

    public ThrottledStream(Stream inner)
    {
        _inner = inner;
    }

    public override bool CanRead
    {
        get { return _inner.CanRead; }
    }

    public override bool CanSeek
    {
        get { return _inner.CanSeek; }
    }

    public override bool CanWrite
    {
        get { return _inner.CanWrite; }
    }

    public override long Length
    {
        get { return _inner.Length; }
    }

    public override long Position
    {
        get { return _inner.Position; }
        set { _inner.Position = value; }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        long position = _inner.Seek(offset, origin);
        return position;
    }

    public override void SetLength(long value)
    {
        _inner.SetLength(value);
    }

    public override void Flush()
    {
        _inner.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // A count of 0 returns 0 without touching the inner stream, and so does any read after the
        // end was seen.
        if (_endOfStream || count == 0)
        {
            return 0;
        }

        if (_maxReadSpeed == 0)
        {
            int read = _inner.Read(buffer, offset, count);
            if (read == 0)
            {
                _endOfStream = true;
            }

            return read;
        }

        int total = 0;
        // When throttled, one chunk is read per call and whatever arrived is returned, so a
        // short reply does not wait for bytes that may never come.
        while (count > 0)
        {
            long startTime = WaitForSlot(Direction.Read);
            int chunk = Math.Min(count, _readBlockSize);
            int read = _inner.Read(buffer, offset, chunk);
            offset += read;
            count -= read;
            total += read;
            if (read == 0)
            {
                _endOfStream = true;
                break;
            }

            AdvanceSchedule(Direction.Read, startTime, read, _readBlockSize);
            break;
        }

        return total;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (count == 0)
        {
            return;
        }

        if (_maxWriteSpeed == 0)
        {
            _inner.Write(buffer, offset, count);
            return;
        }

        // Writes are split into block-size chunks, and each chunk waits for its slot. 100000 bytes
        // with 32768-byte blocks go as three full chunks and one of 1696.
        while (count > 0)
        {
            long startTime = WaitForSlot(Direction.Write);
            int chunk = Math.Min(count, _writeBlockSize);
            _inner.Write(buffer, offset, chunk);
            offset += chunk;
            count -= chunk;
            AdvanceSchedule(Direction.Write, startTime, chunk, _writeBlockSize);
        }
    }

    protected override void OnClose()
    {
        // The base close runs first, then the inner stream is closed, so closing this wrapper also
        // closes the wrapped stream.
        base.OnClose();
        _inner.Close();
    }

    private enum Direction
    {
        Read,
        Write
    }
}
