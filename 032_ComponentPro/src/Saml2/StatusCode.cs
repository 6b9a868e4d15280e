using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// An SAML 2.0 status code.
	/// </summary>
	public class StatusCode : SamlObject
	{
		#region Private fields
		private String code;
		private StatusCode subordinateCode;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of StatusCode to parses SAML 2.0 protocol status code element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public StatusCode(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusCode);

			// GetAttribute returns an empty string, not null, when Value is missing.
			this.code = xmlElement.GetAttribute(Constants.VALUE_ATTRIB_NAME);

			// Only nested StatusCode elements are parsed, recursively. If several exist, the last
			// one becomes the subordinate code.
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement element = (XmlElement)node;

					if (IsValid(element))
						this.subordinateCode = new StatusCode(element);
				}
			}
		}

		/// <summary>
		/// Construct an instance of StatusCode to generates SAML 2.0 protocol status code element.
		/// </summary>
		public StatusCode()
			: base(null)
		{
		}

		/// <summary>
		/// Construct an instance of StatusCode to generates SAML 2.0 protocol status code element.
		/// </summary>
		/// <param name="code">The status code.</param>
		public StatusCode(string code)
			: base(null)
		{
			this.code = code;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 protocol status code element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 protocol element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("StatusCode")
				&& xmlElement.NamespaceURI.Equals(Constants.SAMLP_NAMESPACE);
		}

		/// <summary>
		/// Override ToString to return the content of StatusCode.
		/// </summary>
		/// <returns>The content of StatusCode.</returns>
		public override string ToString()
		{
			// Returns the raw code, which may be null for a code built without one.
			return code;
		}


        /// <summary>
		/// Generates SAML 2.0 protocol status code element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 protocol status code.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement(Constants.SAMLP_PREFIX,
				Constants.STATUS_CODE_ELEMENT_NAME, Constants.SAMLP_NAMESPACE);

			// Value is written only when non-empty. A parsed code with no Value round-trips
			// without the attribute.
			if (!string.IsNullOrEmpty(code))
				element.SetAttribute(Constants.VALUE_ATTRIB_NAME, code);

			// The subordinate code is built recursively, so a chain of any depth is written.
			if (subordinateCode != null)
				element.AppendChild(subordinateCode.GetXml(xmlDocument));

			return element;
		}
		#endregion

        #region Properties
		/// <summary>
		/// Code is a URI reference that identifies a status code. 
		/// </summary>
		public string Code
		{
			get { return code; }
			set { code = value; }
		}

		/// <summary>
		/// Represents a subordinate code element provides more specific information on the error condition.
		/// </summary>
		public StatusCode SubordinateStatusCode
		{
			get { return subordinateCode; }
			set { subordinateCode = value; }
		}
		#endregion
	}
}
