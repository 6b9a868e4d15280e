/*
 * Throttles reads and writes on a SecureShellChannel to a set rate in KB per second. Setting
 * ReadSpeed or WriteSpeed picks a packet size and a scaled time per packet. Receive and Send then
 * handle each chunk in two steps: Delay waits until that direction's next allowed time, and
 * AddVirtualPacket moves that time forward. A speed of 0 or int.MaxValue clears the schedule, so
 * calls pass straight to the channel.
 */
namespace ComponentPro.Net
{
	using System;
	using System.Threading;

	internal class BufferWindow
	{
		private const int MaxPacketSize = 65536;
		private const int MaxWindowSize = 65536;
		private const int MinWindowSize = 512;

		private readonly SecureShellChannel channel;
		private int readSpeed;
		private int writeSpeed;
		/// <summary>
		/// Times are Environment.TickCount milliseconds multiplied by a fixed scale factor; a next
		/// time of zero means no limit is set.
		/// </summary>
		private long readPacketTime;
		private long writePacketTime;
		private long readNextTime;
		private long writeNextTime;
		private int readPacketSize;
		private int writePacketSize;
		private bool eof;

		public SecureShellChannel Channel
		{
			get { return channel; }
		}

		public int ReadSpeed
		{
			get { return readSpeed; }
			set { SetSpeed(value, Direction.Read); }
		}

		public int WriteSpeed
		{
			get { return writeSpeed; }
			set { SetSpeed(value, Direction.Write); }
		}

		/// <summary>
		/// Picks the smallest power-of-two size, starting at minPacketSize, that is at least a
		/// quarter of the bytes per second, capped at maxPacketSize. For 100 KB/s: 102400 / 4 =
		/// 25600, and doubling from 512 stops at 32768.
		/// </summary>
		private int CalcOptimalPacketSize(long size, int minPacketSize, int maxPacketSize)
		{
			if (size > int.MaxValue)
			{
				return maxPacketSize;
			}

			size /= 4;
			for (int packetSize = minPacketSize; packetSize < maxPacketSize; packetSize *= 2)
			{
				if (packetSize >= size)
				{
					return packetSize;
				}
			}

			return maxPacketSize;
		}

		private void SetSpeed(int value, Direction direction)
		{
			if (value < 0)
			{
				throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
			}

			long size;
			if (value == 0 || value == int.MaxValue)
			{
				switch (direction)
				{
					case Direction.Read:
						readSpeed = 0;
						readNextTime = 0;
						readPacketTime = 0;
						readPacketSize = MaxPacketSize;
						break;

					case Direction.Write:
						writeSpeed = 0;
						writeNextTime = 0;
						writePacketTime = 0;
						writePacketSize = MaxPacketSize;
						break;
				}
				return;
			}

			switch (direction)
			{
				case Direction.Read:
					readSpeed = value;
					size = value * 1024;
					readPacketSize = CalcOptimalPacketSize(size, MinWindowSize, MaxPacketSize);
					// Scaled milliseconds one full packet takes at this rate; at 100 KB/s, 1000 *
					// 32768 / 102400 = 320 ms.
					readPacketTime = 1000 * readPacketSize * 4294967295L / size;
					// The schedule starts at now, so the first chunk is not delayed.
					readNextTime = Environment.TickCount * 4294967295L;
					break;

				case Direction.Write:
					writeSpeed = value;
					size = value * 1024;
					writePacketSize = CalcOptimalPacketSize(size, MinWindowSize, MaxPacketSize);
					writePacketTime = 1000 * writePacketSize * 4294967295L / size;
					writeNextTime = Environment.TickCount * 4294967295L;
					break;
			}
		}

		/// <summary>
		/// Sleeps until the direction's next allowed time and returns the scaled time at which it
		/// woke, or 0 when no limit is set. Each sleep is one millisecond shorter than the
		/// remaining gap, and the loop rechecks the clock.
		/// </summary>
		private long Delay(Direction direction)
		{
			long nextTime;
			switch (direction)
			{
				case Direction.Read:
					nextTime = readNextTime;
					break;

				case Direction.Write:
					nextTime = writeNextTime;
					break;

				default:
					return 0;
			}

			if (nextTime == 0)
			{
				return 0;
			}

			while (true)
			{
				long now = Environment.TickCount * 4294967295L;
				long remaining = nextTime - now;
				if (remaining <= 0)
				{
					return now;
				}

				int milliseconds = Math.Max((int)(remaining / 4294967295L) - 1, 0);
				Thread.Sleep(milliseconds);
			}
		}

		private void AddVirtualPacket(Direction direction, long startTime, int realBytes, int virtualBytes)
		{
			long nextTime;
			long packetTime;
			switch (direction)
			{
				case Direction.Read:
					nextTime = readNextTime;
					packetTime = readPacketTime;
					break;

				case Direction.Write:
					nextTime = writeNextTime;
					packetTime = writePacketTime;
					break;

				default:
					return;
			}

			if (packetTime == 0)
			{
				return;
			}

			// A short chunk costs only its share of the packet time: 16384 bytes of a 32768 packet
			// at 320 ms moves the schedule forward by 160 ms.
			packetTime = packetTime * realBytes / virtualBytes;
			nextTime += packetTime;
			long lag = (startTime - nextTime) / 4294967295L;
			// When the schedule has fallen more than 500 ms behind the chunk's start, it restarts
			// from the start time, so idle time is not spent later as a burst.
			if (lag > 500)
			{
				nextTime = startTime + packetTime;
			}

			switch (direction)
			{
				case Direction.Read:
					readNextTime = nextTime;
					break;

				case Direction.Write:
					writeNextTime = nextTime;
					break;
			}
		}

		public BufferWindow(SecureShellChannel channel)
		{
			this.channel = channel;
		}

		public int Receive(byte[] data, int index, int count)
		{
			// eof stays set once the channel has returned 0, so later calls return 0 without
			// touching the channel.
			if (eof || count == 0)
			{
				return 0;
			}

			int received;
			if (readSpeed == 0)
			{
				received = channel.Receive(data, index, count);
				if (received == 0)
				{
					eof = true;
				}
				return received;
			}

			int result = 0;
			while (count > 0)
			{
				long startTime = Delay(Direction.Read);
				int n = Math.Min(count, readPacketSize);
				received = channel.Receive(data, index, n);
				index += received;
				count -= received;
				result += received;
				if (received == 0)
				{
					eof = true;
					break;
				}

				AddVirtualPacket(Direction.Read, startTime, received, readPacketSize);

				// Stops once the channel has nothing buffered, so Receive returns the data at hand
				// instead of waiting to fill count.
				if (channel.Available == 0)
				{
					break;
				}
			}

			return result;
		}

		public int Send(byte[] data, int index, int count)
		{
			if (count == 0)
			{
				return 0;
			}

			if (writeSpeed == 0)
			{
				return channel.Send(data, index, count);
			}

			int result = 0;
			// Unlike Receive, this loops until every byte is sent, one packet-sized chunk per
			// delay.
			while (count > 0)
			{
				long startTime = Delay(Direction.Write);
				int sent = Math.Min(count, writePacketSize);
				sent = channel.Send(data, index, sent);
				result += sent;
				index += sent;
				count -= sent;

				AddVirtualPacket(Direction.Write, startTime, sent, writePacketSize);
			}

			return result;
		}

		public void Close()
		{
			channel.Close();
		}

		private enum Direction
		{
			Read = 0,
			Write = 1,
		}
	}
}
