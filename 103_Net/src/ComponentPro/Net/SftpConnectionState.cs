/*
 * Immutable pair of a connected flag and a native error code, fixed by the internal constructor
 * and exposed only through read-only properties.
 */
namespace ComponentPro.Net
{
    public class SftpConnectionState
    {
        internal SftpConnectionState(bool connected, int nativeErrorCode)
        {
            this.connected = connected;
            this.nativeErrorCode = nativeErrorCode;
        }

        /// <summary>
        /// Shared instance standing for a successful connection: connected is true and the native
        /// error code is 0.
        /// </summary>
        internal static readonly SftpConnectionState Success =
            new SftpConnectionState(true, 0);

        private readonly bool connected = false;
        private readonly int nativeErrorCode = 0;

        public bool Connected
        {
            get
            {
                return this.connected;
            }
        }

        public int NativeErrorCode
        {
            get
            {
                return this.nativeErrorCode;
            }
        }
    }
}
