// Stand-in: Windows SSPI (Kerberos) for the gss-* key exchanges of GssKeyExchange, which call only its constructor. SSPI does
// not exist here and the server offers no gss-* method, so this holds the context's settings and does nothing else.
namespace ComponentPro.Security.Authentication
{
    internal enum SspiTargetDataRepresentation
    {
        Network,
        Native
    }

    [System.Flags]
    internal enum SspiContextRequirement
    {
        None = 0,
        MutualAuthentication = 2
    }

    internal class SspiAuthentication
    {
        private readonly string package;
        private readonly string targetName;

        public SspiAuthentication(string package, SspiTargetDataRepresentation representation, string targetName,
            SspiContextRequirement requirements, object credential, string userName, string password)
        {
            this.package = package;
            this.targetName = targetName;
        }
    }
}
