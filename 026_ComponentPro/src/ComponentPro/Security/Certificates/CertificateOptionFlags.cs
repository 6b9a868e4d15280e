/*
 * Bit-flag values for certificate options that combine with bitwise OR; test a member with a
 * bitwise AND.
 */
using System;

namespace ComponentPro.Security.Certificates
{
    [Flags]
    enum CertificateOptionFlags
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option4 = 4,
        /// <summary>
        /// Equals 7, the three low bits together.
        /// </summary>
        Options1To4 = Option4 | Option2 | Option1,
        Option8 = 8,
        Option16 = 16,
        Option32 = 32,
        Option128 = 128,
        Option256 = 256,
        Option512 = 512,
        Option1024 = 1024,
        Option2048 = 2048,
        /// <summary>
        /// 3840 is 256 + 512 + 1024 + 2048, so it covers those four single-bit members.
        /// </summary>
        Mask0F00 = 3840,
        Option32768 = 32768,
        Option16384 = 16384,
        Option10000000 = 268435456,
        Option20000000 = 536870912,
        Option40000000 = 1073741824
    }
}
