using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents an SAML 2.0 status message.
	/// </summary>
	public class StatusMessage : SamlObject
	{
		#region Private fields
		private String message;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of StatusMessage to parses SAML 2.0 protocol status message element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public StatusMessage(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAStatusMessage);

			// remove leading or trailing space
			this.message = xmlElement.InnerText.Trim();
		}

		/// <summary>
		/// Construct an instance of StatusMessage to generates SAML 2.0 protocol status message element.
		/// </summary>
		public StatusMessage()
			: base(null)
		{
		}

		/// <summary>
		/// Construct an instance of StatusMessage to generates SAML 2.0 protocol status message element.
		/// </summary>
		/// <param name="message">The status message.</param>
		public StatusMessage(string message)
			: base(null)
		{
			// Stored as given, without trimming. Only parsed messages are trimmed.
			this.message = message;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 protocol status message element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 protocol message element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("StatusMessage")
				&& xmlElement.NamespaceURI.Equals(Constants.SAMLP_NAMESPACE);
		}

		/// <summary>
		/// Override ToString to return the content of StatusMessage.
		/// </summary>
		/// <returns>The content of StatusMessage.</returns>
		public override string ToString()
		{
			return message;
		}

		/// <summary>
		/// Generates SAML 2.0 protocol status message element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 protocol status message.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement(Constants.SAMLP_PREFIX,
			  Constants.STATUS_MESSAGE_ELEMENT_NAME, Constants.SAMLP_NAMESPACE);

			// A text node is always appended. An empty message yields an empty StatusMessage
			// element rather than no element.
			element.AppendChild(xmlDocument.CreateTextNode(message));

			return element;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Message can be returned to an administrator or end user to describe the status of a request.
		/// </summary>
		public string Message
		{
			get { return message; }
			set { message = value; }
		}
		#endregion
	}
}
