/*
 * Wraps a SecureShellChannel and limits its read and write rates separately. Times are kept in
 * millisecond ticks multiplied by TickScale. SetMaximumRate derives a block size and the scaled
 * time one full block may take. BeginTransfer sleeps until the earliest allowed time for its
 * direction, and TickTransfer moves that time forward by the share of a block just moved. A rate
 * of zero leaves a direction unthrottled, and Receive and Send then pass calls straight to the
 * inner channel.
 */
using System;
using System.Linq;
using ComponentPro.Net;
using System.Threading;
using ComponentPro.IO;

namespace ComponentPro.Net {
	class ThrottledSecureShellChannel {
		private const int MaximumBlockSize = 65536;
		/// <summary>
		/// Scaling millisecond ticks by this factor keeps fractions of a millisecond per block in
		/// integer arithmetic.
		/// </summary>
		private const long TickScale = 4294967295L;

		private readonly SecureShellChannel m_inner;
		private int m_maximumReadRate;
		private int m_maximumWriteRate;
		private long m_earliestReadTime;
		private long m_earliestWriteTime;
		private long m_readTicksPerMaximumBlockSize;
		private long m_writeTicksPerMaximumBlockSize;
		private int m_maximumReadBlockSize;
		private int m_maximumWriteBlockSize;
		private bool m_eof;

		private enum TransferDirection {
			Incoming,
			Outgoing
		}

		public SecureShellChannel Inner {
			get {
				return m_inner;
			}
		}

		public int MaximumReadKilobytesPerSecond {
			get {
				return m_maximumReadRate;
			}
			set {
				SetMaximumRate(value, TransferDirection.Incoming);
			}
		}

		public int MaximumWriteKilobytesPerSecond {
			get {
				return m_maximumWriteRate;
			}
			set {
				SetMaximumRate(value, TransferDirection.Outgoing);
			}
		}

		public ThrottledSecureShellChannel(SecureShellChannel inner) {
			m_inner = inner;
		}

		private int CalculateMaximumBlockSize(long ticksPerMaximumBlockSize, int min, int max) {
			if (ticksPerMaximumBlockSize > int.MaxValue) {
				return max;
			}

			// The argument is divided by four, and the smallest doubling of min at or above the
			// result is returned, capped at max. For 100 KB/s, 102400 / 4 = 25600 gives 32768; 10
			// KB/s gives 4096.
			ticksPerMaximumBlockSize /= 4;

			for (var s = min; s < max; s *= 2) {
				if (s >= ticksPerMaximumBlockSize) {
					return s;
				}
			}

			return max;
		}

		public int Receive(byte[] buffer, int offset, int size) {
			// Once EOF has been seen, every later call returns 0 without touching the inner
			// channel; a zero size also returns 0.
			if (m_eof || size == 0) {
				return 0;
			}

			if (m_maximumReadRate == 0) {
				var read = m_inner.Receive(buffer, offset, size);

				if (read == 0) {
					m_eof = true;
				}

				return read;
			} else {
				var nTotalRead = 0;

				while (size > 0) {
					// Each pass waits for the schedule, reads at most one block, then advances the
					// schedule by the bytes actually read.
					var l_lTick = BeginTransfer(TransferDirection.Incoming);
					var n = Math.Min(size, m_maximumReadBlockSize);
					var read = m_inner.Receive(buffer, offset, n);

					offset += read;
					size -= read;
					nTotalRead += read;

					if (read != 0) {
						TickTransfer(TransferDirection.Incoming, l_lTick, read, m_maximumReadBlockSize);

						if (m_inner.Available == 0) {
							break; // not to block here because at least 1 byte is read
						}
					} else {
						// A zero read marks EOF, but bytes gathered in earlier passes are still
						// returned.
						m_eof = true;
						break;
					}
				}

				return nTotalRead;
			}
		}

		private void TickTransfer(TransferDirection dir, long current, int bytesTransferred, int blockSize) {
			long earliest;
			long ticksPerBlock;

			switch (dir) {
				case TransferDirection.Incoming:
					earliest = m_earliestReadTime;
					ticksPerBlock = m_readTicksPerMaximumBlockSize;
					break;
				case TransferDirection.Outgoing:
					earliest = m_earliestWriteTime;
					ticksPerBlock = m_writeTicksPerMaximumBlockSize;
					break;
				default:
					return;
			}

			if (ticksPerBlock == 0) {
				return;
			}

			// The full-block time is scaled by the fraction of the block actually moved; for
			// example, 2048 bytes of a 4096-byte block advance the schedule by half a block.
			ticksPerBlock = ticksPerBlock * bytesTransferred / blockSize;
			earliest += ticksPerBlock;

			// If the schedule has fallen more than 500 ms behind now, it restarts from now, so
			// idle time cannot be saved up for a later burst.
			if (((current - earliest) / TickScale) > 500) {
				earliest = current + ticksPerBlock;
			}

			switch (dir) {
				case TransferDirection.Incoming:
					m_earliestReadTime = earliest;
					break;
				case TransferDirection.Outgoing:
					m_earliestWriteTime = earliest;
					break;
			}
		}

		public int Send(byte[] buffer, int offset, int size) {
			if (size == 0) {
				return 0;
			}

			if (m_maximumWriteRate == 0) {
				return m_inner.Send(buffer, offset, size);
			} else {
				int totalWritten = 0;

				while (size > 0) {
					long current = BeginTransfer(TransferDirection.Outgoing);
					int written;

					written = Math.Min(size, m_maximumWriteBlockSize);
					written = m_inner.Send(buffer, offset, written);
					totalWritten += written;
					offset += written;
					size -= written;

					TickTransfer(TransferDirection.Outgoing, current, written, m_maximumWriteBlockSize);
				}

				return totalWritten;
			}
		}

		private void SetMaximumRate(int count, TransferDirection dir) {
			if (count < 0) {
				throw new ArgumentOutOfRangeException("value", count, "Argument is out of range of valid values.");
			}

			// Zero or int.MaxValue turns throttling off for that direction and restores the 64 KiB
			// block size.
			if (count == 0 || count == int.MaxValue) {
				switch (dir) {
					case TransferDirection.Incoming:
						m_maximumReadRate = 0;
						m_earliestReadTime = 0;
						m_readTicksPerMaximumBlockSize = 0;
						m_maximumReadBlockSize = MaximumBlockSize;
						break;
					case TransferDirection.Outgoing:
						m_maximumWriteRate = 0;
						m_earliestWriteTime = 0;
						m_writeTicksPerMaximumBlockSize = 0;
						m_maximumWriteBlockSize = MaximumBlockSize;
						break;
				}

				return;
			}

			switch (dir) {
				case TransferDirection.Incoming:
					m_maximumReadRate = count;
					long readBytesPerSecond = count * 1024;
					m_maximumReadBlockSize = CalculateMaximumBlockSize(readBytesPerSecond, 512, MaximumBlockSize);

					// For 100 KB/s the block is 32768 bytes and 1000 * 32768 / 102400 = 320, so
					// one full block is allowed every 320 ms, expressed in scaled ticks.
					m_readTicksPerMaximumBlockSize = (1000 * m_maximumReadBlockSize * TickScale) / readBytesPerSecond;
					// The schedule starts at the current time, so the first transfer does not
					// wait.
					m_earliestReadTime = Environment.TickCount * TickScale;
					break;
				case TransferDirection.Outgoing:
					m_maximumWriteRate = count;
					long writeBytesPerSecond = count * 1024;
					m_maximumWriteBlockSize = CalculateMaximumBlockSize(writeBytesPerSecond, 512, MaximumBlockSize);

					m_writeTicksPerMaximumBlockSize = (1000 * m_maximumWriteBlockSize * TickScale) / writeBytesPerSecond;
					m_earliestWriteTime = Environment.TickCount * TickScale;
					break;
			}
		}

		/// <summary>
		/// Returns 0 when the direction is unthrottled. Otherwise it returns the scaled time at
		/// which waiting ended, which TickTransfer then compares with the schedule.
		/// </summary>
		private long BeginTransfer(TransferDirection dir) {
			long earliest;

			switch (dir) {
				case TransferDirection.Incoming:
					earliest = m_earliestReadTime;
					break;
				case TransferDirection.Outgoing:
					earliest = m_earliestWriteTime;
					break;
				default:
					return 0;
			}

			if (earliest == 0) {
				return 0;
			}

			long now;

			while (true) {
				now = Environment.TickCount * TickScale;
				var wait = earliest - now;

				if (wait <= 0) {
					break;
				}

				// Each sleep is one millisecond shorter than the remaining wait, and never
				// negative. The loop then re-checks the clock, so it ends at or just after the
				// earliest allowed time.
				Thread.Sleep(Math.Max((int)(wait / TickScale) - 1, 0));
			}

			return now;
		}
	}
}
