using System.Xml;

namespace ComponentPro.Saml1 {
	/// <summary>
	/// Encapsulates saml assertion evidence object.
	/// </summary>
	public abstract class Evidentiary : Saml.SamlObject
	{
		/// <summary>
		/// Base for evidence items. The element is passed to SamlObject, and it is null when built
		/// in code.
		/// </summary>
		protected Evidentiary(XmlElement element)
			:base(element)
		{
		}
	}
}
