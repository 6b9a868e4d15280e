/*
 * Extends MemoryStream into a byte queue. Callers append with the stream's Write and peek with the
 * indexer or GetRange. Remove then drops consumed bytes from the front and shifts the rest down,
 * so unread data always starts at index zero.
 */
using System;
using System.IO;
internal class ByteBufferStream:
    MemoryStream {
    public ByteBufferStream() {
    }
    public ByteBufferStream(int capacity)
    : base(capacity)
    {
    }
    public byte this[int index] {
        get {
            return GetBuffer()[index];
        }
    }
    public void Remove(int count) {
        if (count < 0) {
            throw new ArgumentException();
        }
        if (count > Length) {
            throw new ArgumentException();
        }
        var remaining = (int)Length - count;
        if (remaining == 0) {
            SetLength(0);
            return;
        }
        var data = GetBuffer();
        Array.Copy(data, count, data, 0, remaining);
        // SetLength also pulls Position back to the new length, so Write calls made after Remove
        // or Clear append right after the kept bytes.
        SetLength(remaining);
    }
    public byte[] GetRange(int offset, int count) {
        if (offset + count > Length) {
            throw new ArgumentException();
        }
        var data = GetBuffer();
        var result = new byte[count];
        Array.Copy(data, offset, result, 0, count);
        return result;
    }
    public void Clear() {
        SetLength(0);
    }
}
