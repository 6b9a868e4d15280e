#if COMPACT_FRAMEWORK
using System;

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal class TlsEventArgs : System.EventArgs
    {
        private c_VFM eventType;
        private c_WFM eventOrigin;
        private c_NWC eventLevel;
        private byte[] data = null;

        public c_VFM EventType
        {
            get { return eventType; }
        }

        public c_YFM EventCategory
        {
            get { return (c_YFM)((int)eventType >> 16); }
        }

        public c_WFM Origin
        {
            get { return eventOrigin; }
        }

        public c_NWC Level
        {
            get { return eventLevel; }
        }

        public byte[] GetData()
        {
            return data;
        }

        public TlsEventArgs(c_VFM type, c_WFM origin, c_NWC level)
        {
            eventType = type;
            eventOrigin = origin;
            eventLevel = level;
        }

        internal TlsEventArgs(c_VFM type, c_WFM origin, c_NWC level, TlsMessage message)
        {
            eventType = type;
            eventOrigin = origin;
            eventLevel = level;
            data = message.ToArray();
        }

        public TlsEventArgs(c_VFM type, c_WFM origin, c_NWC level, byte[] buffer, int offset, int count)
        {
            eventType = type;
            eventOrigin = origin;
            eventLevel = level;
            data = new byte[count];
            System.Array.Copy(buffer, offset, data, 0, count);
        }
    }
}
#endif // COMPACT_FRAMEWORK
