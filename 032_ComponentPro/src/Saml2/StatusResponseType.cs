using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// StatusResponseType is an abstract type that is the base extension for SAML 2.0 protocol responses.
	/// </summary>
	public abstract class StatusResponseType : SignableSaml2Object, IHasIssuer
	{
		#region Private fields

		// optional attributes
		private string consent;
		private string destination; // isURI

		// child elements
		private Extensions extensions;

		// required attributes
		private String id;  // ID
		private string inResponseTo;
		private DateTime issueInstant; // dateTime
		private Issuer issuer;
		private Status status;
		private String version;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of StatusResponseType to generates SAML 2.0 StatusResponseType.
		/// </summary>
		protected StatusResponseType()
			: base(null)
		{
			// DateTime.MinValue is the marker for "not set". UpdateXml omits IssueInstant while it
			// holds that value.
			issueInstant = DateTime.MinValue;

			// A new response gets a fresh identifier from the shared generator.
			this.id = SamlSettings.IdentifierGenerator.Generate();

			this.version = Constants.SAML_VERSION;

			// Overwrites the marker, so a newly built response always carries the creation time in
			// UTC.
			this.issueInstant = DateTime.UtcNow;
		}

		/// <summary>
		/// Construct an instance of StatusResponseType to parses SAML 2.0 protocol element.
		/// </summary>
		/// <param name="xmlElement"></param>
		protected StatusResponseType(XmlElement xmlElement)
			: base(xmlElement)
		{
			
			// Missing attributes come back as empty strings, and UpdateXml skips empty strings.
			// Absent attributes therefore stay absent on output.
			this.id = xmlElement.GetAttribute(Constants.ID_ATTRIB_NAME);
			this.inResponseTo = xmlElement.GetAttribute(Constants.INRESPONSETO_ATTRIB_NAME);
			this.version = xmlElement.GetAttribute(Constants.VERSION_ATTRIB_NAME);
			this.issueInstant = xmlElement.GetDateTimeAttribute(Constants.ISSUEINSTANT_ATTRIB_NAME);

			this.destination = xmlElement.GetAttribute(Constants.DESTINATION_ATTRIB_NAME);

			this.consent = xmlElement.GetAttribute(Constants.CONSENT_ATTRIB_NAME);

			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement element = (XmlElement)node;

					// The signature element is kept as parsed and is only re-imported when the XML
					// is regenerated.
					if (SignableSamlObject.IsSignatureElement(element))
					{
						SignatureXmlElement = element;
					}
					else if (Issuer.IsValid(element))
					{
						this.issuer = new Issuer(element);
					}
					else if (Extensions.IsValid(element))
					{
						this.extensions = new Extensions(element);
					}
					else if (Status.IsValid(element))
					{
						this.status = new Status(element);
					}
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Get the issuer name from the XmlElement that contains SAML 2.0 message.
		/// The XmlElement to get issuer name must be a SAML 2.0 Request element, Response element,
		/// Assertion element and EntityDescriptor element.
		/// </summary>
		/// <param name="xmlElement">The given XmlElement.</param>
		/// <returns>The issuer of the given XmlElement.</returns>
		/// <exception cref="ArgumentException">Throw the exception when the given XmlElement is null.</exception>
		public static Issuer GetIssuer(XmlElement xmlElement)
		{
			return Issuer.GetIssuer(xmlElement);
		}

		/// <summary>
		/// Get the issuer name from the XmlElement that contains SAML 2.0 message.
		/// The XmlElement to get issuer name must be a SAML 2.0 Request element, Response element,
		/// Assertion element and EntityDescriptor element.
		/// </summary>
		/// <param name="xmlElement">The given XmlElement.</param>
		/// <returns>The issuer name of the given XmlElement.</returns>
		/// <exception cref="ArgumentException">Throw the exception when the given XmlElement is null.</exception>
		public static string GetIssuerName(XmlElement xmlElement)
		{
			return Issuer.GetIssuerName(xmlElement);
		}

		/// <summary>
		/// Return the status response is Success or not.
		/// </summary>
		/// <returns>Return true if the response status is Success.</returns>
		public bool IsSuccess()
		{
			// This is an exact string comparison on the top-level code only. A subordinate code
			// never affects the result.
			return (status != null && status.StatusCode != null
				&& status.StatusCode.Code != null
				&& status.StatusCode.Code == Constants.STATUSCODE_SUCCESS);
		}

  
		/// <summary>
		/// Updates the XmlElement of StaturesponseType.
		/// </summary>
		/// <param name="xmlElement"></param>
		protected void UpdateXml(XmlElement xmlElement)
		{
            // Attributes are written only when they have a value.
            if (!String.IsNullOrEmpty(id)) xmlElement.SetAttribute(Constants.ID_ATTRIB_NAME, this.id);

            if (!String.IsNullOrEmpty(inResponseTo)) xmlElement.SetAttribute(Constants.INRESPONSETO_ATTRIB_NAME, this.inResponseTo);

            if (!String.IsNullOrEmpty(version)) xmlElement.SetAttribute(Constants.VERSION_ATTRIB_NAME, version);

            // The marker value means "not set", so no IssueInstant is written for it.
            if (issueInstant != DateTime.MinValue) xmlElement.SetAttribute(Constants.ISSUEINSTANT_ATTRIB_NAME, SamlUtil.ToDateTimeString(issueInstant));

            if (!String.IsNullOrEmpty(destination)) xmlElement.SetAttribute(Constants.DESTINATION_ATTRIB_NAME, destination);

            if (!String.IsNullOrEmpty(consent)) xmlElement.SetAttribute(Constants.CONSENT_ATTRIB_NAME, consent);

            // Children go in the order Issuer, Signature, Extensions, Status. The signature must
            // stay right after the issuer and before the other children.
            if (issuer != null) xmlElement.AppendChild(issuer.GetXml(xmlElement.OwnerDocument));

            // Deep-copied into the target document, so the stored signature element stays
            // unchanged.
            if (SignatureXmlElement != null) xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(SignatureXmlElement, true));
			
			if (extensions != null) xmlElement.AppendChild(extensions.GetXml(xmlElement.OwnerDocument));

            if(status != null) xmlElement.AppendChild(status.GetXml(xmlElement.OwnerDocument));

        }
		#endregion

		#region Properties
		/// <summary>
		/// Get the default, samlp, saml, ds, xs and xsi namespace prefixes, which is a list used to define SAML 2.0 shortnames in namespace prefixes.
		/// </summary>
		protected override string DefaultInclusiveNamespacesPrefixList
		{
			get
			{
				// Space-separated prefixes treated inclusively when a response is signed.
				// "#default" stands for the default namespace, as in exclusive XML
				// canonicalization.
				return "#default samlp saml ds xs xsi";
			}
		}

		/// <summary>
		/// Gets or sets the Consent attribute of StatusResponseType.
		/// </summary>
		public string Consent
		{
			get { return consent; }
			set { consent = value; }
		}

		/// <summary>
		/// Gets or sets the Destination attribute of StatusResponseType.
		/// </summary>
		public string Destination
		{
			get { return destination; }
			set { destination = value; }
		}

		/// <summary>
		/// Gets or sets the Extensions element of StatusResponseType.
		/// </summary>
		public Extensions Extensions
		{
			get { return extensions; }
			set { extensions = value; }
		}

		/// <summary>
		/// Gets or sets the ID attribute of StatusResponseType.
		/// </summary>
		public override string Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Gets or sets the InResponseTo attribute of StatusResponseType.
		/// </summary>
		public string InResponseTo
		{
			get { return inResponseTo; }
			set { inResponseTo = value; }
		}

		/// <summary>
		/// Gets or sets the IssueInstant attribute of StatusResponseType.
		/// </summary>
		public DateTime IssueInstant
		{
			get { return issueInstant; }
			set { issueInstant = value; }
		}

		/// <summary>
		/// Gets or sets the Issuer element of StatusResponseType.
		/// </summary>
		public Issuer Issuer
		{
			get { return issuer; }
			set { issuer = value; }
		}

		/// <summary>
		/// Gets or sets the Status element of StatusResponseType.
		/// </summary>
		public Status Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// Gets or sets the Version attribute of StatusResponseType.
		/// </summary>
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		#endregion
	}
}
