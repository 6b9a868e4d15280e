/*
 * Wraps a SecureShellChannel and can cap send and receive rates separately. A limit in KB per
 * second becomes a block size and a per-block interval. Each transfer waits in WaitForSlot until
 * its scheduled time and moves at most one block, then AdvanceSchedule pushes the next time
 * forward in proportion to the bytes moved. Times are Environment.TickCount milliseconds
 * multiplied by 4294967295, which keeps fractional intervals. A limit of 0 or int.MaxValue turns
 * throttling off, and calls then pass straight through.
 */
using System;

namespace ComponentPro.Net {
	internal class ThrottledChannel {
		private enum Direction {
			Receive,
			Send
		}

		private const int DefaultReceiveBlockSize = 65536;
		private const int DefaultSendBlockSize = 65536;
		private const int MinBlockSize = 512;

		private readonly SecureShellChannel _channel;
		private int _receiveLimit;
		private int _sendLimit;
		private int _receiveBlockSize;
		private int _sendBlockSize;
		private long _receiveInterval;
		private long _sendInterval;
		private long _nextReceiveTime;
		private long _nextSendTime;
		private bool _endOfStream;

		public ThrottledChannel(SecureShellChannel channel) {
			_channel = channel;
		}

		/// <summary>
		/// Returns the smallest power of two from minSize up that covers a quarter second of
		/// traffic, capped at maxSize. For example, 100 KB/s is 102400 bytes/s, a quarter of that
		/// is 25600, and doubling from 512 stops at 32768.
		/// </summary>
		private int GetBlockSize(long bytesPerSecond, int minSize, int maxSize) {
			if (bytesPerSecond > 2147483647L) {
				return maxSize;
			}
			bytesPerSecond /= 4;
			for (var size = minSize; size < maxSize; size *= 2) {
				if (size >= bytesPerSecond) {
					return size;
				}
			}
			return maxSize;
		}

		public int Receive(byte[] buffer, int offset, int count) {
			// Once a zero-byte read has been seen, every later call returns 0 without touching the
			// channel.
			if (_endOfStream || count == 0) {
				return 0;
			}
			if (_receiveLimit == 0) {
				var received = _channel.Receive(buffer, offset, count);
				if (received == 0) {
					_endOfStream = true;
				}
				return received;
			}
			else {
				var total = 0;
				while (count > 0) {
					var now = WaitForSlot(Direction.Receive);
					var chunk = Math.Min(count, _receiveBlockSize);
					var read = _channel.Receive(buffer, offset, chunk);
					offset += read;
					count -= read;
					total += read;
					if (read == 0) {
						_endOfStream = true;
						break;
					}
					else {
						AdvanceSchedule(Direction.Receive, now, read, _receiveBlockSize);
						// Stopping when nothing is buffered returns the data already read instead
						// of blocking until count bytes arrive.
						if (_channel.Available == 0) {
							break;
						}
					}
				}
				return total;
			}
		}

		private void AdvanceSchedule(Direction direction, long now, int transferred, int blockSize) {
			long next;
			long interval;
			switch (direction) {
				case Direction.Receive:
					next = _nextReceiveTime;
					interval = _receiveInterval;
					break;
				case Direction.Send:
					next = _nextSendTime;
					interval = _sendInterval;
					break;
				default:
					return;
			}
			if (interval == 0) {
				return;
			}
			// Scales the interval by the share of a block actually moved. With 32768-byte blocks
			// at 320 ms each, a 16384-byte read advances the schedule by 160 ms.
			interval = (interval * transferred) / blockSize;
			next += interval;
			// If the schedule trails now by more than 500 ms, it restarts from now, so an idle
			// spell does not bank time that would let a later burst through unpaced.
			var lag = (now - next) / 4294967295L;
			if (lag > 500L) {
				next = now + interval;
			}
			switch (direction) {
				case Direction.Receive:
					_nextReceiveTime = next;
					break;
				case Direction.Send:
					_nextSendTime = next;
					break;
			}
		}

		public int Send(byte[] buffer, int offset, int count) {
			if (count == 0) {
				return 0;
			}
			if (_sendLimit == 0) {
				return _channel.Send(buffer, offset, count);
			}
			else {
				var total = 0;
				while (count > 0) {
					var now = WaitForSlot(Direction.Send);
					var sent = Math.Min(count, _sendBlockSize);
					sent = _channel.Send(buffer, offset, sent);
					total += sent;
					offset += sent;
					count -= sent;
					AdvanceSchedule(Direction.Send, now, sent, _sendBlockSize);
				}
				return total;
			}
		}

		private void SetLimit(int value, Direction direction) {
			if (value < 0) {
				throw new System.ArgumentOutOfRangeException("value", value,
															 "Argument is out of range of valid values.");
			}
			// 0 and int.MaxValue both mean unlimited; zeroing the next time makes WaitForSlot
			// return at once.
			switch (value) {
				case 0:
				case 2147483647:
					switch (direction) {
						case Direction.Receive:
							_receiveLimit = 0;
							_nextReceiveTime = 0;
							_receiveInterval = 0;
							_receiveBlockSize = 65536;
							break;
						case Direction.Send:
							_sendLimit = 0;
							_nextSendTime = 0;
							_sendInterval = 0;
							_sendBlockSize = 65536;
							break;
					}
					return;
			}
			switch (direction) {
				case Direction.Receive:
					_receiveLimit = value;
					var receiveBytesPerSecond = (long) value * 1024;
					_receiveBlockSize = GetBlockSize(receiveBytesPerSecond, MinBlockSize, 65536);
					// Scaled milliseconds per block: at 100 KB/s with a 32768-byte block this is
					// 1000 × 32768 / 102400 = 320 ms.
					_receiveInterval = (1000L * _receiveBlockSize * 4294967295L) / receiveBytesPerSecond;
					_nextReceiveTime = Environment.TickCount * 4294967295L;
					break;
				case Direction.Send:
					_sendLimit = value;
					var sendBytesPerSecond = (long) value * 1024;
					_sendBlockSize = GetBlockSize(sendBytesPerSecond, MinBlockSize, 65536);
					_sendInterval = (1000L * _sendBlockSize * 4294967295L) / sendBytesPerSecond;
					_nextSendTime = Environment.TickCount * 4294967295L;
					break;
			}
		}

		private long WaitForSlot(Direction direction) {
			long next;
			switch (direction) {
				case Direction.Receive:
					next = _nextReceiveTime;
					break;
				case Direction.Send:
					next = _nextSendTime;
					break;
				default:
					return 0;
			}
			if (next == 0) {
				return 0;
			}
			long now;
			while (true) {
				now = Environment.TickCount * 4294967295L;
				var remaining = next - now;
				if (remaining <= 0) {
					break;
				}
				// Sleeps one millisecond less than the time left and then rechecks, so the loop
				// exits at or just after the slot.
				var delay = Math.Max((int) (remaining / 4294967295L) - 1, 0);
				System.Threading.Thread.Sleep(delay);
			}
			return now;
		}

		public SecureShellChannel Channel {
			get {
				return _channel;
			}
		}

		public int ReceiveLimit {
			get {
				return _receiveLimit;
			}
			set {
				SetLimit(value, Direction.Receive);
			}
		}

		public int SendLimit {
			get {
				return _sendLimit;
			}
			set {
				SetLimit(value, Direction.Send);
			}
		}
	}
}
