/*
 * Declares an empty static class with no members.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    public static class MetadataUtility
    {
    }
}
