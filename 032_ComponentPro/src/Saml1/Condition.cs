using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Abstract base class for SAML conditions.
	/// </summary>
	public abstract class Condition : SamlObject
	{
		/// <summary>
		/// Common base so that Conditions can hold both condition kinds in one list.
		/// </summary>
		protected Condition(XmlElement element):base(element)
		{}
	}
}
