using System;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Encapsulation of a stream (which is most likely streams <see cref="NetworkStream"/> or <see cref="SslStream"/>)
    /// which allows to limit speed independently for read and write operations.
    /// </summary>
    class SpeedLimitStream : c_QKC, IDisposable
    {
        private enum Direction
        {
            Download,
            Upload,
        }

        private const int MaxReadChunkSize = 65536;
        private const int MaxWriteChunkSize = 65536;

        // Minimum number of bytes in one chunk when speed is being limited.
        private const int MinChunkSize = 512;

        private readonly Stream innerStream;

        // Speed limits in KB/s (download, upload); 0 means no limit.
        private int downloadLimit;
        private int uploadLimit;

        // Time (in units of 4294967295 per millisecond) that one chunk
        // of data takes at the limited speed.
        private long downloadChunkDuration;
        private long uploadChunkDuration;

        // Time (in the same units) at which the next operation may start.
        private long downloadNextTick;
        private long uploadNextTick;

        // Number of bytes in one chunk (download, upload). A whole buffer
        // is split into these chunks to transfer one by one.
        private int downloadChunkSize;
        private int uploadChunkSize;

        // Set once the underlying stream has reached its end;
        // further reads then return 0 without touching the stream.
        private bool endOfStream;

        public int DownloadLimit
        {
            get
            {
                return downloadLimit;
            }
            set
            {
                SetLimit(value, SpeedLimitStream.Direction.Download);
            }
        }

        public int UploadLimit
        {
            get
            {
                return uploadLimit;
            }
            set
            {
                SetLimit(value, SpeedLimitStream.Direction.Upload);
            }
        }

        /// <summary>
        /// Picks the smallest power of two from minSize on that is at least a quarter second's
        /// worth of bytes, capped at maxSize. For example, 100 KB/s = 102400 B/s, a quarter is
        /// 25600, giving 32768.
        /// </summary>
        private int CalculateChunkSize(long bytesPerSecond, int minSize, int maxSize)
        {
            if (bytesPerSecond > Int32.MaxValue)
            {
                return maxSize;
            }

            // The quarter second keeps each pause short so throughput stays smooth.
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

        private void SetLimit(int limit, SpeedLimitStream.Direction direction)
        {
            // A limit of 0 or int.MaxValue removes the limit. NextTick 0 then makes WaitForSlot
            // return at once.
            if (limit == 0 || limit == Int32.MaxValue)
            {
                switch (direction)
                {
                    case SpeedLimitStream.Direction.Download:
                        downloadLimit = 0;
                        downloadNextTick = 0;
                        downloadChunkDuration = 0;
                        downloadChunkSize = 65536;
                        break;
                    case SpeedLimitStream.Direction.Upload:
                        uploadLimit = 0;
                        uploadNextTick = 0;
                        uploadChunkDuration = 0;
                        uploadChunkSize = 65536;
                        break;
                    default:
                        break;
                }
                return;
            }

            switch (direction)
            {
                case SpeedLimitStream.Direction.Download:
                    {
                        downloadLimit = limit;
                        // This multiply is done in int, so a limit above about 2 million KB/s
                        // overflows before it is widened to long.
                        long bytesPerSecond = limit * 1024;
                        downloadChunkSize = CalculateChunkSize(bytesPerSecond, SpeedLimitStream.MinChunkSize, SpeedLimitStream.MaxReadChunkSize);
                        // The time one full chunk takes. For example, 32768 bytes at 102400 B/s is
                        // 320 ms, that is 320*0xffffffff units.
                        downloadChunkDuration = 1000L * downloadChunkSize * 0xffffffff / bytesPerSecond;
                        downloadNextTick = Environment.TickCount * 0xffffffffL;
                    }
                    break;
                case SpeedLimitStream.Direction.Upload:
                    {
                        uploadLimit = limit;
                        long bytesPerSecond = limit * 1024;
                        // Upload also uses the read maximum. Both maximums are 65536.
                        uploadChunkSize = CalculateChunkSize(bytesPerSecond, SpeedLimitStream.MinChunkSize, SpeedLimitStream.MaxReadChunkSize);
                        uploadChunkDuration = 1000L * uploadChunkSize * 0xffffffff / bytesPerSecond;
                        uploadNextTick = Environment.TickCount * 0xffffffffL;
                    }
                    break;
                default:
                    break;
            }
        }

        private long WaitForSlot(SpeedLimitStream.Direction direction)
        {
            long nextTick;
            switch (direction)
            {
                case SpeedLimitStream.Direction.Download:
                    nextTick = downloadNextTick;
                    break;
                case SpeedLimitStream.Direction.Upload:
                    nextTick = uploadNextTick;
                    break;
                default:
                    return 0;
            }

            // A nextTick of 0 means there is no limit. The return value of 0 is passed to
            // UpdateNextTick as startTick.
            if (nextTick == 0)
            {
                return 0;
            }

            while (true)
            {
                long now = Environment.TickCount * 0xffffffffL;
                long remaining = nextTick - now;
                if (remaining <= 0)
                {
                    return now;
                }

                // Sleeps one millisecond less than the whole remaining time and then checks again,
                // so the slot is not overshot.
                int sleep = Math.Max((int)(remaining / 0xffffffff) - 1, 0);
                System.Threading.Thread.Sleep(sleep);
            }
        }

        private void UpdateNextTick(SpeedLimitStream.Direction direction, long startTick, int bytes, int chunkSize)
        {
            long nextTick, duration;
            switch (direction)
            {
                case SpeedLimitStream.Direction.Download:
                    nextTick = downloadNextTick;
                    duration = downloadChunkDuration;
                    break;
                case SpeedLimitStream.Direction.Upload:
                    nextTick = uploadNextTick;
                    duration = uploadChunkDuration;
                    break;
                default:
                    return;
            }

            if (duration == 0)
            {
                return;
            }

            // A partial chunk is charged in proportion. For example, 16384 of 32768 bytes costs
            // half a duration.
            duration = duration * bytes / chunkSize;
            nextTick += duration;

            // It is useless to make calculations more precise
            // since other operations (in other threads) may happen
            // during the time ticks worth.
            // Also impossible/hard to do this precise enough.

            long lag = (startTick - nextTick) / 0xffffffff;
            // After a pause of more than 500 ms, the unused time is not banked. Otherwise a long
            // pause would allow a burst far above the limit.
            if (lag > 500)
            {
                // A too long pause is detected and
                // we implicate that previous operations
                // when speed was being limited did not happen.
                nextTick = startTick + duration;
            }

            switch (direction)
            {
                case SpeedLimitStream.Direction.Download:
                    downloadNextTick = nextTick;
                    break;
                case SpeedLimitStream.Direction.Upload:
                    uploadNextTick = nextTick;
                    break;
                default:
                    break;
            }
        }

        public SpeedLimitStream(Stream stream)
        {
            innerStream = stream;
        }

        public override bool CanRead
        {
            get
            {
                return innerStream.CanRead;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return innerStream.CanSeek;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return innerStream.CanWrite;
            }
        }

        public override long Length
        {
            get
            {
                return innerStream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return innerStream.Position;
            }
            set
            {
                innerStream.Position = value;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            long position = innerStream.Seek(offset, origin);
            return position;
        }

        public override void SetLength(long value)
        {
            innerStream.SetLength(value);
        }

        public override void Flush()
        {
            innerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // endOfStream is never reset, so once the end is reached every later read returns 0.
            if (endOfStream || count == 0)
            {
                return 0;
            }

            if (downloadLimit == 0)
            {
                // If there is no speed limit then we just pass the request
                // to the underlying stream and return results from it.
                int read = innerStream.Read(buffer, offset, count);
                if (read == 0)
                {
                    endOfStream = true;
                }
                return read;
            }

            int total = 0;
            // Read in chunks so that the speed can be limited between them.
            while (count > 0)
            {
                long start = WaitForSlot(SpeedLimitStream.Direction.Download);

                int size = Math.Min(count, downloadChunkSize);

                int read = innerStream.Read(buffer, offset, size);
                offset += read;
                count -= read;
                total += read;

                // The bytes already read are still returned. Only the next call returns 0.
                if (read == 0)
                {
                    endOfStream = true;
                    break;
                }

                // Charges only the bytes actually read, since a short read can return fewer than
                // size.
                UpdateNextTick(SpeedLimitStream.Direction.Download, start, read, downloadChunkSize);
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

            if (uploadLimit == 0)
            {
                innerStream.Write(buffer, offset, count);
                return;
            }

            while (count > 0)
            {
                // Flow must be calculated in a loop since flow is being limited
                // during sending of the request.
                long start = WaitForSlot(SpeedLimitStream.Direction.Upload);

                int size = Math.Min(count, uploadChunkSize);
                innerStream.Write(buffer, offset, size);
                offset += size;
                count -= size;

                // Every write is charged for the full size, because Stream.Write either writes
                // everything or throws.
                UpdateNextTick(SpeedLimitStream.Direction.Upload, start, size, uploadChunkSize);
            }
        }

        protected override void c_OLA()
        {
            base.c_OLA();
            // Disposing the wrapper also closes the inner stream.
            innerStream.Close();
        }
    }
}
