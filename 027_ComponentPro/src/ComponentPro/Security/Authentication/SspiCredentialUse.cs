/*
 * Inbound 1 and Outbound 2 equal SSPI's SECPKG_CRED_INBOUND and SECPKG_CRED_OUTBOUND.
 */
namespace ComponentPro.Security.Authentication
{
    public enum SspiCredentialUse
    {
        Inbound = 1,
        Outbound
    }
}
