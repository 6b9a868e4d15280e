/*
 * Connects a ShellChannel to the terminal. Incoming bytes go into a 32 KB buffer, are decoded into
 * a StringBuilder, and are read one char at a time by c_U3G, while outgoing strings are encoded
 * using the settings. Receive state is guarded by syncRoot; sends, keep-alive, break and resize
 * are serialized on sendStream, so they are not blocked by a reader holding syncRoot. c_KJGA
 * attaches a channel and resets all buffers. c_OJB closes it, keeps the exit code for
 * remote-execute channels and clears the buffers; a zero-byte receive or an unexpected poll result
 * leads to c_OJB.
 */
using System;
using System.IO;
using System.Text;
using ComponentPro.Net.Terminal;

// Wraps a shell channel
internal class c_THGA : c_UHGA, c_VHGA, c_WHGA {

	private readonly byte[] receiveBuffer;
	private int receivedCount;
	private readonly char[] charBuffer;
	private ShellChannel channel;
	private bool hasPutBack;

	private Decoder decoder;
	private Encoding encoding;
	private c_UUF decodeMode;

	private int? exitCode;
	private c_P9FA settings;
	private readonly StringBuilder text;
	private int textPosition;
	private readonly MemoryStream sendStream;
	private readonly Object syncRoot;

	/// <summary>
	/// settings is still null here, so the encoding starts as c_J7.c_X7 until c_FTF supplies
	/// settings.
	/// </summary>
	public c_THGA() {
		syncRoot = new Object();
		receiveBuffer = new byte[0x8000];
		charBuffer = new char[0x100];
		sendStream = new MemoryStream(4);
		text = new StringBuilder();
		(this as c_VHGA).c_XHGA();
	}

	/// <summary>
	/// The exit code is read after Close and only for RemoteExecute channels. Any chars that were
	/// decoded but not yet read are discarded.
	/// </summary>
	public void c_OJB() {
		lock (syncRoot) {
			if (channel != null) {
				channel.Close();
				if ((channel.Options & ShellChannelOptions.RemoteExecute) != 0)
					exitCode = channel.ExitCode;
				receivedCount = 0;
				text.Length = 0;
				textPosition = 0;
				channel = null;
			}
		}
	}

	/// <summary>
	/// The stored code comes from the last closed remote-execute channel; c_KJGA clears it.
	/// </summary>
	public int c_CJGA(int defaultValue) {
		return exitCode != null ? exitCode.Value : defaultValue;
	}

	public void c_DJGA() {
		ShellChannel current = channel;
		if (current != null) {
			lock (sendStream) {
				current.KeepAlive();
			}
		}
	}

	/// <summary>
	/// Returns -1 when there is no channel or it was just closed, 0 for no data and 1 for data. Any
	/// other poll result closes the channel.
	/// </summary>
	public int c_UDF(int timeout) {
		lock (syncRoot) {
			if (channel == null)
				return -1;
			switch (channel.Poll(timeout)) {
				case PollResult.NoData:
					return 0;
				case PollResult.DataAvailable:
					return 1;
				default:
					c_OJB();
					return -1;
			}
		}
	}

	/// <summary>
	/// Put-back is allowed only when c_YRC is 0, meaning no decoded chars and no undecoded bytes
	/// are pending. The bytes are stored as received data, and hasPutBack makes the next c_AKE
	/// decode them instead of reading the channel. The call is ignored without a channel and throws
	/// when the total would exceed 32768 bytes.
	/// </summary>
	void c_VHGA.c_SXF(byte[] buffer, int offset, int count) {
		lock (syncRoot) {
			if ((this as c_VHGA).c_YRC > 0)
				throw new InvalidOperationException("PutBack method called in invalid state of the channel.");
			if (channel != null) {
				if (receivedCount + count > receiveBuffer.Length)
					throw new InvalidOperationException("Not enough space in buffer.");
				Array.Copy(buffer, offset, receiveBuffer, receivedCount, count);
				receivedCount += count;
				hasPutBack = true;
			}
		}
	}

	/// <summary>
	/// A raw read that skips decoding; it is refused while decoded or buffered data is pending, so
	/// raw and decoded reads cannot get out of order.
	/// </summary>
	int c_VHGA.c_EJGA(byte[] buffer, int offset, int count) {
		lock (syncRoot) {
			if ((this as c_VHGA).c_YRC > 0)
				throw new InvalidOperationException("Receive method called in invalid state of the channel.");
			if (channel == null)
				return 0;
			int received = channel.Receive(buffer, offset, count);
			if (received == 0)
				c_OJB();
			return received;
		}
	}

	int c_VHGA.c_UDF(int timeout) {
		lock (syncRoot) {
			// Put-back bytes are decoded first so that they count as available.
			if (hasPutBack)
				c_AKE(text);
			if (text.Length > textPosition)
				return 1;
			return c_UDF(timeout);
		}
	}

	/// <summary>
	/// Returns false only when nothing is buffered and c_AKE yields nothing, that is, with no
	/// channel or one that has just closed.
	/// </summary>
	bool c_VHGA.c_U3G(out char ch, out int remaining) {
		lock (syncRoot) {
			int available = text.Length - textPosition;
			if (available == 0) {
				textPosition = 0;
				text.Length = 0;
				if (c_AKE(text) == 0) {
					ch = '\0';
					remaining = 0;
					return false;
				}
			} else if (available < 32 && channel != null && channel.Poll(0) == PollResult.DataAvailable) {
				text.Remove(0, textPosition);
				textPosition = 0;
				string pending = text.ToString();
				// A zero-byte receive makes c_OJB clear text, so the saved unread chars are
				// restored to be delivered.
				if (c_AKE(text) == 0 && text.Length == 0)
					text.Append(pending);
			}
			ch = text[textPosition];
			++textPosition;
			remaining = text.Length - textPosition;
			return true;
		}
	}

	/// <summary>
	/// Returns true only when the encoding object changes, compared by reference. A new decoder
	/// drops any partial sequence, and c_XUF.c_JVF picks the decode mode and may fill charBuffer.
	/// </summary>
	bool c_VHGA.c_XHGA() {
		Encoding current = settings != null ? settings.c_CED : c_J7.c_X7;
		if (ReferenceEquals(encoding, current))
			return false;
		encoding = current;
		decoder = encoding.GetDecoder();
		decodeMode = c_XUF.c_JVF(encoding, charBuffer);
		return true;
	}

	/// <summary>
	/// Empty input returns before the public overload is called.
	/// </summary>
	void c_UHGA.c_HQD(string data) {
		if (string.IsNullOrEmpty(data))
			return;
		c_HQD(data);
	}

	void c_UHGA.c_HQD(byte[] data, int offset, int count) {
		if (count == 0)
			return;
		c_HQD(data, offset, count);
	}

	/// <summary>
	/// Returns the number of chars appended, or 0 when there is no channel or it has just closed.
	/// New bytes are received after any leftover tail at receivedCount.
	/// </summary>
	public int c_AKE(StringBuilder output) {
		lock (syncRoot) {
			if (hasPutBack)
				hasPutBack = false;
			else {
				ShellChannel current = channel;
				if (current == null)
					return 0;
				int received = current.Receive(receiveBuffer, receivedCount, receiveBuffer.Length - receivedCount);
				if (received == 0) {
					c_OJB();
					return 0;
				}
				receivedCount += received;
			}
			int appended = 0;
			for (int index = 0; index < receivedCount; ) {
				char ch;
				switch (decodeMode) {
					case c_UUF.c_WUF: {
						int value = receiveBuffer[index];
						if (value < 128) {
							ch = (char) value;
							++index;
						} else {
							// The sequence length comes from the lead byte: 110xxxxx gives 2,
							// 1110xxxx gives 3 and 11110xxx gives 4. For example, 0xE2 & 0xF0 =
							// 0xE0 gives 3. A stray continuation byte or 0xF8 and above becomes
							// U+FFFD, one byte at a time.
							if ((value & 0xE0) == 0xC0)
								value = 2;
							else if ((value & 0xF0) == 0xE0)
								value = 3;
							else if ((value & 0xF8) == 0xF0)
								value = 4;
							else {
								ch = '\uFFFD';
								++index;
								break;
							}
							// With index 5, length 3 and receivedCount 8, bytes 5 to 7 are all
							// present. With receivedCount 7 the sequence is incomplete, so its
							// bytes move to the front and the next receive appends the rest.
							if (index + value - 1 < receivedCount) {
								int written = encoding.GetChars(receiveBuffer, index, value, charBuffer, 0);
								output.Append(charBuffer, 0, written);
								appended += written;
								index += value;
								continue;
							}
							int remaining = receivedCount - index;
							Array.Copy(receiveBuffer, index, receiveBuffer, 0, remaining);
							receivedCount = remaining;
							return appended;
						}
						break;
					}
					case c_UUF.c_Y7C: {
						int available = Math.Min(receivedCount - index, charBuffer.Length);
						// flush false keeps a partial sequence inside the decoder between calls,
						// so every byte counts as consumed, in chunks of up to 256.
						int written = decoder.GetChars(receiveBuffer, index, available, charBuffer, 0, false);
						output.Append(charBuffer, 0, written);
						appended += written;
						index += available;
						continue;
					}
					default:
						// charBuffer works as a 256-entry table indexed by the byte value.
						ch = charBuffer[receiveBuffer[index]];
						++index;
						break;
				}
				output.Append(ch);
				++appended;
			}
			// Every byte was consumed, so the next receive starts at offset 0.
			receivedCount = 0;
			return appended;
		}
	}

	/// <summary>
	/// settings must be set by c_FTF before any send.
	/// </summary>
	public void c_HQD(string data) {
		if (data == null)
			throw new ArgumentNullException("data");
		ShellChannel current = channel;
		if (current == null)
			return;
		lock (sendStream) {
			// In Pick mode, chars from U+E000 to U+E0FF send their low byte unencoded (U+E01B
			// sends 0x1B). Every other char is encoded on its own into a 4-byte scratch array.
			if (settings.c_GJGA == TerminalKeysMode.Pick) {
				sendStream.SetLength(0);
				byte[] bytes = new byte[4];
				for (int index = 0; index < data.Length; ++index) {
					if (data[index] >= 0xE000 && data[index] <= 0xE0FF)
						sendStream.WriteByte((byte) (data[index] & 0xFF));
					else {
						int length = settings.c_CED.GetBytes(data, index, 1, bytes, 0);
						sendStream.Write(bytes, 0, length);
					}
				}
				// GetBuffer can be longer than the data written, so Length limits the send.
				current.Send(sendStream.GetBuffer(), 0, (int) sendStream.Length);
			} else {
				byte[] bytes = settings.c_CED.GetBytes(data);
				current.Send(bytes, 0, bytes.Length);
			}
		}
	}

	public void c_HQD(byte[] data) {
		if (data == null)
			throw new ArgumentNullException("data");
		ShellChannel current = channel;
		if (current == null)
			return;
		lock (sendStream)
			current.Send(data, 0, data.Length);
	}

	public void c_HQD(byte[] data, int offset, int count) {
		if (data == null)
			throw new ArgumentNullException("data");
		ShellChannel current = channel;
		if (current == null)
			return;
		lock (sendStream)
			current.Send(data, offset, count);
	}

	public void c_HJGA(int duration) {
		ShellChannel current = channel;
		if (current != null) {
			lock (sendStream)
				current.SendBreak(duration);
		}
	}

	/// <summary>
	/// Leftover bytes and text from a previous channel are discarded, and the exit code is cleared.
	/// </summary>
	public void c_KJGA(ShellChannel shellChannel) {
		lock (syncRoot) {
			receivedCount = 0;
			text.Length = 0;
			textPosition = 0;
			channel = shellChannel;
			exitCode = null;
		}
	}

	public void c_FTF(c_P9FA newSettings) {
		settings = newSettings;
		(this as c_VHGA).c_XHGA();
	}

	public void c_MJGA(int width, int height) {
		ShellChannel current = channel;
		if (current != null) {
			lock (sendStream)
				current.SetTerminalSize(width, height);
		}
	}

	public int? c_LJGA { get { return exitCode; } }
	public ShellChannel c_LPA { get { return channel; } }
	public bool c_NJGA { get { return channel != null; } }
	public bool c_DAL { get { ShellChannel current = channel; return current != null && current.Connected; } }
	public c_P9FA c_LGE { get { return settings; } }

	int c_VHGA.c_YRC {
		// Counts unread decoded chars plus 1 when undecoded bytes remain: 3 chars and a partial
		// UTF-8 tail give 4. Put-back and raw receive need it to be 0.
		get { return text.Length - textPosition + (receivedCount != 0 ? 1 : 0); }
	}

	Encoding c_VHGA.c_CED {
		get { return encoding; }
	}

	/// <summary>
	/// Stays true while decoded text remains, even after the channel has disconnected.
	/// </summary>
	bool c_VHGA.c_DAL {
		get {
			lock (syncRoot) {
				if (hasPutBack)
					c_AKE(text);
				if (text.Length > textPosition)
					return true;
				return c_DAL;
			}
		}
	}

	bool c_WHGA.c_UQG {
		get { ShellChannel current = channel; return current != null && current.c_OJGA; }
		set { ShellChannel current = channel; if (current != null) { current.c_OJGA = value; } }
	}

	public int c_PJGA { get { ShellChannel current = channel; return current != null ? current.TerminalHeight : 0; } }
	public int c_QJGA { get { ShellChannel current = channel; return current != null ? current.TerminalWidth : 0; } }
	public bool c_RJGA {
		get { ShellChannel current = channel; return current != null && current.TreatExtendedDataAsNormal; }
		set { ShellChannel current = channel; if (current != null) { current.TreatExtendedDataAsNormal = value; } }
	}
}

/// <summary>
/// Builds ESC [37;…] control strings. c_R7 embeds the encoding's code page, so code page 65001
/// gives ESC[37;1;65001].
/// </summary>
static class c_VJGA {
	public static string c_WJGA(int code) {
		return string.Format("\x1b[37;{0}]", code);
	}
	public static string c_R7(Encoding encoding) {
		int codePage = encoding.CodePage;
		return string.Format("\x1b[37;1;{0}]", codePage);
	}
	public static string c_ZJGA { get { return "\x1b[37;2;0]"; } }
	public static string c_AKGA { get { return "\x1b[37;2;1]"; } }
}
