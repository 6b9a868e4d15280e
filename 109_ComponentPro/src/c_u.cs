/*
 * Pools fixed-size byte buffers. c_244817ad pops a pooled c_if under a lock or, when the pool is
 * empty, allocates a new one outside the lock. Disposing a buffer hands it back through Release.
 */
using System.Collections.Generic;

class c_u
{
    private readonly int bufferSize;
    private readonly Stack<c_if> pool;
    private readonly int maxPoolSize;
    public c_u(int bufferSize, int maxPoolSize)
    {
        this.bufferSize = bufferSize;
        this.maxPoolSize = maxPoolSize;
        pool = new Stack<c_if>();
    }
    public c_if c_244817ad()
    {
        lock (pool)
        {
            if (pool.Count > 0)
            {
                return pool.Pop();
            }
        }
        return new c_u.PooledBuffer(bufferSize, this);
    }
    private void Release(c_u.PooledBuffer buffer)
    {
        lock (pool)
        {
            // A returned buffer is kept only while fewer than maxPoolSize are stored, and a buffer
            // arriving at a full pool is simply dropped. Index and Count are reset so the next
            // taker starts from an empty buffer.
            if (pool.Count < maxPoolSize)
            {
                pool.Push(buffer);
                buffer.Index = 0;
                buffer.Count = 0;
            }
        }
    }
    private class PooledBuffer : c_if
    {
        private readonly c_u owner;
        public PooledBuffer(int size, c_u owner) : base(new byte[size])
        {
            this.owner = owner;
        }
        public override void Dispose()
        {
            owner.Release(this);
        }
    }
}
