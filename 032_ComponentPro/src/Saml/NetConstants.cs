/*
 * Groups compile-time string constants naming the platform, trial marker, component and version.
 */
namespace ComponentPro.Saml
{
    internal sealed class NetConstants
    {
        public const string NET = ".NET Core/Standard";
        public const string Trial = "(Trial)";
        public const string Saml = "Saml";
        public const string Version = "7.0.45.226";
    }
}
