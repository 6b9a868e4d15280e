/*
 * Native identity record, laid out in declaration order as the default sequential struct layout,
 * where each string is marshalled as a wide-character pointer followed by its length.
 */
using System.Runtime.InteropServices;

namespace ComponentPro.Net
{
    /// <summary>
    /// Native authentication identity: user, domain and password with their lengths.
    /// </summary>
    internal struct c_EOA
    {
        /// <summary>
        /// The order user, domain, password, each followed by its length, then the flag, fixes the
        /// native layout; reordering fields changes it.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string c_V4;
        internal int c_OQA;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string c_Z4;
        internal int c_QQA;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string c_X4;
        internal int c_PQA;
        internal int c_RQA;

        internal c_EOA(string userName, string password, string domain)
        {
            c_V4 = userName;
            // Lengths count characters, not bytes, and are 0 for null strings; "abc" gives 3.
            c_OQA = userName == null ? 0 : userName.Length;
            c_X4 = password;
            c_PQA = password == null ? 0 : password.Length;
            c_Z4 = domain;
            c_QQA = domain == null ? 0 : domain.Length;
            // Unicode strings
            c_RQA = 2;
        }
    }
}
