/*
 * Performs LZ77-style match finding for Deflate and Deflate64. Input bytes go into a sliding
 * window, and window positions are chained by a rolling three-byte hash kept in _head and _prev.
 * Each step writes either a literal or a length/distance group into a caller-supplied symbol array
 * and tallies the codes used. Level chooses how far hash chains are searched and whether a lazy
 * second search is tried. Deflate64 sizes the buffers and the maximum match length, and the
 * constructor's assignment to it allocates those buffers before Deflate runs. Window state carries
 * over between Deflate calls.
 */
using System;
internal partial class c_BKK
{
    private bool _deflate64;
    private int _maxMatch;
    private int _bufferSize;
    private byte[] _window;
    private int[] _prev;
    /// <summary>
    /// For each hash bucket, holds the newest position inserted, stored with _positionOffset added;
    /// _prev links each window position to the bucket head it replaced, forming the chains.
    /// </summary>
    private readonly int[] _head;
    private readonly int _hashSize;
    private readonly int _hashMask;
    /// <summary>
    /// Set so that three shifts span the hash width; e.g. hashBits 15 gives (14 / 3) + 1 = 5.
    /// </summary>
    private readonly int _hashShift;
    private readonly int _windowSize;
    private int _minLookahead;
    private int _maxChain;
    private int _niceLength;
    private int _goodLength;
    private int _maxLazy;
    /// <summary>
    /// _strStart is the current window position and _lookahead the count of unprocessed bytes from
    /// there.
    /// </summary>
    private int _strStart;
    private int _lookahead;
    private int _insertHash;
    private int _positionOffset;
    public c_BKK(bool deflate64, int hashBits, int windowBits, int level)
    {
        _windowSize = 1 << windowBits;
        Level = level;
        Deflate64 = deflate64;
        _hashSize = 1 << hashBits;
        _hashMask = _hashSize - 1;
        _head = new int[_hashSize];
        _hashShift = (hashBits - 1) / 3 + 1;
    }
    private int _level;
    public int Level
    {
        get
        {
            return _level;
        }
        set
        {
            _level = value;
            // Levels 1-4 set only _maxChain and _niceLength. On a fresh object _goodLength and
            // _maxLazy stay zero, so no lazy second search happens; after a higher level they keep
            // its values. Level 0 changes nothing.
            switch (value)
            {
                case 0:
                {
                    break;
                }

                case 1:
                {
                    _maxChain = 4;
                    _niceLength = 4;
                    break;
                }

                case 2:
                {
                    _maxChain = 8;
                    _niceLength = 8;
                    break;
                }

                case 3:
                {
                    _maxChain = 16;
                    _niceLength = 16;
                    break;
                }

                case 4:
                {
                    _maxChain = 32;
                    _niceLength = 32;
                    break;
                }

                case 5:
                {
                    _maxChain = 64;
                    _niceLength = 32;
                    _goodLength = 8;
                    _maxLazy = 8;
                    break;
                }

                case 6:
                {
                    _maxChain = 128;
                    _niceLength = 64;
                    _goodLength = 12;
                    _maxLazy = 16;
                    break;
                }

                case 7:
                {
                    _maxChain = 256;
                    _niceLength = 128;
                    _goodLength = 16;
                    _maxLazy = 32;
                    break;
                }

                case 8:
                {
                    _maxChain = 512;
                    _niceLength = 256;
                    _goodLength = 24;
                    _maxLazy = 64;
                    break;
                }

                case 9:
                {
                    _maxChain = 2048;
                    _niceLength = 258;
                    _goodLength = 32;
                    _maxLazy = 257;
                    break;
                }

                default:
                {
                    throw new System.ArgumentOutOfRangeException("value", "Compression level has to be a number between 0 and 9.");
                }
            }
        }
    }

    public bool Deflate64
    {
        set
        {
            _deflate64 = value;
            if (value)
            {
                // Deflate64 keeps three windows and wants a full window plus two bytes of
                // lookahead, since matches may reach 65538 bytes; Deflate keeps two windows and a
                // fixed 262.
                _bufferSize = _windowSize * 3;
                _minLookahead = _windowSize + 2;
                _maxMatch = 65538;
            }
            else
            {
                _bufferSize = _windowSize * 2;
                _minLookahead = 262;
                _maxMatch = 258;
            }
            // Arrays are only reallocated when too small, so switching back to Deflate keeps the
            // larger buffers.
            if (_window == null || _window.Length < _bufferSize)
            {
                _prev = new int[_bufferSize];
                _window = new byte[_bufferSize];
            }
        }
    }

    /// <summary>
    /// Returns how many ints were written from symbolIndex on: one per literal, four per match.
    /// extraBits is increased by the extra bits each match needs. symbols is written without bounds
    /// checks, so an undersized array throws.
    /// </summary>
    public int Deflate(byte[] input, int offset, int count, int[] symbols, int symbolIndex, int[] literalFrequencies, int[] distanceFrequencies, ref int extraBits)
    {
        int startIndex = symbolIndex;
        // offset and count are passed by ref, so input consumed here is not offered again.
        c_UUE(input, ref offset, ref count);
        if (_lookahead >= 3)
        {
            // Seeds the rolling hash with two bytes so each later insertion only mixes in the
            // third.
            _insertHash = ((_window[_strStart] << _hashShift) ^ _window[_strStart + 1]);
        }
        while (true)
        {
            // Refills at or below the lookahead minimum; once input is used up and the position
            // nears the buffer end, c_LRK is called instead. The method ends only when _lookahead
            // is zero here.
            if (_lookahead <= _minLookahead)
            {
                if (count > 0)
                {
                    c_UUE(input, ref offset, ref count);
                }
                else if (_strStart + _minLookahead >= _bufferSize)
                {
                    c_LRK();
                }
                if (_lookahead == 0)
                {
                    return symbolIndex - startIndex;
                }
            }
            // With fewer than three bytes left no hash can be formed, so the byte goes out as a
            // literal.
            if (_lookahead >= 3)
            {
                int matchDistance = 0;
                // Both values are passed by ref; when c_NRK returns true they describe the match
                // encoded below.
                int matchLength = 2;
                if (c_NRK(_maxChain, ref matchDistance, ref matchLength))
                {
                    int advance = matchLength;
                    // Lazy step: move one byte and search again, with a quarter of _maxChain if
                    // the first match already reached _goodLength (level 6: length 12 gives 128 >>
                    // 2 = 32). If that succeeds, the skipped byte becomes a literal and the new
                    // match is used. Otherwise advance, already one less, plus the step taken
                    // cover the first match.
                    if (matchLength <= _maxLazy && matchLength < _lookahead)
                    {
                        _strStart++;
                        _lookahead--;
                        advance--;
                        if (c_NRK(matchLength >= _goodLength ? _maxChain >> 2 : _maxChain, ref matchDistance, ref matchLength))
                        {
                            advance = matchLength;
                            byte literal = _window[_strStart - 1];
                            symbols[symbolIndex++] = literal;
                            literalFrequencies[literal]++;
                        }
                    }
                    int insertPos = _strStart;
                    _strStart += advance;
                    _lookahead -= advance;
                    // Stops two bytes short of the data end so that reading insertPos + 2 stays
                    // inside the lookahead; e.g. _lookahead 1 gives _strStart - 1.
                    int insertEnd = (_lookahead >= 2 ? _strStart : (_strStart - 2 + _lookahead));
                    // Levels 1-3 with matches over 16 bytes insert only the tail. Level 2 with
                    // advance 40 starts at insertEnd - 16, so 15 positions are inserted. The hash
                    // is reseeded because the rolling value no longer fits insertPos.
                    if ((_level <= 3) && (advance > 16))
                    {
                        switch (_level)
                        {
                            case 1:
                            {
                                insertPos = insertEnd - 4;
                                break;
                            }

                            case 2:
                            {
                                insertPos = insertEnd - System.Math.Min(16, advance >> 1);
                                break;
                            }

                            case 3:
                            {
                                insertPos = insertEnd - System.Math.Min(32, advance >> 1);
                                break;
                            }
                        }
                        _insertHash = ((_window[insertPos + 1] << _hashShift) ^ _window[insertPos + 2]);
                        while (++insertPos < insertEnd)
                        {
                            _insertHash = (((_insertHash << _hashShift) ^ _window[insertPos + 2]) & _hashMask);
                            _prev[insertPos] = _head[_insertHash];
                            // Pushes the old bucket head onto _prev and makes this position the
                            // head.
                            _head[_insertHash] = insertPos + _positionOffset;
                        }
                    }
                    else
                    {
                        while (++insertPos < insertEnd)
                        {
                            _insertHash = (((_insertHash << _hashShift) ^ _window[insertPos + 2]) & _hashMask);
                            _prev[insertPos] = _head[_insertHash];
                            _head[_insertHash] = insertPos + _positionOffset;
                        }
                    }
                    // A Deflate64 match of 258 or more is written as symbol 285 plus 16 extra bits
                    // holding length minus 3; e.g. 1000 gives 997.
                    if ((matchLength >= 258) && _deflate64)
                    {
                        symbols[symbolIndex++] = 285;
                        literalFrequencies[285]++;
                        symbols[symbolIndex++] = matchLength - 3;
                        extraBits = extraBits + 16;
                    }
                    else
                    {
                        int lengthCode = c_COK[matchLength];
                        symbols[symbolIndex++] = lengthCode;
                        literalFrequencies[lengthCode]++;
                        // The code minus 257 indexes c_DSK and c_ANK; their entries are taken from
                        // the length and added to extraBits.
                        lengthCode -= 257;
                        symbols[symbolIndex++] = matchLength - c_DSK[lengthCode];
                        extraBits = extraBits + c_ANK[lengthCode];
                    }
                    // Distances up to 256 index c_DOK directly; larger ones use 255 + ((distance -
                    // 1) >> 7), e.g. 1000 gives 262.
                    int distanceCode = ((matchDistance <= 256) ? c_DOK[matchDistance] : c_DOK[255 + ((matchDistance - 1) >> 7)]);
                    symbols[symbolIndex++] = distanceCode;
                    distanceFrequencies[distanceCode]++;
                    symbols[symbolIndex++] = matchDistance - c_ESK[distanceCode];
                    extraBits = extraBits + c_CNK[distanceCode];
                }
                else
                {
                    // No match found: the current byte is emitted as a literal and the position
                    // moves by one.
                    symbols[symbolIndex++] = _window[_strStart];
                    literalFrequencies[_window[_strStart]]++;
                    _strStart++;
                    _lookahead--;
                }
            }
            else
            {
                symbols[symbolIndex++] = _window[_strStart];
                literalFrequencies[(int)_window[_strStart]]++;
                _strStart++;
                _lookahead--;
            }
        }
    }
}
