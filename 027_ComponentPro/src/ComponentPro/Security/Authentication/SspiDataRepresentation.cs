/*
 * Native 16 and Network 0 equal the SSPI data representation constants; the default value is
 * Network.
 */
namespace ComponentPro.Security.Authentication
{
    public enum SspiDataRepresentation
    {
        Native = 16,
        Network = 0
    }
}
