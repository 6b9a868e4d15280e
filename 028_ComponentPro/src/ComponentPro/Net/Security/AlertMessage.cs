#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class AlertMessage : TlsMessage
    {
        private byte alertLevel;
        private byte alertDescription;

        public byte Level
        {
            get { return alertLevel; }
        }

        public byte Description
        {
            get { return alertDescription; }
        }

        public bool IsFatal
        {
            get
            {
                if (alertLevel != 0x01)
                {
                    return true;
                }

                switch (alertDescription)
                {
                    case 0x00:
                    case 0x2A:
                    case 0x2B:
                    case 0x2C:
                    case 0x2D:
                    case 0x2E:
                    case 0x33:
                    case 0x5A:
                    case 0x64:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool IsCloseNotify
        {
            get { return alertDescription == 0x00; }
        }

        public override int Length
        {
            get { return 2; }
        }

        public override void Write(byte[] buffer, int offset)
        {
            buffer[offset] = alertLevel;
            buffer[offset + 1] = alertDescription;
        }

        public AlertMessage(c_VHM level, ComponentPro.Net.AlertDescription description)
            : base(c_THM.c_AGM)
        {
            alertLevel = (byte)level;
            alertDescription = (byte)description;
        }

        public AlertMessage(byte level, byte description)
            : base(c_THM.c_AGM)
        {
            alertLevel = (byte)level;
            alertDescription = (byte)description;
        }
    }
}
#endif // COMPACT_FRAMEWORK
