using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents a SAML 2.0 statement.
	/// </summary>
	public abstract class Statement : SamlObject
	{
		#region Constructors
		/// <summary>
		/// Construct an instance of Statement to parses SAML 2.0 assertion statement elements.
		/// </summary>
		/// <param name="element">The element that contain XML of SAML 2.0 statement.</param>
		protected Statement(XmlElement element)
			: base(element)
		{
		}
		#endregion
	}
}
