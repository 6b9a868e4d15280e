/*
 * Native record of a reserved field kept at zero, a size and a data pointer.
 */
using System;

namespace ComponentPro.Net
{
    internal struct c_LOA
    {
        private int _reserved;
        private int _size;
        private IntPtr _data;

        public c_LOA(IntPtr buffer, int size)
        {
            _reserved = 0;
            _size = size;
            _data = buffer;
        }
    }
}
