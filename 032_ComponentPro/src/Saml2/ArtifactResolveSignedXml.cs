using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
	/// <summary>
	///  Overrides the CheckSignatureReturningKey method because the ID element in ArtifactResolve
	/// is not defined as being of type ID.
	/// </summary>
	internal class ArtifactResolveSignedXml : Saml.PrefixSignedXml
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ArtifactResolveSignedXml()
				: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="document"> XML document.</param>
		public ArtifactResolveSignedXml(XmlDocument document)
				: base(document)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="elem"> XmlElement.</param>
		public ArtifactResolveSignedXml(XmlElement elem)
				: base(elem)
		{
		}

		/// <summary>
		/// Gets id element.
		/// </summary>
		/// <param name="document"> XmlDocument.</param>
		/// <param name="idValue"> id attribute value.</param>
		/// <returns>id element.</returns>
		public override XmlElement GetIdElement(XmlDocument document, string idValue)
		{
			if (document == null)
				return null;

			// An ID containing a single quote would break the quoted XPath literal built below, so
			// such an ID is refused and null returned.
			if (idValue != null && idValue.IndexOf('\'') >= 0)
				return null;

			StringBuilder xPath = new StringBuilder();
			xPath.AppendFormat("//*[local-name(.) = '{0}' and namespace-uri(.) = '{1}' and @{2}='{3}']",
												 "ArtifactResolve", Saml.SamlConst.PROTOCOL_NS,
												 "ID", idValue);
			string query = xPath.ToString();
			// Only the first ArtifactResolve with a matching ID is returned; a missing match gives
			// null, after logging.
			XmlElement idElement = (XmlElement)document.SelectSingleNode(query);

			if (idElement == null)
				SamlTrace.Log(LogLevel.Verbose, "ArtifactResolve ID '{0}' is not present", idValue);

			return idElement;
		}
	}
}
