/*
 * Handles the read callbacks for a zip entry stream on top of the base read-progress wrapper. Each
 * override reports the number of bytes read as nReadSize and returns true. The two simple-result
 * variants first pass the chunk to OnReadData.
 */
using System;
namespace ComponentPro.Zip
{
    internal class ZipEntryReadStreamProgressWrapper : ReadStreamProgressWrapper
    {
        public ZipEntryReadStreamProgressWrapper(ComponentPro.IO.ProgressFileItem item, 
            bool notificationOnlyWhenValueChanged) : base(item, notificationOnlyWhenValueChanged)
        {
        }

        public override bool ReadStreamResult(uint readMethod, long bytesRead, bool hasException, byte[] buffer, ref long nReadSize, ref byte[] readResultBytes)
        {
            // Copies only the first bytesRead bytes: a 10-byte read from a 4096-byte buffer yields
            // a 10-byte array. This path does not call OnReadData.
            readResultBytes = new byte[bytesRead];
            Array.Copy(buffer, 0, readResultBytes, 0, (int)bytesRead);
            nReadSize = bytesRead;
            return true;
        }

        public override bool ReadStreamSimpleResult(long offset, int bytesRead, bool hasException, byte[] buffer, out long nReadSize)
        {
            bool throwException;
            OnReadData(buffer, offset, bytesRead, out throwException);
            nReadSize = bytesRead;
            return true;
        }

        public override bool ReadStreamSimpleResult(long offset, int bytesRead, ref byte[] buffer, out long nReadSize, out bool hasDataExchangeTask)
        {
            bool throwException;
            OnReadData(buffer, offset, bytesRead, out throwException);
            nReadSize = bytesRead;
            hasDataExchangeTask = false;
            // After reporting the chunk, the caller gets an empty buffer back, and no data
            // exchange task is flagged.
            buffer = new byte[0];
            return true;
        }

        /// <summary>
        /// Ending the stream needs no extra work here.
        /// </summary>
        public override void OnEnd()
        { }
    }

}
