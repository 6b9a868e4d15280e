/*
 * Reads DATA content from a stream, optionally doubling a dot that follows a newline, and records
 * whether the output ended in CRLF. Bytes pushed out of the caller's buffer by an inserted dot
 * wait in _leftOver, which fills from its end. A byte peeked after a read that fills the request
 * waits in _peekedByte. Read hands these out, in that order, before reading the stream again, and
 * the peek lets IsEndOfStream turn true as soon as the stream runs out.
 */
using System;
using System.IO;

/// <summary>
/// 处理.DATA结束问题
/// </summary>
internal class SmtpDataReader {

    int _leftOverOffset;
    readonly byte[] _leftOver;
    readonly Stream _stream;

    internal bool IsEndOfStream {
        get {
            if ( _leftOverOffset < _leftOver.Length ) {
                return false;
            }
            return _endOfStream;
        }
    }

    internal bool NeedsTrailingCrLf {
        get {
            return this.IsEndOfStream &&
                !( _lastTwoBytes == CrLf );
        }
    }

    bool _endOfStream;
    bool _afterNewLine;
    int _peekedByte;
    /// <summary>
    /// _lastTwoBytes keeps the earlier byte in bits 8-15 and the later one in bits 0-7, so \r then
    /// \n gives 13 × 256 + 10 = 3338.
    /// </summary>
    const int CrLf = 3338;
    const int BufferSize = 4096;
    readonly bool _dotStuffing;
    int _lastTwoBytes;

    public SmtpDataReader( Stream stream, bool dotStuffing ) {
        _stream = stream;
        _leftOver = new byte[BufferSize];
        _leftOverOffset = _leftOver.Length;
        _peekedByte = -1;

        _dotStuffing = dotStuffing;
    }

    public int Read( byte[] buffer, int offset, int count ) {
        int _TotalRead = 0;

        try {
            while ( count > 0 ) {
                int _HasCopy = 0;

                // 判断是否已经读完了缓存区的数据
                if ( _leftOverOffset < _leftOver.Length ) {
                    _HasCopy = Math.Min( _leftOver.Length - _leftOverOffset, count );
                    // 将缓存区的数据拷贝到目的数组
                    Array.Copy( _leftOver, _leftOverOffset, buffer, offset, _HasCopy );
                    // 更改缓存区的当前可操作offset
                    _leftOverOffset += _HasCopy;
                }

                if ( _HasCopy < count && _peekedByte >= 0 ) {
                    buffer[offset + _HasCopy] = (byte)_peekedByte;
                    _peekedByte = -1;
                    _HasCopy++;
                }

                if ( _HasCopy < count ) {
                    // 计算最小值 得到缓冲区长度和需读流长度的最小值 
                    int _RemainSizeMin = Math.Min( count - _HasCopy, _leftOverOffset );
                    // Read the data from the stream
                    int _ReadSize = _stream.Read( buffer, offset + _HasCopy, _RemainSizeMin );

                    // Nothing is pending and the stream is empty, so the end is marked and the
                    // peek below is skipped.
                    if ( _HasCopy == 0 && _ReadSize == 0 ) {
                        _endOfStream = true;
                        return _TotalRead;
                    }

                    _HasCopy += _ReadSize;
                }

                // 行首的.需要重复一次
                if ( _dotStuffing ) {
                    for ( int i = 0; i < _HasCopy; i++ ) {
                        byte _HasData = buffer[offset + i];
                        if ( _HasData == '\n' ) {
                            _afterNewLine = true;
                        }
                        else if ( _HasData == '.' ) {
                            // The rest of the chunk shifts right one place and its last byte is
                            // saved at the front of _leftOver, e.g. "\n.ab" becomes "\n..a" with
                            // "b" pending. Saving at falling indices keeps several displaced bytes
                            // in order.
                            if ( _afterNewLine ) {
                                byte data = buffer[offset + _HasCopy - 1];
                                Array.Copy( buffer, offset + i,
                                    buffer, offset + i + 1,
                                    _HasCopy - i - 1 );
                                _leftOverOffset--;
                                _leftOver[_leftOverOffset] = data;
                            }
                            _afterNewLine = false;
                        }
                        else {
                            _afterNewLine = false;
                        }
                    }
                }

                _TotalRead += _HasCopy;
                offset += _HasCopy;
                count -= _HasCopy;
            } //end while

            if ( _peekedByte < 0 ) {
                _peekedByte = _stream.ReadByte();
            }
            if ( _peekedByte < 0 ) {
                _endOfStream = true;
            }

            return _TotalRead;
        }
        finally {
            // 记录最后两个字符，判断是否结束读取。                 
            if ( _TotalRead > 1 ) {
                _lastTwoBytes = ( ( _lastTwoBytes & 0xFF ) << 8 ) + buffer[offset - 2];
            }

            if ( _TotalRead > 0 ) {
                _lastTwoBytes = ( ( _lastTwoBytes & 0xFF ) << 8 ) + buffer[offset - 1];
            }
        }
    }
}
