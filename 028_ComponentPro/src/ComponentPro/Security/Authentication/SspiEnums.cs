/*
 * Public SSPI options: context requirement flags that combine with OR, the direction a credential
 * serves, and the data representation.
 */
using System;

namespace ComponentPro.Security.Authentication
{
    [System.Flags]
    public enum SspiContextRequirements
    {
        Delegation = 0x1,
        MutualAuthentication = 0x2,
        Confidentiality = 0x10,
        Connection = 0x800,
        Integrity = 0x10000,
    }

    public enum SspiCredentialUse
    {
        Inbound = 0x1,
        Outbound = 0x2
    }

    public enum SspiDataRepresentation
    {
        /// <summary>
        /// Network is 0, so it is the default value of any SspiDataRepresentation field that is
        /// never set.
        /// </summary>
        Native = 0x00000010,
        Network = 0x00000000,
    }

}
