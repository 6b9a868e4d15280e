/*
 * Provides the hashing, random and checksum helpers for an SSL 3.0 style handshake, plus zlib
 * framing around raw deflate and inflate codecs. Md5Sha1Hash runs MD5 and SHA-1 side by side over
 * the same data, and can finish both through Ssl3Mac, which wraps a hash in a secret plus two pad
 * rounds. ByteHelper serves random bytes from a shared locked pool and holds small byte and
 * argument checks. ZlibDeflateCodec and ZlibInflateCodec are resumable state machines that add or
 * skip a 2-byte header and a 4-byte Adler-32 trailer around the raw codecs, keeping the running
 * checksum with Adler32.Update.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;


/// <summary>
/// Feeds every Update to both hashes, so the two digests always cover the same bytes; results are
/// the 16 MD5 bytes followed by the 20 SHA-1 bytes (288 bits).
/// </summary>
internal class Md5Sha1Hash : IHashAlgorithm, IDisposable {
    private readonly IHashAlgorithm _md5;
    private readonly IHashAlgorithm _sha1;
    public Md5Sha1Hash() {
        _md5 = new HashAlgorithmProvider(HashAlgorithmType.MD5Raw).Create();
        _sha1 = new HashAlgorithmProvider(HashAlgorithmType.SHA1).Create();
    }
    public int HashSize => 288;
    public void Initialize() {
        _md5.Initialize();
        _sha1.Initialize();
    }
    public void Update(byte[] buffer, int offset, int count) {
        _md5.Update(buffer, offset, count);
        _sha1.Update(buffer, offset, count);
    }
    public byte[] HashFinal() {
        var array = new byte[36];
        Array.Copy(_md5.HashFinal(), 0, array, 0, 16);
        Array.Copy(_sha1.HashFinal(), 0, array, 16, 20);
        return array;
    }
    /// <summary>
    /// Finishes both running hashes through Ssl3Mac in Suffix mode, so secret and pad1 are appended
    /// after the data already hashed; the outputs go in the same 16 + 20 layout as HashFinal.
    /// </summary>
    public byte[] ComputeSsl3Hash(byte[] secret) {
        var array = new byte[36];
        var md5Mac = new Ssl3Mac(HashAlgorithmType.MD5, secret, MacPadMode.Suffix);
        var array2 = md5Mac.ComputeMac(_md5);
        Array.Copy(array2, 0, array, 0, 16);
        var sha1Mac = new Ssl3Mac(HashAlgorithmType.SHA1, secret, MacPadMode.Suffix);
        var array3 = sha1Mac.ComputeMac(_sha1);
        Array.Copy(array3, 0, array, 16, 20);
        return array;
    }
    public void Dispose() {
        _md5.Dispose();
        _sha1.Dispose();
    }
}

/// <summary>
/// Nested hash: inner = H(secret, pad1 and data in the mode's order), result = H(secret + pad2 +
/// inner). Pads are 48 bytes for MD5 and 40 for SHA-1, filled with 54 and 92.
/// </summary>
internal class Ssl3Mac : IHashAlgorithm, IDisposable {
    private IHashAlgorithm _innerHash;
    private readonly HashAlgorithmType _algorithm;
    private readonly byte[] _pad1;
    private readonly byte[] _pad2;
    private readonly MacPadMode _padMode;
    private readonly byte[] _secret;
    private int _hashSize;
    public int HashSize {
        get => _hashSize;
        private set => _hashSize = value;
    }
    /// <summary>
    /// Passing a null secret makes the constructor draw a fresh 64-byte random secret.
    /// </summary>
    public Ssl3Mac(HashAlgorithmType algorithm, MacPadMode padMode) : this(algorithm, null, padMode) {}
    public Ssl3Mac(HashAlgorithmType algorithm, byte[] secret, MacPadMode padMode) {
        int num;
        switch (algorithm) {
        case HashAlgorithmType.SHA1: num = 40;
            HashSize = 160;
            break;
        case HashAlgorithmType.MD5: num = 48;
            HashSize = 128;
            break;
        default: throw new ArgumentException("Unsupported algorithm.");
        }
        _algorithm = algorithm;
        _padMode   = padMode;
        _pad1      = new byte[num];
        _pad2      = new byte[num];
        for (var i = 0; i < num; i++) {
            _pad1[i] = 54;
            _pad2[i] = 92;
        }
        if (secret == null) {
            var rng = CryptoRandom.Create();
            _secret = new byte[64];
            rng.GetBytes(_secret);
        } else
            _secret = (byte[])secret.Clone();
    }
    public void Initialize() => _innerHash = null;
    /// <summary>
    /// The inner hash is created lazily on the first Update after construction or Initialize; in
    /// Prefix mode secret and pad1 are fed before the first data byte.
    /// </summary>
    public void Update(byte[] buffer, int offset, int count) {
        if (_innerHash == null) {
            _innerHash = new HashAlgorithmProvider(_algorithm).Create();
            if (_padMode == MacPadMode.Prefix) {
                _innerHash.Update(_secret, 0, _secret.Length);
                _innerHash.Update(_pad1, 0, _pad1.Length);
            }
        }
        _innerHash.Update(buffer, offset, count);
    }
    public byte[] HashFinal() => ComputeMac(_innerHash);
    /// <summary>
    /// Also accepts a hash started elsewhere, as Md5Sha1Hash does; in Suffix mode secret and pad1
    /// are added here after the data, just before the inner digest is taken.
    /// </summary>
    public byte[] ComputeMac(IHashAlgorithm innerHash) {
        if (_padMode != MacPadMode.Prefix) {
            innerHash.Update(_secret, 0, _secret.Length);
            innerHash.Update(_pad1, 0, _pad1.Length);
        }
        var outerHash = new HashAlgorithmProvider(_algorithm).Create();
        outerHash.Update(_secret, 0, _secret.Length);
        outerHash.Update(_pad2, 0, _pad2.Length);
        var result = innerHash.HashFinal();
        outerHash.Update(result, 0, result.Length);
        result = outerHash.HashFinal();
        outerHash.Dispose();
        return result;
    }
    public void Dispose() {
        if (_innerHash != null)
            _innerHash.Dispose();
    }
}

/// <summary>
/// Static-only helpers; the private constructor and abstract modifier prevent instances.
/// </summary>
internal abstract class ByteHelper {
    private const int RandomPoolSize = 1024;
    private static RandomNumberGenerator _rng;
    private static byte[] _randomPool;
    private static int _randomAvailable;
    private ByteHelper() {}
    /// <summary>
    /// Reads four bytes most significant first, e.g. 01 02 03 04 gives 0x01020304.
    /// </summary>
    public static uint ReadUInt32BigEndian(byte[] buffer, int offset) =>
        (uint)((buffer[offset] << 24) + (buffer[offset + 1] << 16) + (buffer[offset + 2] << 8) + buffer[offset + 3]);
    /// <summary>
    /// Double-checked creation under a lock on the type keeps the generator and pool from being
    /// built twice by racing threads.
    /// </summary>
    public static void GetRandomBytes(byte[] buffer, int offset, int count) {
        if (_rng == null) {
            var lockTaken = false;
            try {
                Monitor.Enter(typeof(ByteHelper), ref lockTaken);
                if (_rng == null) {
                    _rng = CryptoRandom.Create();
                    _randomPool = new byte[1024];
                }
            }
            finally {
                if (lockTaken)
                    Monitor.Exit(typeof(ByteHelper));
            }
        }
        var lockTaken2 = false;
        try {
            // All reads and refills of the shared pool happen under a lock on the generator, so
            // two callers never receive the same bytes.
            Monitor.Enter(_rng, ref lockTaken2);
            while (count > 0) {
                if (_randomAvailable == 0) {
                    _rng.GetBytes(_randomPool);
                    _randomAvailable = RandomPoolSize;
                }
                var num = count;
                if (num > _randomAvailable)
                    num = _randomAvailable;
                // Bytes are taken from the front of the pool forward; e.g. asking for 1500 with
                // 1024 left copies 1024, refills, then copies 476 more, leaving 548.
                Array.Copy(_randomPool, RandomPoolSize - _randomAvailable, buffer, offset, num);
                count -= num;
                offset += num;
                _randomAvailable -= num;
            }
        }
        finally {
            if (lockTaken2)
                Monitor.Exit(_rng);
        }
    }
    /// <summary>
    /// Counts bytes after the leading zeros: {0, 0, 5, 0} gives 2, an all-zero array gives 0, and
    /// null gives 0.
    /// </summary>
    public static int GetSignificantLength(byte[] buffer) {
        if (buffer == null)
            return 0;
        var num = buffer.Length;
        for (var i = 0; i < buffer.Length; i++) {
            if (buffer[i] != 0)
                break;
            num--;
        }
        return num;
    }
    public static bool AreEqual(byte[] first, byte[] second) {
        if (first == null || second == null)
            return false;
        if (first.Length != second.Length)
            return false;
        for (var i = 0; i < first.Length; i++)
            if (first[i] != second[i])
                return false;
        return true;
    }
    /// <summary>
    /// Negative offsets are rejected only for Begin and Current; End accepts any value.
    /// </summary>
    public static void ValidateSeek(SeekOrigin origin, long offset) {
        switch (origin) {
        case SeekOrigin.Begin:
        case SeekOrigin.Current:
            if (offset < 0L)
                throw new ArgumentOutOfRangeException("offset", offset,
                                                      "Argument is out of range of valid values.");
            break;
        case SeekOrigin.End: break;
        }
    }
    public static void ValidateSourceStream(Stream sourceStream, long length) {
        if (sourceStream == null)
            throw new ArgumentNullException("sourceStream");
        // -1 is the lowest length accepted; anything below it throws.
        if (length < -1L) {
            throw new ArgumentOutOfRangeException("length", length,
                                                  "Argument is out of range of valid values.");
        }
    }
}

internal abstract class Adler32 {
    /// <summary>
    /// Sums are reduced modulo 65521, the largest prime below 65536.
    /// </summary>
    private const int Base = 65521;
    /// <summary>
    /// 5552 bytes is the longest run whose sums cannot overflow a uint before the modulo is
    /// applied, so reducing once per block is enough.
    /// </summary>
    private const int MaxBlock = 5552;
    public static uint Update(uint adler, byte[] buffer, int offset, int count) {
        // The low half of the running value is the byte sum and the high half the sum of sums;
        // starting from 1, a single byte 97 gives 98 and 98, returned as 0x00620062.
        var num  = adler       & 0xFFFFu;
        var num2 = adler >> 16 & 0xFFFFu;
        while (count > 0) {
            var num3 = count < 5552 ? count : 5552;
            count -= num3;
            while (num3-- > 0) {
                num  += buffer[offset++];
                num2 += num;
            }
            num  %= 65521u;
            num2 %= 65521u;
        }
        return num2 << 16 | num;
    }
    protected Adler32() {}
}

internal class ZlibDeflateCodec : ICompressionCodec {
    private readonly DeflateCodec _deflater;
    private readonly int _level;
    private readonly bool _writeHeader;
    private readonly bool _writeChecksum;
    /// <summary>
    /// Bytes output by the current Process call, including header and trailer bytes written through
    /// WriteBigEndian.
    /// </summary>
    private int _written;
    /// <summary>
    /// Holds a header or trailer value that did not fit the caller's buffer, with how many of its
    /// low-order bytes are still owed.
    /// </summary>
    private uint _pendingValue;
    private int _pendingBytes;
    private State _state;
    private bool _largeWindow;
    private bool _trailerPending;
    public ZlibDeflateCodec() {
        _level = 6;
        _deflater = new DeflateCodec(false, _level, 49152);
        _writeHeader = true;
        _writeChecksum = true;
        _state = (_writeHeader ? State.Header : State.Data);
        _largeWindow = false;
    }
    public ZlibDeflateCodec(int level) {
        _level = level;
        _deflater = new DeflateCodec(false, level, 49152);
        _writeHeader = true;
        _writeChecksum = true;
        _state = (_writeHeader ? State.Header : State.Data);
        _largeWindow = false;
    }
    private CodecStatus _status = CodecStatus.Ready;
    private uint _adler = 1u;
    public ZlibDeflateCodec(bool largeWindow, int level, int bufferSize, bool writeHeader, bool writeChecksum) {
        _level = level;
        _deflater = new DeflateCodec(largeWindow, level, bufferSize);
        _writeHeader = writeHeader;
        _writeChecksum = writeChecksum;
        _state = (writeHeader ? State.Header : State.Data);
        _largeWindow = largeWindow;
    }
    public CodecStatus Status => _status;
    public void SetInput(byte[] buffer, int offset, int count, FlushMode flush) {
        // The checksum is taken over uncompressed input as it arrives, before the deflater sees
        // it.
        if (_writeChecksum)
            _adler = Adler32.Update(_adler, buffer, offset, count);
        _deflater.SetInput(buffer, offset, count, flush);
        _status = _deflater.Status;
    }
    public int Process(byte[] output, int offset, int count) {
        _written = 0;
        // Bytes owed from a previous call go out first so header or trailer bytes stay in order.
        if (_pendingBytes > 0) {
            var pending = _pendingBytes;
            _pendingBytes = 0;
            WriteBigEndian(_pendingValue, pending, output, ref offset, ref count);
        }
        while (count > 0) {
            switch (_state) {
            case State.Header: {
                // Worked example for the defaults (15-bit window, level 6): cmf = 7 << 4 | 8 =
                // 0x78, flg = 2 << 6 = 0x80, header 0x7880 = 30848, 30848 % 31 = 3, so 28 is ORed
                // in giving 0x789C, a multiple of 31.
                var    windowBits = (_largeWindow ? 16 : 15) - 8;
                var    method     = 8;
                var    cmf        = windowBits << 4 | method;
                var    levelFlag  = (_level < 2) ? 0 : ((_level == 6) ? 2 : ((_level >= 9) ? 3 : 1));
                var    dictionary = 0;
                var    flg        = levelFlag << 6 | dictionary << 5;
                var    header     = cmf << 8 | flg;
                var    remainder  = header % 31;
                // OR works as addition here because the low five bits of the header are still
                // zero.
                if (remainder > 0)
                    header |= 31 - remainder;
                _state = State.Data;
                WriteBigEndian((uint)header, 2, output, ref offset, ref count);
                break;
            }
            case State.Data: {
                var produced = _deflater.Process(output, offset, count);
                _written += produced;
                // Without a checksum the codec ends as soon as the deflater finishes; with one it
                // moves on to write the trailer in the remaining space.
                if (_deflater.Status == CodecStatus.Finished && _writeChecksum) {
                    offset += produced;
                    count -= produced;
                    _state =  State.Trailer;
                }
                else {
                    _status = _deflater.Status;
                    return _written;
                }
                break;
            }
            case State.Trailer:
                // Set when the trailer was split; a later call that gets here has already sent the
                // rest through the pending path, so it just reports Finished.
                if (_trailerPending) {
                    _trailerPending = false;
                    _status = CodecStatus.Finished;
                    return _written;
                }
                if (WriteBigEndian(_adler, 4, output, ref offset, ref count)) {
                    _status = CodecStatus.Finished;
                    return _written;
                }
                _trailerPending = true;
                break;
            }
        }
        // Reached when the output buffer filled during the header or after a partial trailer, so
        // the caller must call Process again.
        _status = CodecStatus.Running;
        return _written;
    }
    /// <summary>
    /// Writes the top bytes first; if space runs out, the low bytes are saved, e.g. a 4-byte value
    /// with room for 1 leaves 3 pending, and the retry starts at shift 16 to emit the next byte.
    /// </summary>
    private bool WriteBigEndian(uint value, int byteCount, byte[] output, ref int offset, ref int count) {
        for (var i = (byteCount - 1) * 8; i >= 0; i -= 8) {
            if (count == 0)
                break;
            output[offset++] =  (byte)(value >> i);
            byteCount--;
            count--;
            _written++;
        }
        if (byteCount <= 0)
            return true;
        _pendingValue  =  value;
        _pendingBytes  =  byteCount;
        _status        =  CodecStatus.Running;
        return false;
    }
    public int Reset() {
        _adler   = 1u;
        _state   = _writeHeader ? State.Header : State.Data;
        _status  =  CodecStatus.Ready;
        // Returns whatever the deflater's Reset reports.
        return _deflater.Reset();
    }
    private enum State {
        Header,
        Data,
        Trailer
    }
}

internal class ZlibInflateCodec : ICompressionCodec {
    private readonly InflateCodec _inflater;
    private readonly bool _readHeader;
    private readonly bool _readChecksum;
    private byte[] _input;
    private int _inputOffset;
    private int _inputCount;
    private int _skipRemaining;
    private State _state;
    private bool _largeWindow;
    public ZlibInflateCodec() {
        _largeWindow = false;
        _inflater = new InflateCodec(false);
        _readHeader = true;
        _readChecksum = true;
        _state = State.Header;
        _skipRemaining = 2;
    }
    private CodecStatus _status = CodecStatus.Ready;
    private uint _adler = 1u;
    /// <summary>
    /// Collects header or trailer bytes, filled backwards from the end index.
    /// </summary>
    private byte[] _headerBuffer = new byte[4];
    public ZlibInflateCodec(bool largeWindow, bool readHeader, bool readChecksum) {
        _largeWindow = largeWindow;
        _inflater = new InflateCodec(largeWindow);
        _readHeader = readHeader;
        _readChecksum = readChecksum;
        if (readHeader) {
            _state = State.Header;
            _skipRemaining = 2;
        } else
            _state = State.Data;
    }
    public CodecStatus Status => _status;
    public void SetInput(byte[] buffer, int offset, int count, FlushMode flush) {
        for (; _skipRemaining > 0 && count > 0; count--)
            _headerBuffer[--_skipRemaining] = buffer[offset++];
        if (_state == State.Header) {
            if (_skipRemaining != 0)
                return;
            _state = State.Data;
        }
        switch (_state) {
        case State.Data: {
            if (count <= 0)
                return;
            // The input is remembered so Process can hand unread trailing bytes back after the
            // stream ends.
            _input = buffer;
            _inputOffset = offset;
            _inputCount = count;
            _inflater.SetInput(buffer, offset, count, flush);
            _status = _inflater.Status;
            break;
        }
        // Finished only once all four trailer bytes are taken; the bytes left after them are kept
        // in _inputCount, which Reset returns.
        case State.Trailer:
            if (_skipRemaining != 0)
                return;
            _status = CodecStatus.Finished;
            _inputCount = count;
            break;
        }
    }
    public int Process(byte[] output, int offset, int count) {
        var produced = _inflater.Process(output, offset, count);
        _status = _inflater.Status;
        if (!_readChecksum)
            return produced;
        // The checksum covers the decompressed bytes just written to the caller's buffer.
        _adler = Adler32.Update(_adler, output, offset, produced);
        if (_status != CodecStatus.Finished)
            return produced;
        // The inflater's Reset count is treated as the number of unread bytes at the end of the
        // last input; e.g. 100 bytes at offset 0 with 6 unread re-feeds bytes 94 to 99, four going
        // to the trailer and two left over.
        var remaining = _inflater.Reset();
        _state = State.Trailer;
        _skipRemaining = 4;
        _status = CodecStatus.Ready;
        SetInput(_input, _inputOffset + _inputCount - remaining, remaining, FlushMode.None);
        return produced;
    }
    public int Reset() {
        _input = null;
        _adler = 1u;
        if (_readHeader) {
            _state = State.Header;
            _skipRemaining = 2;
        } else
            _state = State.Data;
        _status = CodecStatus.Ready;
        // Returns the count of input bytes left after the trailer, as last recorded.
        return _inputCount;
    }
    private enum State {
        Header,
        Data,
        Trailer
    }
}
