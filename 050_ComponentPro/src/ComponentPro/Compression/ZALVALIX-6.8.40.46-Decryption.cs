/*
 * Declares c_CUDA, an Exception subclass with no members beyond an empty constructor.
 */
using System;

namespace ComponentPro.Compression
{
    internal class c_CUDA : Exception
    {
        public c_CUDA()
        {

        }
    }
}
