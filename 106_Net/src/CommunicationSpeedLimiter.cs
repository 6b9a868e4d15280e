/*
 * Throttles reads and writes on a SecureShellChannel to a kilobytes-per-second cap, with one limit
 * per direction. Setting a cap picks a chunk size and the time one chunk may take. Read and Write
 * then move data in chunks, calling Sleep before each chunk to wait for the planned time and
 * UpdateNextTime after it to push that time forward by the chunk's share of the interval. Times
 * are Environment.TickCount milliseconds multiplied by UInt32.MaxValue and held in longs, so
 * fractions of a millisecond survive the division. A cap of zero skips all of this and calls the
 * channel directly.
 */
using System;
using ComponentPro.Net;

internal class CommunicationSpeedLimiter
{
    private readonly SecureShellChannel inner;

    int maximumReadKilobytesPerSecond;
    int maximumWriteKilobytesPerSecond;

    int intermediateReadBufferSize;
    int intermediateWriteBufferSize;

    /// <summary>
    /// Time one full chunk is allowed to take, in the scaled unit; zero when the direction is
    /// unlimited.
    /// </summary>
    long timeInterval4Read;
    long timeInterval4Write;

    /// <summary>
    /// Earliest scaled tick at which the next chunk may move; zero means no throttling.
    /// </summary>
    long nextReadTime;
    long nextWriteTime;
    /// <summary>
    /// Set once Receive returns zero, so every later Read returns zero without touching the
    /// channel.
    /// </summary>
    bool inputIsEnded;

    public CommunicationSpeedLimiter(SecureShellChannel inner)
    {
        this.inner = inner;
    }

    /// <summary>
    /// Returns the first power-of-two multiple of minimum that reaches a quarter of target, capped
    /// at maximum, which gives about four chunks a second. For 65536 bytes/s the quarter is 16384,
    /// reached after 512, 1024, 2048, 4096 and 8192; for 1024 bytes/s the quarter is 256 and 512 is
    /// returned.
    /// </summary>
    int FindIdealBufferSize(long target, int minimum, int maximum)
    {
        if (target > Int32.MaxValue)
            return maximum;
        
        unchecked
        {
            target /= 4;
        }
        
        for (int i = minimum; i < maximum; i *= 2)
        {
            if (i >= target)
                return i;
        }

        return maximum;
    }

    /// <summary>
    /// Throttled reads keep going only while the channel reports Available data, so a call returns
    /// what has arrived instead of blocking for the full count.
    /// </summary>
    public int Read(byte[] buffer, int offset, int count)
    {
        if (inputIsEnded || count == 0)
            return 0;

        if (maximumReadKilobytesPerSecond == 0)
        {
            int result = inner.Receive(buffer, offset, count);
            if (result == 0)
                inputIsEnded = true;
            return result;
        }

        int total = 0;
        while (count > 0)
        {
            // Waits until the planned read time and keeps the time it woke at for UpdateNextTime.
            long sleepUntilTimeMs = Sleep(Direction.Read);
            int length = Math.Min(count, intermediateReadBufferSize);

            int chunkRead = inner.Receive(buffer, offset, length);
            offset += chunkRead;
            count -= chunkRead;
            total += chunkRead;

            if (chunkRead != 0)
            {
                UpdateNextTime(Direction.Read, sleepUntilTimeMs, chunkRead, intermediateReadBufferSize);
                if (inner.Available > 0) continue;
            }
            else
                inputIsEnded = true;

            break;
        }

        return total;
    }

    /// <summary>
    /// previousNextTime is the scaled time Sleep woke at; totalSent is how many bytes the chunk
    /// actually moved.
    /// </summary>
    void UpdateNextTime(Direction direction, long previousNextTime, int totalSent, int bufferLengthAfterProcessing)
    {
        long timeInterval, nextTime;
        switch (direction)
        {
            case Direction.Read:
                nextTime = nextReadTime;
                timeInterval = timeInterval4Read;
                break;

            case Direction.Write:
                nextTime = nextWriteTime;
                timeInterval = timeInterval4Write;
                break;

            default:
                return;
        }

        if (timeInterval == 0) return;
        // A short chunk costs only its share of the interval: 8192 bytes of a 16384-byte chunk
        // with a 250 ms interval adds 125 ms.
        timeInterval = (timeInterval * totalSent) / bufferLengthAfterProcessing;
        nextTime += timeInterval;
        // The difference is divided back to milliseconds before it is compared with 500, so after
        // an idle spell the schedule restarts from the wake time rather than letting a burst of
        // chunks through unthrottled.
        if ((previousNextTime - nextTime) / UInt32.MaxValue > 500)
        {
            // If we ever got 500 milliseconds behind our next planned time, we set the new next time to target:
            nextTime = previousNextTime + timeInterval;
        }

        switch (direction)
        {
            case Direction.Read:
                nextReadTime = nextTime;
                break;

            case Direction.Write:
                nextWriteTime = nextTime;
                break;
        }
    }

    /// <summary>
    /// Unlike Read, this loops until every byte of count has been handed to Send.
    /// </summary>
    public int Write(byte[] buffer, int offset, int count)
    {
        if (count == 0)
            return 0;

        if (maximumWriteKilobytesPerSecond == 0)
        {
            return inner.Send(buffer, offset, count);
        }

        int total = 0;

        while (count > 0)
        {
            long sleepUntilTimeMs = Sleep(Direction.Write);
            int length = Math.Min(count, intermediateWriteBufferSize);
            length = inner.Send(buffer, offset, length);
            total += length;
            offset += length;
            count -= length;
            UpdateNextTime(Direction.Write, sleepUntilTimeMs, length, intermediateWriteBufferSize);
        }

        return total;
    }

    void SetMaximumKilobytesPerSecond(int value, Direction direction)
    {
        if (value < 0)
            throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

        // Zero and Int32.MaxValue both mean unlimited and are stored as zero.
        switch (value)
        {
            case 0:
            case Int32.MaxValue:
                switch (direction)
                {
                    case Direction.Read:
                        maximumReadKilobytesPerSecond = 0;
                        nextReadTime = 0;
                        timeInterval4Read = 0;
                        intermediateReadBufferSize = 65536;
                        break;

                    case Direction.Write:
                        maximumWriteKilobytesPerSecond = 0;
                        nextWriteTime = 0;
                        timeInterval4Write = 0;
                        intermediateWriteBufferSize = 65536;
                        break;
                }
                break;

            default:
                switch (direction)
                {
                    case Direction.Read:
                        maximumReadKilobytesPerSecond = value;
                        long targetReadSpeed = value * 1024; // converted to bytes

                        intermediateReadBufferSize = FindIdealBufferSize(targetReadSpeed, 512, 65536);
                        // For 64 KB/s: 1000 * 16384 / 65536 = 250 ms per chunk, times
                        // UInt32.MaxValue.
                        timeInterval4Read = (1000 * intermediateReadBufferSize * UInt32.MaxValue) / targetReadSpeed;
                        // Starting at the current tick lets the first chunk go at once.
                        nextReadTime = Environment.TickCount * UInt32.MaxValue;
                        break;

                    case Direction.Write:
                        maximumWriteKilobytesPerSecond = value;
                        long targetWriteSpeed = value * 1024; // converted to bytes
                        intermediateWriteBufferSize = FindIdealBufferSize(targetWriteSpeed, 512, 65536);
                        timeInterval4Write = (1000 * intermediateWriteBufferSize * UInt32.MaxValue) / targetWriteSpeed;
                        nextWriteTime = Environment.TickCount * UInt32.MaxValue;
                        break;
                }
                break;
        }
    }

    long Sleep(Direction direction)
    {
        long nextTime;
        switch (direction)
        {
            case Direction.Read:
                nextTime = nextReadTime;
                break;

            case Direction.Write:
                nextTime = nextWriteTime;
                break;

            default:
                return 0;
        }

        // Zero means the direction is not throttled, so there is nothing to wait for.
        if (nextTime == 0) return 0;
        while (true)
        {
            var t = Environment.TickCount * UInt32.MaxValue;
            var timeout = nextTime - t;
            if (timeout <= 0) return t;

            // Sleeps one millisecond short of the gap and loops to check again, returning only
            // once the scaled clock has reached nextTime.
            ComponentPro.Thread.Sleep(Math.Max((int)(timeout / UInt32.MaxValue) - 1, 0));
        }
    }

    public SecureShellChannel Inner
    {
        get { return inner; }
    }

    public int MaximumReadKilobytesPerSecond
    {
        get
        {
            return maximumReadKilobytesPerSecond;
        }
        set
        {
            SetMaximumKilobytesPerSecond(value, Direction.Read);
        }
    }

    public int MaximumWriteKilobytesPerSecond
    {
        get
        {
            return maximumWriteKilobytesPerSecond;
        }
        set
        {
            SetMaximumKilobytesPerSecond(value, Direction.Write);
        }
    }

    private enum Direction
    {
        Read = 0,
        Write = 1,
    }
}
