using System;
using System.Xml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents the interface for the concrete authentication context classes.
	/// </summary>
	public interface IAuthnContextRef
	{
		/// <summary>
		/// The URI of the concrete authentication context class.
		/// </summary>
		string Uri { get; set; }

		/// <summary>
		/// Converts the concrete authentication context object to an XmlElement object.
		/// </summary>
		/// <param name="xmlDocument">The containing XmlDocument object.</param>
		/// <returns>The generated XmlElement object.</returns>
		XmlElement GetXml(XmlDocument xmlDocument);
	}
}
