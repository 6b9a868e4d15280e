#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class HelloRequestMessage : HandshakeMessage
    {
        public override int Length
        {
            get { return 4; }
        }

        public override void Write(byte[] buffer, int offset)
        {
            base.Write(buffer, offset);
        }

        public HelloRequestMessage(byte[] buffer, int offset, int count)
            : base(c_ZHM.c_GGM)
        {
        }

        public HelloRequestMessage()
            : base(c_ZHM.c_GGM)
        {
        }
    }
}
#endif // COMPACT_FRAMEWORK
