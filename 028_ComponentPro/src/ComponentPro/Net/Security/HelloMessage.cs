#if COMPACT_FRAMEWORK

using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
using ComponentPro.Net.Security;

namespace ComponentPro.Net.Security
{
    internal abstract class HelloMessage : HandshakeMessage
    {
        protected const long SuiteMask1 = 0x0007F800;
        protected const long SuiteMask2 = 0x00F807FF;
        protected const long SuiteMask3 = 0x7C00000000FFF800;
        protected const long SuiteMask4 = 0x7C00000000000000;
        protected const long SuiteMask5 = 0x0C00000000080819;
        protected const long SuiteMask6 = 0x00030180;


        public HelloMessage(c_ZHM type)
            : base(type)
        {
        }

        protected static readonly long[] SuiteCodes =
        {
            0x00400000L, 0x00000033L,
            0x00800000L, 0x00000039L,
            0x00000200L, 0x0000002F,
            0x00000400L, 0x00000035,
            0x00004000L, 0x00000032,
            0x00008000L, 0x00000038,
            0x00200000L, 0x00000016,
            0x00000040L, 0x0000000A,
            0x00002000L, 0x00000013,
            0x00000004L, 0x00000005,
            0x00000002L, 0x00000004,
            0x00040000L, 0x00000066,
            0x00100000L, 0x00000015,
            0x00000020L, 0x00000009,
            0x00001000L, 0x00000012,
            0x00000080L, 0x00000062,
            0x00000100L, 0x00000064,
            0x00010000L, 0x00000063,
            0x00020000L, 0x00000065,
            0x00080000L, 0x00000014,
            0x00000001L, 0x00000001,
            0x00000008L, 0x00000006,
            0x00000010L, 0x00000008,
            0x00000800L, 0x00000011,
            0x4000000000000000L, 0x00000018,
            0x2000000000000000L, 0x0000001B,
            0x1000000000000000L, 0x0000001A,
            0x0800000000000000L, 0x00000017,
            0x0400000000000000L, 0x00000019,
        };
    }
}
#endif // COMPACT_FRAMEWORK
