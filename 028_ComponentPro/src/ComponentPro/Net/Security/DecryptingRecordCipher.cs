#if COMPACT_FRAMEWORK
using System;

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class DecryptingRecordCipher : MacRecordCipher
    {
        private System.Security.Cryptography.ICryptoTransform cryptoTransform;
        private int macSize;
        private int blockSize;

        public DecryptingRecordCipher(c_U0 mac, System.Security.Cryptography.ICryptoTransform transform, bool isBlockCipher, ComponentPro.Net.TlsSslProtocol protocol)
            : base(mac, protocol)
        {
            cryptoTransform = transform;
            macSize = mac.c_O1 / 8;
            blockSize = cryptoTransform.InputBlockSize;
            usesPadding = isBlockCipher;

        }

        private bool usesPadding;

        public override bool c_SFM
        {
            get { return !usesPadding; }
        }


        public override System.Security.Cryptography.ICryptoTransform c_X5C
        {
            get { return cryptoTransform; }
        }

        public override int c_LSJ(byte[] record, int recordLength)
        {
            try
            {
                cryptoTransform.TransformBlock(record, 5, recordLength - 5, record, 5);
            }
            catch (System.Exception ex)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecryptionFailed, ex);
            }


            int length = recordLength - macSize;
            bool invalid = false;

            if (usesPadding)
            {
                byte padding = record[recordLength - 1];
                length -= padding + 1;

                if (length < 5)
                {
                    throw new c_PDC(ComponentPro.Net.AlertDescription.BadRecordMac);
                }

                if (Protocol >= ComponentPro.Net.TlsSslProtocol.Tls10)
                {
                    for (int i = length + macSize; i < recordLength; ++i)
                    {
                        if (record[i] != padding)
                        {
                            invalid = true;
                        }
                    }
                }

                if (Protocol >= ComponentPro.Net.TlsSslProtocol.Tls11)
                {
                    length -= blockSize;

                    if (length < 5)
                    {
                        throw new c_PDC(ComponentPro.Net.AlertDescription.BadRecordMac);
                    }

                    System.Array.Copy(record, 5 + blockSize, record, 5, length - 5 + macSize);
                }
            }

            record[3] = (byte)((length - 5) >> 8);
            record[4] = (byte)((length - 5) & 0xFF);

            byte[] mac = ComputeMac(record, 0, length);

            for (int i = 0; i < macSize; ++i)
            {
                if (record[length + i] != mac[i])
                {
                    invalid = true;
                }
            }

            if (invalid)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.BadRecordMac);
            }

            IncrementSequenceNumber();
            return length;
        }

        public override void c_ENB()
        {
            cryptoTransform.Dispose();
            base.c_ENB();
        }
    }
}
#endif // COMPACT_FRAMEWORK
