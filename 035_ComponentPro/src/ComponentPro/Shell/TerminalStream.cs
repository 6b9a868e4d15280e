/*
 * Carries character I/O for an interactive shell over a ShellChannel. Read pulls bytes from the
 * channel and decodes them into a StringBuilder using the options' encoding; Write encodes strings
 * or passes raw bytes through; Close shuts the channel and keeps its exit status. Attach and
 * SetOptions must both be called before Read or Write is used on an attached channel, since both
 * read _options. Bytes of a multibyte character split across reads stay at the front of
 * _readBuffer, counted by _bufferedCount, until a later Read completes them. Close clears the
 * channel reference, so afterwards Read, Write and Resize do nothing and Wait returns -1.
 */
using System;
using System.Text;
using System.IO;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using ComponentPro.CommandLine;

namespace ComponentPro.Shell
{
    class TerminalStream
    {
        ShellChannel _channel;
        TerminalOptions _options;
        Encoding _encoding;
        internal CharDecodeMode DecodeMode;
        int _bufferedCount;
        int _exitStatus;
        bool _exitStatusSet;

        /// <summary>
        /// Resets the stored exit status, so GetExitStatus reflects only this channel.
        /// </summary>
        public void Attach(ShellChannel channel)
        {
            _channel = channel;
            _exitStatus = 0;
            _exitStatusSet = false;
        }

        public void SetOptions(TerminalOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// _readBuffer holds raw bytes, including any partial sequence carried over at its start.
        /// _charBuffer has two uses: in single-byte mode it is the byte-to-char table, and in
        /// multibyte mode it is scratch space for GetChars.
        /// </summary>
        readonly byte[] _readBuffer = new byte[16384];
        readonly char[] _charBuffer = new char[256];

        public TerminalStream()
        {
        }

        /// <summary>
        /// Waits up to 1000 ms. Returns 1 when data is available and 0 on timeout. For any other
        /// result it closes the stream and returns -1, and it also returns -1 when no channel is
        /// attached.
        /// </summary>
        public int Wait()
        {
            ShellChannel channel = _channel;
			if(channel == null)
				return -1;
			
			switch( channel.Wait(1000) )
			{
			case WaitResult.NoData:
			    return 0;
			case WaitResult.DataAvailable:
				return 1;
			default:
                Close();
				return -1;
			}
        }

        /// <summary>
        /// Columns and Rows report 0 when no channel is attached.
        /// </summary>
        public int Columns
        {
            get
            {
                if (_channel != null)
                    return _channel.Columns;
                return 0;
            }
        }

        public int Rows
        {
            get
            {
                if (_channel != null)
                    return _channel.Rows;
                return 0;
            }
        }

        /// <summary>
        /// Decoding state is rebuilt only when the options hold a different Encoding object,
        /// compared by reference. A single-byte encoding is decoded once for all 256 byte values,
        /// so Read can map each byte through _charBuffer by index.
        /// </summary>
        void UpdateEncoding()
        {
            if ((object)_encoding == (object)_options.Encoding)
                return;

            _encoding = _options.Encoding;
            if (EncodingHelper.IsSingleByte(_encoding))
            {
                byte[] c = new byte[256];
                for (int index = 0; index < 256; index++)
                    c[index] = (byte)index;
                _encoding.GetChars(c, 0, 256, _charBuffer, 0);
                DecodeMode = CharDecodeMode.SingleByte;
            }
            else
            {
                DecodeMode = CharDecodeMode.MultiByte;
            }
        }

        /// <summary>
        /// Returns the number of read characters.
        /// </summary>
        public int Read(StringBuilder output)
		{
			if(_channel == null)
				return 0;

            UpdateEncoding();

            // New bytes land after any bytes carried over from the previous call. A read of zero
            // bytes closes the stream and returns 0.
            int i = _channel.Read(_readBuffer, _bufferedCount, _readBuffer.Length - _bufferedCount);
            if (i == 0)
            {
                Close();
                return 0;
            }
            _bufferedCount += i;

            int nc = 0;

            for (int b, bc, bs, index = 0; index < _bufferedCount; )
            {
                char c;
                bool skipc = false;

                switch (DecodeMode)
                {
                    case CharDecodeMode.SingleByte:
                        c = _charBuffer[_readBuffer[index]];
                        index++;
                        break;

                    default:
                        b = _readBuffer[index];
                        if (b < 0x80)
                        {
                            c = (char)b;
                            index++;
                        }
                        else 
                        {
                            // Lead bytes are classified by UTF-8 bit patterns: 110xxxxx starts a
                            // 2-byte sequence, 1110xxxx a 3-byte one and 11110xxx a 4-byte one.
                            // Any other byte of 0x80 or above is dropped on its own.
                            if ((b & 0xE0) == 0xC0)
                                bc = 2;
                            else if ((b & 0xF0) == 0xE0)
                                bc = 3;
                            else if ((b & 0xF8) == 0xF0)
                                bc = 4;
                            else
                            {
                                index++;
                                skipc = true;
                                bc = 0;
                            }

                            if (!skipc)
                            {
                                // If the sequence runs past the buffered data, its bytes are moved
                                // to the front and the count decoded so far is returned. Example:
                                // with 5 bytes buffered and a 3-byte lead at index 3, 3 + 3 − 1 =
                                // 5 ≥ 5, so 2 bytes are kept.
                                if (index + bc - 1 >= _bufferedCount)
                                {
                                    bs = _bufferedCount - index;
                                    Array.Copy(_readBuffer, index, _readBuffer, 0, bs);
                                    _bufferedCount = bs;
                                    return nc;
                                }
                                else
                                {
                                    // Trail bytes are not checked here. When the bc bytes decode
                                    // to a surrogate pair, the high half is appended here and the
                                    // low half is kept as c.
                                    int n = _options.Encoding.GetChars(_readBuffer, index, bc, _charBuffer, 0);
                                    if (n > 1)
                                    {
                                        output.Append(_charBuffer[0]);
                                        nc++;
                                    }
                                    c = _charBuffer[n > 1 ? 1 : 0];
                                    index += bc;
                                }
                            }
                            else
                            {
                                c = '\0';
                            }
                        }
                        break;
                }
                if (!skipc)
                {
                    output.Append(c);
                    nc++;
                }
            }

            // The whole buffer was consumed, so nothing carries over to the next Read.
            _bufferedCount = 0;
            return nc;
        }

        public void Write(string data)
		{
            if(_channel == null)
                return;

            // Characters from U+E000 to U+E0FF (57344–57599) are sent as their low byte,
            // unencoded; these match the codes TerminalKeyEncoder returns for Pick edit keys.
            // Every other character is encoded one at a time into a 4-byte scratch array.
            if (_options.FunctionKeysMode == TerminalKeysMode.Pick)
            {
                byte[] b = new byte[4];

                using (MemoryStream bf = new MemoryStream(4))
                {
                    for (int index = 0; index < data.Length; index++)
                    {
                        if (data[index] >= 57344 && data[index] <= 57599)
                            bf.WriteByte((byte)(data[index] & 0xFF));
                        else
                        {
                            int r = _options.Encoding.GetBytes(data, index, 1, b, 0);
                            bf.Write(b, 0, r);
                        }
                    }

                    // GetBuffer can be longer than the data written, so the stream's Length bounds
                    // the write.
                    _channel.Write(bf.GetBuffer(), 0, (int)bf.Length);
                }
            }
            else
            {
                byte[] bytes = _options.Encoding.GetBytes(data);
                _channel.Write(bytes, 0, bytes.Length);
            }
        }

        public void Write(byte[] data)
        {
            // Null is rejected even when no channel is attached.
            if (data == null)
                throw new ArgumentNullException("data");

            if (_channel == null)
                return;

            _channel.Write(data, 0, data.Length);
        }

		/// <summary>
		/// Closes the channel, stores its exit status if the channel's flags report one, then drops
		/// the reference so later calls see a detached stream.
		/// </summary>
		public void Close()
		{
            ShellChannel ch = _channel;
			if(ch == null)
				return;

            ch.Close();

            if ((ch.Flags & ChannelFlags.ExitStatus) != 0)
			{
                _exitStatus = ch.ExitStatus;
                _exitStatusSet = true;
			}
            _channel = null;
		}

        public void Resize(int columns, int rows)
        {
            if (_channel == null)
                return;

            _channel.Resize(columns, rows);
        }

        /// <summary>
        /// SendBreak and Echo use _channel directly, so they need an attached channel.
        /// </summary>
        public void SendBreak(int length)
        {
            _channel.SendBreak(length);
        }

		/// <summary>
		/// Returns defaultValue unless a channel closed since the last Attach reported an exit
		/// status.
		/// </summary>
		public int GetExitStatus(int defaultValue)
		{
			if(_exitStatusSet)
				return _exitStatus;
			return defaultValue;
		}

        public bool Echo
        {
            get
            {
                return _channel.Echo;
            }
            set
            {
                _channel.Echo = value;
            }
        }
    }
}
