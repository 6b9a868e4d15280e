/*
 * Abstract base that only forwards the source element to SamlObject.
 */
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public abstract class Evidentiary : SamlObject
	{
		protected Evidentiary(XmlElement element)
			: base(element)
		{
		}
	}
}
