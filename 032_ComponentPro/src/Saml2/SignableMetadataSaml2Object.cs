using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Base class for all SAML 2.0 metatdata objects that can be signed.
	/// This class can be used for parsing and generating SAML metadata objects, 
	/// and signing an SAML metadata object.
	/// </summary>
	public abstract class SignableMetadataSaml2Object : SignableSamlObject
	{
		#region Constructors
		/// <summary>
		/// Construct an instance of SignableMetadataSaml2Object to parses SAML 2.0 metadata elements.
		/// </summary>
		/// <param name="element">The element that contain XML of SAML 2.0 metadata.</param>
		protected SignableMetadataSaml2Object(XmlElement element)
			: base(element)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Get the default, md, saml, ds, xs and xsi namespace prefixes, which is a list used to define SAML 2.0 shortnames in namespace prefixes. 
		/// </summary>
		protected override string DefaultInclusiveNamespacesPrefixList
		{
			get
			{
				// Space-separated prefixes that are treated inclusively when this metadata is
				// signed. "#default" stands for the default namespace, as in exclusive XML
				// canonicalization. Metadata uses md where responses use samlp.
				return "#default md saml ds xs xsi";
			}
		}

		#endregion
	}
}
