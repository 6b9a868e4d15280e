/*
 * Public SSPI context requirement flags whose values equal the Windows ISC_REQ bits, so a
 * combination passes on as a bit mask.
 */
using System;

namespace ComponentPro.Security.Authentication
{
    [Flags]
    public enum SspiContextRequirements
    {
        Delegation = 1,
        MutualAuthentication = 2,
        Confidentiality = 16,
        Connection = 2048,
        Integrity = 65536
    }
}
