#if COMPACT_FRAMEWORK
using System;


using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal abstract class MacRecordCipher : c_LFM
    {
        private ComponentPro.Net.TlsSslProtocol protocolVersion;
        private c_U0 macAlgorithm;
        private byte[] sequenceNumber = new byte[8];

        public MacRecordCipher(c_U0 mac, ComponentPro.Net.TlsSslProtocol protocol)
        {
            macAlgorithm = mac;
            protocolVersion = protocol;
        }

        public ComponentPro.Net.TlsSslProtocol Protocol
        {
            get { return protocolVersion; }
        }

        public byte[] SequenceNumber
        {
            get { return sequenceNumber; }
        }

        public void IncrementSequenceNumber()
        {
            for (int i = 7; i >= 0; --i)
            {
                if (sequenceNumber[i] < 0xFF)
                {
                    ++sequenceNumber[i];
                    return;
                }
                sequenceNumber[i] = 0x00;
            }

            Array.Clear(sequenceNumber, 0, 8);
        }

        public byte[] ComputeMac(byte[] buffer, int offset, int count)
        {
            macAlgorithm.c_N1();
            macAlgorithm.c_J1(sequenceNumber, 0, 8);

            if (protocolVersion >= ComponentPro.Net.TlsSslProtocol.Tls10)
            {
                macAlgorithm.c_J1(buffer, offset, count);
            }
            else
            {
                macAlgorithm.c_J1(buffer, offset, 1);
                macAlgorithm.c_J1(buffer, offset + 3, count - 3);
            }

            return macAlgorithm.c_K1();
        }

        public override void c_ENB()
        {
            macAlgorithm.Dispose();
            base.c_ENB();
        }
    }
}
#endif // COMPACT_FRAMEWORK
