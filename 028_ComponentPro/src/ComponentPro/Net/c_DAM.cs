/*
 * Event arguments carrying an id and a slice of a byte buffer described by an offset and a count.
 */
using System;
using ComponentPro;

namespace ComponentPro.Net
{
    internal class c_DAM : AsyncEventArgs
    {
        private readonly byte[] _buffer;
        private readonly int _offset;
        private readonly int _count;

        public byte[] c_OVA()
        {
            // Each call returns a new array; offset 4 and count 3 yield buffer bytes 4 to 6.
            byte[] data = new byte[_count];
            Array.Copy(_buffer, _offset, data, 0, _count);
            return data;
        }

        private readonly int _id;

        public int c_NDM
        {
            get { return _id; }
        }

        internal c_DAM(AsyncOperation asyncOperation, int id, byte[] buffer, int offset, int count) : base(asyncOperation)
        {
            _id = id;

            _buffer = buffer;
            _offset = offset;
            _count = count;
        }
    }
}
