using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Abstract base class for SAML Query elements.
	/// </summary>
	public abstract class Query : SamlObject
	{
		/// <summary>
		/// Common base for SAML query types.
		/// </summary>
		protected Query(XmlElement element):base(element)
		{}
	}
}
