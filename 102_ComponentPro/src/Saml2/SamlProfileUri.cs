using System;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the SAML profiles URI's in the SAML2 specifcation.
  /// </summary>
  public static class SamlProfileUri
  {
    /// <summary>Single Sign-On on the browser profile URI</summary>
    public const string SsoBrowser = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:browser";
    /// <summary>Single Sign-On on the Enhanced Client/Proxy (ECP) profile URI</summary>
    public const string SsoEcp = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:ecp";
    /// <summary>Single Logout profile URI</summary>
    public const string SsoLogout = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:logout";
    /// <summary>NameID Management profile URI</summary>
    public const string NameIdManagement = "urn:oasis:names:tc:SAML:2.0:profiles:SSO:nameid-mgmt";
    /// <summary>Artifact Resolution profile URI</summary>
    public const string Artifact = "urn:oasis:names:tc:SAML:2.0:profiles:artifact";
    /// <summary>Query/response profile URI</summary>
    public const string Query = "urn:oasis:names:tc:SAML:2.0:profiles:query";
    /// <summary>NameID Mapping profile URI</summary>
    public const string NameIdMapping = "urn:oasis:names:tc:SAML:2.0:profiles:nameidmapping";
    /// <summary>Basic SAML attribute profile URI</summary>
    public const string BasicAttribute = "urn:oasis:names:tc:SAML:2.0:profiles:attribute:basic";
    /// <summary>X.500 attribute profile URI</summary>
    public const string X500 = "urn:oasis:names:tc:SAML:2.0:profiles:attribute:X500";
    /// <summary>UUID attribute profile URI</summary>
    public const string Uuid = "urn:oasis:names:tc:SAML:2.0:profiles:attribute:UUID";
    /// <summary>DCE-PAC attribute profile URI</summary>
    public const string Dce = "urn:oasis:names:tc:SAML:2.0:profiles:attribute:DCE";
    /// <summary>XACML attribute profile URI</summary>
    public const string Xacml = "urn:oasis:names:tc:SAML:2.0:profiles:attribute:XACML";

    /// <summary>
    /// Converts the specified SAML2 profile type to its equivalent SAML profile URI.
    /// </summary>
    /// <param name="profile">SAML2 <see cref="SamlProfileType"/>.</param>
    /// <returns>The SAML profile URI string equivalent to the specified profile.</returns>
    public static string ProfileToUri(SamlProfileType profile)
    {
      // Each case must stay paired with the matching case in UriToProfile so that conversions
      // round-trip.
      switch (profile)
      {
        case SamlProfileType.SsoBrowser:
          return SamlProfileUri.SsoBrowser;
        case SamlProfileType.SsoEcp:
          return SamlProfileUri.SsoEcp;
        case SamlProfileType.SsoLogout:
          return SamlProfileUri.SsoLogout;
        case SamlProfileType.NameIdManagement:
          // This refers to the unqualified constant of this class, which is the same value as the
          // qualified form used elsewhere.
          return NameIdManagement;
        case SamlProfileType.Artifact:
          return SamlProfileUri.Artifact;
        case SamlProfileType.Query:
          return SamlProfileUri.Query;
        case SamlProfileType.NameIdMapping:
          return NameIdMapping;
        case SamlProfileType.BasicAttribute:
          return BasicAttribute;
        case SamlProfileType.X500:
          return SamlProfileUri.X500;
        case SamlProfileType.Uuid:
          return SamlProfileUri.Uuid;
        case SamlProfileType.Dce:
          return SamlProfileUri.Dce;
        case SamlProfileType.Xacml:
          return SamlProfileUri.Xacml;
        default:
          // Undefined enum values end here with a generic message.
          throw new SamlException("The profile is invalid");
      }
    }

    /// <summary>
    /// Converts the specified SAML profile URI string to its equivalent SAML2 <see cref="SamlProfileType"/>.
    /// </summary>
    /// <param name="profileUri">A SAML profile URI string.</param>
    /// <returns>The <see cref="SamlProfileType"/> profile equivalent to the specified SAML profile URI string.</returns>
    public static SamlProfileType UriToProfile(string profileUri)
    {
      // Matching is exact and case-sensitive. The attribute URIs such as "X500" and "UUID" must
      // keep their capitals.
      switch (profileUri)
      {
        case SamlProfileUri.SsoBrowser:
          return SamlProfileType.SsoBrowser;
        case SamlProfileUri.SsoEcp:
          return SamlProfileType.SsoEcp;
        case SamlProfileUri.SsoLogout:
          return SamlProfileType.SsoLogout;
        case NameIdManagement:
          return SamlProfileType.NameIdManagement;
        case SamlProfileUri.Artifact:
          return SamlProfileType.Artifact;
        case SamlProfileUri.Query:
          return SamlProfileType.Query;
        case NameIdMapping:
          return SamlProfileType.NameIdMapping;
        case BasicAttribute:
          return SamlProfileType.BasicAttribute;
        case SamlProfileUri.X500:
          return SamlProfileType.X500;
        case SamlProfileUri.Uuid:
          return SamlProfileType.Uuid;
        case SamlProfileUri.Dce:
          return SamlProfileType.Dce;
        case SamlProfileUri.Xacml:
          return SamlProfileType.Xacml;
      }
      // Null and unknown URIs both throw here.
      throw new SamlException("The profile URI is invalid");
    }
  }
}
