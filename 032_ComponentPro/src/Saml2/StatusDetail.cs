using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents an SAML 2.0 StatusDetail.
	/// </summary>
	public class StatusDetail : SamlObject
	{
		#region Private fields
		private XmlNodeList xmlAnyList;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of StatusDetail to parses SAML 2.0 protocol status detail element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public StatusDetail(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusDetail);

			// This keeps the parsed element's own child list, not a copy. Changes to that element
			// show up here.
			this.xmlAnyList = xmlElement.ChildNodes;
		}

		/// <summary>
		/// Construct an instance of StatusDetail to generates SAML 2.0 protocol status detail element.
		/// </summary>
		public StatusDetail()
			: base(null)
		{
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 protocol status detail element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 protocol detail element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("StatusDetail")
				&& xmlElement.NamespaceURI.Equals(Constants.SAMLP_NAMESPACE);
		}

		/// <summary>
		/// Generates SAML 2.0 protocol status detail element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 protocol status detail.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement(Constants.SAMLP_PREFIX,
				Constants.STATUS_DETAIL_ELEMENT_NAME, Constants.SAMLP_NAMESPACE);

            // A detail built with the parameterless constructor and no Details produces an empty
            // StatusDetail element.
            if(xmlAnyList != null)
            {
				foreach(XmlNode anyElement in xmlAnyList)
				{
					// Each child is deep-copied into the target document, because nodes from
					// another document cannot be appended directly.
					element.AppendChild(xmlDocument.ImportNode(anyElement, true));
				}
            }

			return element;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the application specific content of StatusDetail.
		/// </summary>
		public XmlNodeList Details
		{
			get { return xmlAnyList; }
			set { xmlAnyList = value; }
		}

		#endregion
	}
}
