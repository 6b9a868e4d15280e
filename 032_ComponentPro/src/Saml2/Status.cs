using System;
using System.Text;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents a SAML 2.0 status.
	/// </summary>
	public class Status : SamlObject
	{
		#region Private fields
		private StatusCode statusCode;
		private StatusDetail statusDetail;
		private StatusMessage statusMessage;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of Status to parses SAML 2.0 protocol status element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public Status(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotAStatus);

			// Only element children are considered, and unrecognised elements are skipped. When a
			// child kind repeats, the later one replaces the earlier.
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement element = (XmlElement)node;

					if (StatusCode.IsValid(element))
					{
						this.statusCode = new StatusCode(element);
					}
					else if (StatusMessage.IsValid(element))
					{
						this.statusMessage = new StatusMessage(element);
					}
					else if (StatusDetail.IsValid(element))
					{
						this.statusDetail = new StatusDetail(element);
					}
				}
			}
		}

		/// <summary>
		/// Construct an instance of Status to generates SAML 2.0 protocol status element.
		/// </summary>
		public Status()
			: base(null)
		{
		}

		/// <summary>
		/// Construct an instance of Status to generates SAML 2.0 protocol status element.
		/// </summary>
		/// <param name="statusCode">The status code.</param>
		/// <param name="statusMessage">The status message.</param>
		public Status(String statusCode, String statusMessage)
			: base(null)
		{
			// The code object is always created, even for a null or empty code. GetXml then writes
			// a StatusCode element without a Value attribute.
			this.statusCode = new StatusCode(statusCode);

			// An empty message is dropped, so no empty StatusMessage element is generated.
			if (!String.IsNullOrEmpty(statusMessage))
				this.statusMessage = new StatusMessage(statusMessage);
		}

		/// <summary>
		/// Construct an instance of Status to generates SAML 2.0 protocol status element.
		/// </summary>
		/// <param name="statusCode">The status code.</param>
		/// <param name="subordinateStatusCode">The subordinate status code.</param>
		/// <param name="statusMessage">The status message.</param>
		public Status(String statusCode, String subordinateStatusCode, String statusMessage)
			: base(null)
		{
			this.statusCode = new StatusCode(statusCode);

			// The subordinate code is nested inside the top-level code, not stored beside it. An
			// empty value leaves it out.
			if (!String.IsNullOrEmpty(subordinateStatusCode))
				this.statusCode.SubordinateStatusCode = new StatusCode(subordinateStatusCode);

			if (!String.IsNullOrEmpty(statusMessage))
				this.statusMessage = new StatusMessage(statusMessage);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 protocol status element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 protocol status element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("Status")
				&& xmlElement.NamespaceURI.Equals(Constants.SAMLP_NAMESPACE);
		}

        /// <summary>
		/// Generates SAML 2.0 protocol status element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 protocol status.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// Children are appended in the order code, message, detail. Reordering them changes
			// the element sequence in the output.
			XmlElement element = xmlDocument.CreateElement(Constants.SAMLP_PREFIX,
				Constants.STATUS_ELEMENT_NAME, Constants.SAMLP_NAMESPACE);

			if (statusCode != null)
				element.AppendChild(statusCode.GetXml(xmlDocument));

			if (statusMessage != null)
				element.AppendChild(statusMessage.GetXml(xmlDocument));

			if (statusDetail != null)
				element.AppendChild(statusDetail.GetXml(xmlDocument));

			return element;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The StatusCode element describes the status that correlates to a request and its response. 
		/// </summary>
		public StatusCode StatusCode
		{
			get { return statusCode; }
			set { statusCode = value; }
		}

		/// <summary>
		/// The StatusDetail can be used to convey additional information about a status.
		/// </summary>
		public StatusDetail StatusDetail
		{
			get { return statusDetail; }
			set { statusDetail = value; }
		}

		/// <summary>
		/// The StatusMessage element specifies a message that may be returned to an administrator or end 
		/// user to describe the status of a request.
		/// </summary>
		public StatusMessage StatusMessage
		{
			get { return statusMessage; }
			set { statusMessage = value; }
		}
		#endregion

        #region ToString

		/// <summary>
		/// Override ToString to return the content of Status.
		/// </summary>
		/// <returns>The content of Status.</returns>
		public override string ToString()
		{
			// Produces "code: message", for example a code U with message "bad" gives "U: bad".
			// With no code it starts with ": ", and with no message it is the code alone.
			StringBuilder result = new StringBuilder();

			if (statusCode != null)
				result.Append(statusCode.ToString());

			if (statusMessage != null)
				result.AppendFormat(": {0}", statusMessage.ToString());

			return result.ToString();
		}
		#endregion
	}
}
