/*
 * Resolves XML signature references for SAML 2.0 ArtifactResolve messages by overriding the lookup
 * SignedXml uses to find the element a "#id" reference names, matching only ArtifactResolve
 * elements in the protocol namespace.
 */
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;
using ComponentPro.Licensing.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Signed XML that resolves signature references to ArtifactResolve elements.
	/// </summary>
	internal class ArtifactResolveSignedXml : PrefixSignedXml
	{
		public ArtifactResolveSignedXml() : base()
		{
		}

		public ArtifactResolveSignedXml(XmlDocument xmlDocument) : base(xmlDocument)
		{
		}

		public ArtifactResolveSignedXml(XmlElement xmlElement) : base(xmlElement)
		{
		}

		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (document == null) {
                return null;
            }

		    XmlElement element = null;
		    // The whole document is searched, so the match does not depend on where the
		    // ArtifactResolve sits, and other element types carrying the same ID are never
		    // returned.
		    var candidates = document.GetElementsByTagName("ArtifactResolve", "urn:oasis:names:tc:SAML:2.0:protocol");

		    foreach (XmlNode node in candidates) {
		        var candidate = node as XmlElement;
		        if (candidate != null && candidate.HasAttribute("ID") && string.Equals(candidate.GetAttribute("ID"), idValue)) {
		            element = candidate;
		            break;
		        }
		    }
			
			// A miss is logged as a warning and null is returned, leaving the reference
			// unresolved.
			if (element == null) {
                SamlTrace.Log(LogLevel.Warning, "ArtifactResolve ID '{0}' is not present", idValue);
		    }

			return element;
		}
	}
}
