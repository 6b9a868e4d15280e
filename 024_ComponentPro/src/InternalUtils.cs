using System;
using System.Text;

namespace ComponentPro
{
    /// <summary>
    /// Helpers of the mail clients (written from their calls in Pop3 and Imap).
    /// </summary>
    internal static class InternalUtils
    {
        /// <summary>
        /// Called after the licence check when a client is made. The mail licence state is kept by
        /// UltimateLicenseManager, so nothing is left to set up here.
        /// </summary>
        public static void InitLicenses()
        {
        }

        /// <summary>The system's default encoding.</summary>
        public static Encoding SystemEncoding
        {
            get { return Encoding.Default; }
        }

        /// <summary>The encoding of a charset name.</summary>
        public static Encoding GetEncoding(string name)
        {
            return Encoding.GetEncoding(name);
        }

        public static ArgumentOutOfRangeException GetArgumentOutOfRangeException(string paramName, object actualValue, string message)
        {
            return new ArgumentOutOfRangeException(paramName, actualValue, message);
        }
    }
}

namespace ComponentPro
{
    /// <summary>Socket helpers of the mail clients' exceptions (written from their calls).</summary>
    internal static class Utils
    {
        /// <summary>The socket error's message with its error code.</summary>
        public static string GetSocketErrorMessage(System.Net.Sockets.SocketException exception)
        {
            return string.Format("{0} (socket error {1}).", exception.Message.TrimEnd('.'), exception.SocketErrorCode);
        }
    }
}
