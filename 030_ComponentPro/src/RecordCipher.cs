/*
 * Contract for transforming a record in place: Process takes the record buffer and its current
 * length and returns the new length. Null is a shared pass-through that returns the length
 * unchanged and reports no transform.
 */
using System.Security.Cryptography;

using ComponentPro.Net;

internal abstract class RecordCipher
{
    public static readonly RecordCipher Null = new NullRecordCipher();

    public abstract int Process(byte[] record, int length);
    public abstract bool IsStream { get; }
    public abstract ICryptoTransform Transform { get; }

    /// <summary>
    /// Subclasses release their own keys and transforms here and then call this base version.
    /// </summary>
    public virtual void Clear()
    {

    }

    #region Inner Class

    private class NullRecordCipher : RecordCipher
    {
        public override int Process(byte[] record, int length)
        {
            return length;
        }

        public override bool IsStream
        {
            get { return true; }
        }


        public override ICryptoTransform Transform
        {
            get { return null; }
        }
    }
    #endregion

}
