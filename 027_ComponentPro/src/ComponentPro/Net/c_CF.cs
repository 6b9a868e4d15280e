/*
 * Event arguments that carry a channel number and a slice of a caller's byte array, and pass an
 * AsyncOperation to the AsyncEventArgs base.
 */
using System;
using ComponentPro.Net;
using System.ComponentModel;

namespace ComponentPro.Net
{
    internal class c_CF : AsyncEventArgs
    {
        private readonly byte[] data;
        private readonly int offset;
        private readonly int count;

        private readonly int channelNumber;

        /// <summary>
        /// Builds a fresh array and copies count bytes from offset into it on each call, so each
        /// caller gets its own bytes while the stored array is only referenced.
        /// </summary>
        public byte[] c_LMC()
        {
            byte[] copy = new byte[count];
            Array.Copy(data, offset, copy, 0, count);
            return copy;
        }

        public int c_MMC { get { return channelNumber; } }

        internal c_CF(AsyncOperation asyncOperation, int channelNumber, byte[] buffer, int offset, int count) : base(asyncOperation)
        {
            this.channelNumber = channelNumber;
            data = buffer;
            this.offset = offset;
            this.count = count;
        }
    }
}
