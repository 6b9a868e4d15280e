using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Abstract base class for evidentiary elements.
	/// </summary>
	public abstract class Evidentiary : SamlObject
	{
		/// <summary>
		/// Common base for evidentiary element types.
		/// </summary>
		protected Evidentiary(XmlElement element):base(element)
		{}
	}
}
