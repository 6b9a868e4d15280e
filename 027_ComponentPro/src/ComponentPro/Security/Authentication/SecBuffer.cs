/*
 * Mirrors one array entry of ArrayDataShareBuffer: a length, a type that is always 0 here, and a
 * data pointer.
 */
using System;

using SECURITY_HANDLE = System.IntPtr;

namespace ComponentPro.Security.Authentication
{
    internal struct SecBuffer
    {
        private int Count;
        private int Type;
        private IntPtr Token;
        public SecBuffer(IntPtr pointer, int length)
        {
            Count = length;
            Type = 0;
            Token = pointer;
        }
    }

} // namespace ComponentPro.Security.Authentication 
