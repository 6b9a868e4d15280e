using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Encapsulates the saml:Query element.
	/// </summary>	
	public abstract class Query : ComponentPro.Saml.SamlObject
	{
		/// <summary>
		/// Base for query types. The element is passed to SamlObject, and it is null when built in
		/// code.
		/// </summary>
		protected Query(XmlElement element)
			:base(element)
		{
		}
	}
}
