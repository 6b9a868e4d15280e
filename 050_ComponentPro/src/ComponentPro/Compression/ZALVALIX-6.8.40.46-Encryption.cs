/*
 * Declares c_DUDA, an Exception subclass with no members beyond an empty constructor.
 */
using System;

namespace ComponentPro.Compression
{
    internal class c_DUDA : Exception
    {
        public c_DUDA()
        {

        }
    }
}
