/*
 * Keeps a bounded stack of reusable fixed-size buffers. c_244817ad pops a pooled buffer or makes a
 * new one. Disposing that buffer hands it back through Release, which keeps it only while fewer
 * than maxPooled are stored.
 */
using System;
using System.Collections.Generic;

internal class c_dc
{
    private readonly int bufferSize;
    
    private readonly Stack<c_dq> pool;
    
    private readonly int maxPooled;
    
    public c_dc(int bufferSize, int maxPooled)
        : base()
    {
        this.bufferSize = bufferSize;
        this.maxPooled = maxPooled;
        this.pool = new Stack<c_dq>();
    }
    
    /// <summary>
    /// The lock covers only the pop; a fresh buffer is allocated outside it.
    /// </summary>
    public c_dq c_244817ad()
    {
        lock (this.pool)
        {
            if (this.pool.Count > 0)
            {
                return this.pool.Pop();
            }
        }
        return new c_dc.PooledBuffer(this.bufferSize, this);
    }
    
    private void Release(c_dc.PooledBuffer buffer)
    {
        lock (this.pool)
        {
            // When the pool is full the buffer is not kept; with maxPooled 0 nothing is reused.
            if (this.pool.Count < this.maxPooled)
            {
                this.pool.Push(buffer);
                // Index and Count are reset inside the lock, so whoever pops the buffer next gets
                // it empty.
                buffer.Index = 0;
                buffer.Count = 0;
            }
        }
    }
    
    private class PooledBuffer : c_dq
    {
        private readonly c_dc owner;
        
        public PooledBuffer(int size, c_dc owner)
            : base(new byte[size])
        {
            this.owner = owner;
        }
        
        /// <summary>
        /// Dispose returns the buffer to its pool instead of freeing it.
        /// </summary>
        public override void Dispose()
        {
            this.owner.Release(this);
        }
    }
}
