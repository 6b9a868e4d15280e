/*
 * Creates one SSPI authentication object for a package and target name, requiring mutual
 * authentication with native data representation; GetAuthentication returns that same instance
 * every time.
 */
using ComponentPro.Security.Authentication;

internal class SspiContext 
{
    private SspiAuthentication authentication;

    public SspiContext(string package, string targetName)
    {
        this.authentication = new SspiAuthentication(package, SspiTargetDataRepresentation.Native, targetName, SspiContextRequirement.MutualAuthentication, null, null, null);
    }

    public SspiAuthentication GetAuthentication()
    {
        return this.authentication;
    }
}
