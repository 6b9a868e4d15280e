/*
 * Keeps an element's content as raw bytes. While reading, c_P8C opens a buffer, c_BLD appends to
 * it, nested parts go through a ChunkAppender that writes into that same buffer, and c_ZBB turns
 * the buffer into Value, so c_P8C must run before the other two. Writing hands Value to the writer
 * unchanged.
 */
using System;
using System.IO;
internal class RawData : c_AM, c_ZK {
    private byte[] data;
    private System.IO.MemoryStream buffer;
    private c_AM appender;
    public RawData(byte[] data) {
        if (data == null) {
            throw new System.ArgumentNullException("data");
        }
        this.data = data;
    }
    internal RawData() {
    }
    public RawData Clone() {
        RawData copy = new RawData();
        // The copy gets its own array, so changing one object's bytes leaves the other alone; a
        // read in progress is not carried over.
        if (this.data != null) {
            copy.data = (byte[])this.data.Clone();
        }
        return copy;
    }
    public void c_P8C(c_YK type, bool constructed, int tag) {
        this.buffer = new System.IO.MemoryStream();
    }
    public c_ZK c_ALD(c_YK type, bool constructed, int tag) {
        if (this.appender == null) {
            this.appender = new RawData.ChunkAppender(this);
        }
        return this.appender;
    }
    public void c_BLD(byte[] bytes, int offset, int count) {
        this.buffer.Write(bytes, offset, count);
    }
    public virtual void c_ZBB() {
        this.data = this.buffer.ToArray();
        this.buffer = null;
        this.appender = null;
    }
    public byte[] Value {
        get {
            return this.data;
        }
    }
    void c_ZK.c_EOC(c_FM writer) {
        writer.c_QYD(this.data);
    }
    private class ChunkAppender : c_AM, c_ZK {
        private readonly RawData owner;
        public void c_P8C(c_YK type, bool constructed, int tag) {
        }
        public ChunkAppender(RawData owner) {
            this.owner = owner;
        }
        /// <summary>
        /// Returning itself flattens any depth of nesting into the owner's buffer, while its empty
        /// c_ZBB leaves finishing to the owner.
        /// </summary>
        public c_ZK c_ALD(c_YK type, bool constructed, int tag) {
            return this;
        }
        public void c_BLD(byte[] bytes, int offset, int count) {
            this.owner.c_BLD(bytes, offset, count);
        }
        public void c_ZBB() {
        }
        void c_ZK.c_EOC(c_FM writer) {
        }
    }
}
