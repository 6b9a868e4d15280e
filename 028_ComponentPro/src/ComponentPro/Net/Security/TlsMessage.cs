#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal abstract class TlsMessage
    {
        private c_THM contentType;

        public abstract int Length
        {
            get;
        }

        public abstract void Write(byte[] buffer, int offset);

        public c_THM ContentType
        {
            get { return contentType; }
        }

        public byte[] ToArray()
        {
            byte[] data = new byte[Length];
            Write(data, 0);
            return data;
        }

        public TlsMessage(c_THM type)
        {
            contentType = type;
        }
    }
}
#endif // COMPACT_FRAMEWORK
