/*
 * Public session states: Ready is set to 4, so Closed is 5 and no member has the value 3.
 */
namespace ComponentPro.Net
{
        public enum SecureShellSessionState
        {
                None,
                Connecting,
                KeyExchange,
                Ready = 4,
                Closed
        }
}
