using System;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
  /// <summary>
  /// Represents the SAML bindings URI's in the SAML2 specifcation.
  /// </summary>
  public static class SamlBindingUri
  {
    /// <summary>SOAP 1.1 binding URI</summary>
    public const string Soap = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
    /// <summary>PAOS binding URI</summary>
    public const string Paos = "urn:oasis:names:tc:SAML:2.0:bindings:PAOS";
    /// <summary>HTTP Redirect binding URI</summary>
    public const string HttpRedirect = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
    /// <summary>HTTP POST binding URI</summary>
    public const string HttpPost = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
    /// <summary>HTTP Artifact binding URI</summary>
    public const string HttpArtifact = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";
    /// <summary>URI binding URI</summary>
    public const string Uri = "urn:oasis:names:tc:SAML:2.0:bindings:URI";

    /// <summary>
    /// Converts the specified <see cref="SamlBinding"/> to its equivalent SAML binding URI string.
    /// </summary>
    /// <param name="binding">A SAML <see cref="SamlBinding"/>.</param>
    /// <returns>The SAML binding URI string equivalent to the specified <see cref="SamlBinding"/>.</returns>
    public static string BindingToUri(SamlBinding binding)
    {
      // This maps each enum value to its URI constant. Any unmapped value throws instead of
      // returning null.
      switch (binding)
      {
        case SamlBinding.Soap:
          return SamlBindingUri.Soap;
        case SamlBinding.Paos:
          return SamlBindingUri.Paos;
        case SamlBinding.HttpRedirect:
          return SamlBindingUri.HttpRedirect;
        case SamlBinding.HttpPost:
          return SamlBindingUri.HttpPost;
        case SamlBinding.HttpArtifact:
          return SamlBindingUri.HttpArtifact;
        case SamlBinding.Uri:
          return SamlBindingUri.Uri;
        default:
          // Values outside the defined members, such as a cast integer, reach this line.
          throw new SamlException(SamlExceptionStatus.InvalidBinding, binding);
      }
    }

    /// <summary>
    /// Converts the specified SAML binding URI string to its equivalent <see cref="SamlBinding"/>.
    /// </summary>
    /// <param name="bindingUri">A SAML binding URI string.</param>
    /// <returns>The <see cref="SamlBinding"/> equivalent to the specified SAML binding URI string.</returns>
    public static SamlBinding UriToBinding(string bindingUri)
    {
      // The switch uses an exact, case-sensitive ordinal match, so variant spellings or
      // surrounding whitespace fail.
      switch (bindingUri)
      {
        case SamlBindingUri.Soap:
          return SamlBinding.Soap;
        case SamlBindingUri.Paos:
          return SamlBinding.Paos;
        case SamlBindingUri.HttpRedirect:
          return SamlBinding.HttpRedirect;
        case SamlBindingUri.HttpPost:
          return SamlBinding.HttpPost;
        case SamlBindingUri.HttpArtifact:
          return SamlBinding.HttpArtifact;
        case SamlBindingUri.Uri:
          return SamlBinding.Uri;
      }
      // A null URI matches no case and reaches this throw.
      throw new SamlException(SamlExceptionStatus.InvalidBinding, bindingUri);
    }
  }
}
