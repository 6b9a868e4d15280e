/*
 * Base for compression methods, with c_ZOA as a shared instance that passes data through without
 * compressing it.
 */
using System.Security.Cryptography;

namespace ComponentPro.Net
{
    /// <summary>
    /// Base class of the compression methods.
    /// </summary>
    internal abstract class c_LFM
    {
        public abstract int c_LSJ(byte[] data, int count);

        public abstract bool c_SFM
        {
            get;
        }

        public abstract ICryptoTransform c_X5C
        {
            get;
        }

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        public virtual void c_ENB()
        {
        }

        protected c_LFM()
        {
        }

        /// <summary>
        /// One static instance serves all callers.
        /// </summary>
        public static readonly c_LFM c_ZOA = new NoCompression();

        private class NoCompression : c_LFM
        {
            public override int c_LSJ(byte[] data, int count)
            {
                // Leaves data untouched and reports the input count as the output length.
                return count;
            }

            public override bool c_SFM
            {
                get { return true; }
            }

            public override ICryptoTransform c_X5C
            {
                // No transform is provided for the pass-through case.
                get { return null; }
            }

            public NoCompression()
            {
            }
        }
    }
}
