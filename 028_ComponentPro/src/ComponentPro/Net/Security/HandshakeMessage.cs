#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal abstract class HandshakeMessage : TlsMessage
    {
        private c_ZHM handshakeType;


        public override void Write(byte[] buffer, int offset)
        {
            int length = Length - 4;
            buffer[offset] = (byte)handshakeType;
            buffer[offset + 1] = (byte)((length >> 16) & 0xFF);
            buffer[offset + 2] = (byte)((length >> 8) & 0xFF);
            buffer[offset + 3] = (byte)((length) & 0xFF);
        }


        public c_ZHM HandshakeType
        {
            get { return handshakeType; }
        }


        public HandshakeMessage(c_ZHM type)
            : base(c_THM.c_CTH)
        {
            handshakeType = type;
        }

        public static HandshakeMessage Parse(byte[] buffer, int offset, int count)
        {
            switch (buffer[offset])
            {
                case 0:  // HelloRequest
                    return new HelloRequestMessage(buffer, offset, count);

                case 1:  // ClientHello
                    return new ClientHelloMessage(buffer, offset, count);

                case 2:  // ServerHello
                    return new c_CJM(buffer, offset, count);

                case 11: // Certificate
                    return new c_DJM(buffer, offset, count);

                case 12: // ServerKeyExchange
                    return new c_EJM(buffer, offset, count);

                case 13: // CertificateRequest
                    return new c_FJM(buffer, offset, count);

                case 14: // ServerHelloDone
                    return new c_GJM(buffer, offset, count);

                case 15: // CertificateVerify
                    return new c_HJM(buffer, offset, count);

                case 16: // ClientKeyExchange
                    return new c_JJM(buffer, offset, count);

                case 20: // Finished
                    return new c_KJM(buffer, offset, count);

                default:
                    return null;
            }
        }
    }
}
#endif // COMPACT_FRAMEWORK
