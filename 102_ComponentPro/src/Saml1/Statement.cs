/*
 * Abstract base for SAML 1 statements; its protected constructor only forwards the given element
 * to SamlObject.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Encapsulates saml statements.
	/// </summary>
	public abstract class Statement : ComponentPro.Saml.SamlObject
	{
		protected Statement(XmlElement element)
			:base(element)
		{
		}
	}
}
