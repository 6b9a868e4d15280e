/*
 * Fixed-size FIFO ring of bytes: Write appends after the stored data and Read takes from the
 * front, both wrapping past the end of the array under one lock. head marks the oldest byte and
 * count the stored bytes, and the write position is derived from these two rather than kept.
 */
using System;
internal class CircularBuffer {
    private readonly byte[] buffer;
    private int head;
    private int count;
    public int Capacity {
        get {
            return buffer.Length;
        }
    }
    public int FreeSpace {
        get {
            return buffer.Length - count;
        }
    }
    public int Count {
        get {
            return count;
        }
    }
    private readonly object syncRoot = new object();
    public CircularBuffer(int capacity) {
        buffer = new byte[capacity];
    }
    public void Write(byte[] data, int offset, int length) {
        lock (syncRoot) {
            // A write that doesn't fit throws and stores nothing, while Read simply returns fewer
            // bytes than asked.
            if (length > FreeSpace) {
                throw new InvalidOperationException("Not enough space in the buffer.");
            }
                // Example: capacity 8, head 6, count 1 gives tail 7, and writing 3 bytes puts 1 at
                // index 7 and 2 at indices 0 and 1.
                var tail = (head + count) % buffer.Length;
            count += length;
                var spaceToEnd = buffer.Length - tail;
            if (length <= spaceToEnd) {
                Array.Copy(data, offset, buffer, tail, length);
            }
            else {
                Array.Copy(data, offset, buffer, tail, spaceToEnd);
                Array.Copy(data, offset + spaceToEnd, buffer, 0, length - spaceToEnd);
            }
        }
    }
    public int Read(byte[] data, int offset, int length) {
        lock (syncRoot) {
            length = Math.Min(length, count);
            if (length == 0) {
                return 0;
            }
                var dataToEnd = buffer.Length - head;
            if (length <= dataToEnd) {
                Array.Copy(buffer, head, data, offset, length);
                head = (head + length) % buffer.Length;
            }
            else {
                Array.Copy(buffer, head, data, offset, dataToEnd);
                // After a wrapped read, head equals the bytes still to copy from index zero:
                // capacity 8, head 6, reading 4 copies 2 from index 6, sets head to 2, then copies
                // 2 from index 0.
                head = length - dataToEnd;
                Array.Copy(buffer, 0, data, offset + dataToEnd, head);
            }
            count -= length;
            return length;
        }
    }
}
