/*
 * Holds serializable Telnet connection settings on top of the SSL base, and by default allows TLS
 * 1.0, 1.1 and 1.2.
 */
using System;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
    [Serializable]
    public class TelnetConfig : SslConfigBase
    {
        private bool raiseEventsFromCurrentThread;

        public TelnetConfig()
        {
            AllowedTlsVersions = TlsSslVersion.TLS10 | TlsSslVersion.TLS11 | TlsSslVersion.TLS12;
        }

        /// <summary>
        /// Exposes the base Clone to this assembly only.
        /// </summary>
        internal SslConfigBase CloneConfig()
        {
            return Clone();
        }

        /// <summary>
        /// The value is only stored here; nothing in this class reads it.
        /// </summary>
        public bool RaiseEventsFromCurrentThread
        {
            get { return raiseEventsFromCurrentThread; }
            set { raiseEventsFromCurrentThread = value; }
        }
    }
}
