#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class ChangeCipherSpecMessage : TlsMessage
    {
        public override int Length
        {
            get { return 1; }
        }

        public override void Write(byte[] buffer, int offset)
        {
            buffer[offset] = 0x01;
        }


        public ChangeCipherSpecMessage()
            : base(c_THM.c_UGM)
        {
        }
    }
}
#endif // COMPACT_FRAMEWORK
