#if COMPACT_FRAMEWORK
using System;
using System.Collections;

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class ClientHelloMessage : HelloMessage
    {
        private int version;
        private byte[] random;
        private byte[] sessionId;
        private byte[] cipherSuites;
        private byte[] compressionMethods;

        public override int Length
        {
            get { return 42 + sessionId.Length + cipherSuites.Length + compressionMethods.Length; }
        }

        public int Version
        {
            get { return version; }
        }

        public byte[] Random
        {
            get { return random; }
        }

        public byte[] SessionId
        {
            get { return sessionId; }
        }

        public byte[] CompressionMethods
        {
            get { return compressionMethods; }
        }

        public byte[] CipherSuites
        {
            get { return cipherSuites; }
        }

        public override void Write(byte[] buffer, int offset)
        {
            base.Write(buffer, offset);

            buffer[offset + 4] = (byte)((version >> 8) & 0xFF);
            buffer[offset + 5] = (byte)((version) & 0xFF);
            offset += 6;

            random.CopyTo(buffer, offset);
            offset += random.Length;

            buffer[offset] = (byte)sessionId.Length;
            sessionId.CopyTo(buffer, offset + 1);
            offset += 1 + sessionId.Length;

            buffer[offset] = (byte)(cipherSuites.Length >> 8);
            buffer[offset + 1] = (byte)(cipherSuites.Length & 0xFF);
            cipherSuites.CopyTo(buffer, offset + 2);
            offset += 2 + cipherSuites.Length;

            buffer[offset] = (byte)compressionMethods.Length;
            compressionMethods.CopyTo(buffer, offset + 1);
        }

        private void ParseSsl2(byte[] buffer, int offset, int count)
        {
            if (count < 9)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    String.Format("Invalid {0} message.", "ClientHello"));
            }

            version = ((buffer[offset + 1] << 8) + buffer[offset + 2]) & 0xFFFF;

            int suitesLength = ((buffer[offset + 3] << 8) + buffer[offset + 4]) & 0xFFFF;
            int sessionIdLength = ((buffer[offset + 5] << 8) + buffer[offset + 6]) & 0xFFFF;
            int challengeLength = ((buffer[offset + 7] << 8) + buffer[offset + 8]) & 0xFFFF;

            int suitesSpan = ((suitesLength + 2) / 3) * 3;
            if (9 + suitesSpan + sessionIdLength + challengeLength > count)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    String.Format("Invalid {0} message.", "ClientHello"));
            }

            ArrayList suiteList = new ArrayList();
            int position = offset + 9;
            for (int i = 0; i < suitesLength; i += 3)
            {
                if (buffer[position] == 0)
                {
                    suiteList.Add(buffer[position + 1]);
                    suiteList.Add(buffer[position + 2]);
                }
                position += 3;
            }
            cipherSuites = (byte[])suiteList.ToArray(typeof(byte));

            sessionId = new byte[sessionIdLength];
            System.Array.Copy(buffer, position, sessionId, 0, sessionIdLength);
            position += sessionIdLength;

            random = new byte[32];
            if (challengeLength > 0)
            {
                if (challengeLength <= 32)
                {
                    System.Array.Copy(buffer, position, random, 32 - challengeLength, challengeLength);
                }
                else
                {
                    System.Array.Copy(buffer, position + challengeLength - 32, random, 0, 32);
                }
            }
            position += challengeLength;

            compressionMethods = new byte[] { }; // No compression.
        }

        public ClientHelloMessage(byte[] buffer, int offset, int count)
            : base(c_ZHM.c_HGM)
        {
            if (buffer[offset + 1] >= 2)
            {
                ParseSsl2(buffer, offset, count);
                return;
            }

            if (count < 39)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    String.Format("Invalid {0} message.", "ClientHello"));
            }

            if (buffer[38 + offset] < 0 || buffer[38 + offset] > 32 || count - buffer[38 + offset] - 42 < 0)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    "Message with invalid SessionID.");
            }

            int end = offset + count;

            version = ((buffer[offset + 4] << 8) + buffer[offset + 5]) & 0xFFFF;

            random = new byte[32];
            Array.Copy(buffer, offset + 6, random, 0, 32);
            offset += 38;

            int length = buffer[offset];
            sessionId = new byte[length];
            offset++;

            if (length > 0)
            {
                Array.Copy(buffer, offset, sessionId, 0, length);
                offset += length;
            }

            length = ((buffer[offset] << 8) + buffer[offset + 1]) & 0xFFFF;
            if (offset + 2 + length + 1 > end)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    String.Format("Invalid {0} message.", "ClientHello"));
            }
            cipherSuites = new byte[length];
            offset += 2;

            if (length > 0)
            {
                Array.Copy(buffer, offset, cipherSuites, 0, length);
                offset += length;
            }

            length = buffer[offset];
            if (offset + 1 + length > end)
            {
                throw new c_PDC(ComponentPro.Net.AlertDescription.DecodeError, 
                    String.Format("Invalid {0} message.", "ClientHello"));
            }
            compressionMethods = new byte[length];
            offset++;

            if (length > 0)
            {
                Array.Copy(buffer, offset, compressionMethods, 0, length);
                offset += length;
            }
        }

        public ClientHelloMessage(ComponentPro.Net.TlsSslProtocol protocol, ComponentPro.Net.TlsSslCipherSuite suites, byte[] requestedSessionId, int preferredSuite)
            : base(c_ZHM.c_HGM)
        {
            version = (int)protocol;

            TimeSpan elapsed = System.DateTime.UtcNow - new System.DateTime(0x7B2, 1, 1);
            long seconds = (long)elapsed.TotalSeconds;

            random = new byte[32];
            random[0] = (byte)((seconds >> 24) & 0xFF);
            random[1] = (byte)((seconds >> 16) & 0xFF);
            random[2] = (byte)((seconds >> 8) & 0xFF);
            random[3] = (byte)((seconds) & 0xFF);
            c_VHC.c_VTH(random, 4, 28);
            

            if (requestedSessionId == null)
            {
                sessionId = new byte[] { };
            }
            else
            {
                sessionId = requestedSessionId;
            }

            ArrayList suiteList = new ArrayList();
            {
                for (int i = 0; i < HelloMessage.SuiteCodes.Length; i += 2)
                {
                    long flag = HelloMessage.SuiteCodes[i];
                    int code = (int)HelloMessage.SuiteCodes[i + 1];

                    if (code != preferredSuite && (((long)suites & flag) != 0))
                    {
                        suiteList.Add((byte)(code >> 8));
                        suiteList.Add((byte)(code & 0xFF));
                    }
                }
            }

            if (preferredSuite >= 0)
            {
                suiteList.Insert(0, (byte)(preferredSuite & 0xFF));
                suiteList.Insert(0, (byte)(preferredSuite >> 8));
            }

            cipherSuites = (byte[])suiteList.ToArray(typeof(byte));

            compressionMethods = new byte[1] { 0x00 };
        }
    }
}
#endif // COMPACT_FRAMEWORK
