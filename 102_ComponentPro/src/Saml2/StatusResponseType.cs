using System;
using System.Web;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	#region StatusResponseType Class
	/// <summary>
	/// Abstract base class for &lt;Response&gt;, &lt;ArtifactResponse&gt;, and &lt;StatusResponse&gt;
	/// within SAML protocol.
	/// </summary>
	/// <remarks>
	/// See line 541 of oasis-sstc-saml-schema-protocol-2.0.xsd.
	/// </remarks>
	public abstract class StatusResponseType : SignableSaml2Object, IHasIssuer
	{
		#region Fields		
		private string consent;
		private string destination;
		private Extensions extensions;
		private string id;
		private string inResponseTo;
		private DateTime issueInstant;
		private Issuer issuer;
		private Status status;
		private string version;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="StatusResponseType"/> class.
		/// </summary>
		protected StatusResponseType() : base(null)
		{
			// This MinValue setting is overwritten a few lines later by the current UTC time, so a
			// new response always has a set issue instant.
			issueInstant = DateTime.MinValue;
			// Each new response gets a fresh identifier from the configured generator, and Version
			// defaults to "2.0".
			id = SamlSettings.IdentifierGenerator.Generate();
			version = "2.0";
			issueInstant = DateTime.UtcNow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StatusResponseType"/> class.
		/// </summary>
		/// <param name="xmlElement">The XML element that contains the status response type.</param>
		protected StatusResponseType(XmlElement xmlElement)
			: base(xmlElement)
		{
			id = Saml2Constants.GetAttribute(xmlElement, "ID");
			inResponseTo = Saml2Constants.GetAttribute(xmlElement, "InResponseTo");
			version = Saml2Constants.GetAttribute(xmlElement, "Version");
			// Attributes missing from the element are read as they come back from Saml2Constants;
			// UpdateXml later writes back only those that are not null or empty.
			issueInstant = Saml2Constants.GetDateTime(xmlElement, "IssueInstant");
			destination = Saml2Constants.GetAttribute(xmlElement, "Destination");
			consent = Saml2Constants.GetAttribute(xmlElement, "Consent");

			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement child = node as XmlElement;
					// The signature check comes first, and each later match overwrites an earlier
					// one, so duplicate children keep only the last.
					if (SignableSamlObject.IsValid(child))
					{
						SignatureElement = child;
					}
					else if (Issuer.IsValid(child))
					{
						this.issuer = new Issuer(child);
					}
					else if (Extensions.IsValid(child))
					{
						this.extensions = new Extensions(child);
					}
					else if (Status.IsValid(child))
					{
						this.status = new Status(child);
					}
				}
			}
		}
		#endregion Constructor

		#region Properties
		/// <summary>
		/// Gets the default inclusive namespaces prefix list of XML signature.
		/// </summary>
		/// <returns>The default inclusive namespaces prefix list of XML signature.</returns>
		protected override string DefaultInclusiveNamespacesPrefixList
		{
			// These prefixes are kept as inclusive namespaces for exclusive canonicalization, so
			// that signed content using them still verifies.
			get { return "#default samlp saml ds xs xsi"; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Get the SAML issuer element from the given XML element.
		/// </summary>
		/// <param name="xmlElement">An XML element that contains a SAML message.</param>
		/// <returns>The SAML issuer element from the given XML element.</returns>
		public static Issuer GetIssuer(XmlElement xmlElement)
		{
			return Issuer.GetIssuer(xmlElement);
		}

		/// <summary>
		/// Gets the SAML issuer name from the given XML element.
		/// </summary>
		/// <param name="xmlElement">An XML element that contains a SAML message.</param>
		/// <returns>The SAML issuer name from the given XML element.</returns>
		public static string GetIssuerName(XmlElement xmlElement)
		{
			return Issuer.GetIssuerName(xmlElement);
		}

		/// <summary>
		/// Determines whether the operation was successful.
		/// </summary>
		public bool IsSuccess()
		{
			// Only the exact top-level Success code counts; a missing Status or StatusCode counts
			// as failure.
			return this.status != null && this.status.StatusCode != null && this.status.StatusCode.Code != null &&
				this.status.StatusCode.Code == "urn:oasis:names:tc:SAML:2.0:status:Success";
		}

		/// <summary>
		/// Creates a new XmlElement child element.
		/// </summary>
		/// <param name="xmlElement">The new element.</param>
		protected void UpdateXml(XmlElement xmlElement)
		{
			if (!string.IsNullOrEmpty(this.id))
			{
				xmlElement.SetAttribute("ID", this.id);
			}
			if (!string.IsNullOrEmpty(this.inResponseTo))
			{
				xmlElement.SetAttribute("InResponseTo", this.inResponseTo);
			}
			if (!string.IsNullOrEmpty(this.version))
			{
				xmlElement.SetAttribute("Version", this.version);
			}
			// IssueInstant is left out only when it equals DateTime.MinValue.
			if (this.IssueInstant != DateTime.MinValue)
			{
				xmlElement.SetAttribute("IssueInstant", SamlUtil.ToDateTimeString(this.issueInstant));
			}
			if (!string.IsNullOrEmpty(this.destination))
			{
				xmlElement.SetAttribute("Destination", this.destination);
			}
			if (!string.IsNullOrEmpty(this.consent))
			{
				xmlElement.SetAttribute("Consent", this.consent);
			}
			if (this.issuer != null)
			{
				xmlElement.AppendChild(this.issuer.GetXml(xmlElement.OwnerDocument));
			}
			// The signature is appended right after Issuer, matching the schema order Issuer,
			// Signature, Extensions, Status; changing the order of these appends breaks schema and
			// signature placement.
			if (base.SignatureElement != null)
			{
				// The stored signature can come from another document, so it is deep-imported
				// first.
				xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(base.SignatureElement, true));
			}
			if (this.extensions != null)
			{
				xmlElement.AppendChild(this.extensions.GetXml(xmlElement.OwnerDocument));
			}
			if (this.status != null)
			{
				xmlElement.AppendChild(this.status.GetXml(xmlElement.OwnerDocument));
			}
		}
		#endregion Methods

		#region Interface Properties
		/// <summary>Gets or sets the consent.</summary>
		public string Consent
		{
			get { return this.consent; }
			set { this.consent = value; }
		}

		/// <summary>Gets or sets the destination.</summary>
		public string Destination
		{
			get { return this.destination; }
			set { this.destination = value; }
		}

		/// <summary>Gets or sets the extensions.</summary>
		public Extensions Extensions
		{
			get { return this.extensions; }
			set { this.extensions = value; }
		}

		/// <summary>Gets or sets the ID.</summary>
		public override string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>Gets or sets the InResponseTo.</summary>
		public string InResponseTo
		{
			get { return this.inResponseTo; }
			set { this.inResponseTo = value; }
		}

		/// <summary>Gets or sets the issue instant.</summary>
		public DateTime IssueInstant
		{
			get { return this.issueInstant; }
			set { this.issueInstant = value; }
		}

		/// <summary>Gets or sets the issuer.</summary>
		public Issuer Issuer
		{
			get { return this.issuer; }
			set { this.issuer = value; }
		}

		/// <summary>Gets or sets the status.</summary>
		public Status Status
		{
			get { return this.status; }
			set { this.status = value; }
		}

		/// <summary>Gets or sets the version.</summary>
		public string Version
		{
			get { return this.version; }
			set { this.version = value; }
		}
		#endregion Interface Proeprties
	}
	#endregion StatusResponseType Class
}
