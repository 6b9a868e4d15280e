/*
 * Flags: Password 1, PublicKey 2, External 4; Any = 7 combines all three.
 */
using System;

namespace ComponentPro.Net.Servers
{
    [Flags]
    public enum AuthenticationMethods
    {
        None = 0,
        Password = 1,
        PublicKey = 2,
        External = 4,
        Any = 7
    }
}
