using System;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml;
using System.Web;
using System.Web.UI;

namespace ComponentPro.Saml2
{
	///<summary>
	/// Represents the &lt;samlp:ManageNameIDResponse&gt; element.
	///</summary>
	public class ManageNameIdResponse : StatusResponseType
	{
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public ManageNameIdResponse()
		{
		}

		/// <summary>
		/// Creates a new instance with the specified xmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The XmlElement that is used to initialize this instance.
		/// </param>
		public ManageNameIdResponse(XmlElement xmlElement)
			: base(xmlElement)
		{
			// The base constructor parses the status fields first, then the element name is
			// checked.
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdResponse);
			}
		}

		#region SignableSamlObject methods

		/// <summary>
		/// Creates an <see cref="PrefixSignedXml"/> instance used to sign this <see cref="ManageNameIdResponse"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="PrefixSignedXml"/> instance created.
		/// </returns>
		protected override PrefixSignedXml CreateSignedXml()
		{
			if (base.OwnerDocument == null)
			{
				XmlElement xmlElement = GetXml();
				base.OwnerDocument = xmlElement.OwnerDocument;
			}

			// Reuses the LogoutRequest signed-XML helper.
			return new LogoutRequestPrefixSignedXml(base.OwnerDocument);
		}

		#endregion

		/// <summary>
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="ManageNameIdResponse"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="ManageNameIdResponse"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// The match is case-sensitive on "ManageNameIDResponse".
			return
				xmlElement.LocalName.Equals("ManageNameIDResponse") &&
				xmlElement.NamespaceURI.Equals(SamlConstants.NamespaceUriProtocol);
		}

		/// <summary>
		/// Creates a new <see cref="XmlElement"/> representaion of this <see cref="ManageNameIdResponse"/>.
		/// </summary>
		/// <param name="xmlDocument">
		/// The <see cref="XmlDocument"/> from which to create the element.
		/// </param>
		/// <returns>
		/// The <see cref="XmlElement"/> representaion of this <see cref="ManageNameIdResponse"/>.
		/// </returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// Only the base type's content is written into this element.
			XmlElement xmlElement = xmlDocument.CreateElement(SamlConstants.PrefixSamlProtocol, "ManageNameIDResponse", SamlConstants.NamespaceUriProtocol);

			base.UpdateXml(xmlElement);

			return xmlElement;
		}
	}
}
