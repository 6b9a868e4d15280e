using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents a SAML 2.0 SubjectConfirmation.
	/// </summary>
	public class SubjectConfirmation : SamlObject
	{
		#region Private fields
		private BaseId baseId;
		private EncryptedId encryptedId;
		private String method;
		private NameId nameId;
		private SubjectConfirmationData subjectConfirmationData;
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of SubjectConfirmation to generates SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		public SubjectConfirmation()
			: base(null)
		{
		}

		/// <summary>
		/// Construct an instance of SubjectConfirmation to parses SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public SubjectConfirmation(XmlElement xmlElement)
			: base(xmlElement)

		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmation);

			// An absent Method attribute is read as an empty string.
			this.method = xmlElement.GetAttribute(Constants.METHOD_ATTRIB_NAME);

			// Only element children are read. If an identifier kind or the data element repeats,
			// the last one wins, and unknown elements are ignored.
			foreach (XmlNode node in xmlElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					XmlElement element = (XmlElement)node;

					if (BaseId.IsValid(element))
					{
						this.baseId = new BaseId(element);
					}
					else if (NameId.IsValid(element))
					{
						this.nameId = new NameId(element);

					}
					else if (EncryptedId.IsValid(element))
					{
						this.encryptedId = new EncryptedId(element);
					}
					else if (SubjectConfirmationData.IsValid(element))
					{
						this.subjectConfirmationData = new SubjectConfirmationData(element);
					}
				}
			}
		}

		/// <summary>
		/// Construct an instance of SubjectConfirmation to generates SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		/// <param name="method">The subject confirmation method.</param>
		public SubjectConfirmation(string method)
			: base(null)
		{
			this.method = method;
		}

		/// <summary>
		/// Construct an instance of SubjectConfirmation to generates SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		/// <param name="method">The subject confirmation method.</param>
		/// <param name="baseId">The subject identifier for the subject confirmation.</param>
		public SubjectConfirmation(string method, BaseId baseId)
			: base(null)
		{
			this.method = method;
			this.baseId = baseId;
		}

		/// <summary>
		/// Construct an instance of SubjectConfirmation to generates SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		/// <param name="method">The subject confirmation method.</param>
		/// <param name="encryptedId">The encrypted subject identifier for the subject confirmation.</param>
		public SubjectConfirmation(string method, EncryptedId encryptedId)
			: base(null)
		{
			this.method = method;
			this.encryptedId = encryptedId;
		}

		/// <summary>
		/// Construct an instance of SubjectConfirmation to generates SAML 2.0 assertion 
		/// subject confirmation element.
		/// </summary>
		/// <param name="method">The subject confirmation method.</param>
		/// <param name="nameId">The name identifier for the subject confirmation.</param>
		public SubjectConfirmation(string method, NameId nameId)
			: base(null)
		{
			this.method = method;
			this.nameId = nameId;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 assertion subject confirmation element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 assertion subject confirmation element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals(Constants.SUBJECTCONFIRMATION_ELEMENT_NAME)
				&& xmlElement.NamespaceURI.Equals(Constants.SAML_NAMESPACE);
		}

		/// <summary>
		/// Generates SAML 2.0 assertion subject confirmation element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 assertion subject confirmation.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement(Constants.SAML_PREFIX,
				Constants.SUBJECTCONFIRMATION_ELEMENT_NAME, Constants.SAML_NAMESPACE);

			// Method is written only when non-empty, so a confirmation built without a method has
			// no Method attribute.
			if (!string.IsNullOrEmpty(method))
				element.SetAttribute(Constants.METHOD_ATTRIB_NAME, method);

			// At most one identifier is written, with precedence BaseId, then NameId, then
			// EncryptedId. If several are set, only the first present one appears in the output.
			if (baseId != null)
				element.AppendChild(baseId.GetXml(xmlDocument));
			else if (nameId != null)
				element.AppendChild(nameId.GetXml(xmlDocument));
			else if (encryptedId != null)
				element.AppendChild(encryptedId.GetXml(xmlDocument));

			// SubjectConfirmationData always comes after the identifier, whichever identifier is
			// written.
			if (subjectConfirmationData != null)
				element.AppendChild(subjectConfirmationData.GetXml(xmlDocument));

			return element;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the BaseID element of SubjectConfirmation.
		/// </summary>
		public BaseId BaseId
		{
			get { return baseId; }
			set { baseId = value; }
		}

		/// <summary>
		/// Gets or sets the EncryptedID element of SubjectConfirmation.
		/// </summary>
		public EncryptedId EncryptedId
		{
			get { return encryptedId; }
			set { encryptedId = value; }
		}

		/// <summary>
		/// Gets or sets the Method attribute of SubjectConfirmation.
		/// </summary>
		public string Method
		{
			get { return method; }
			set { method = value; }
		}

		/// <summary>
		/// Gets or sets the NameID element of SubjectConfirmation.
		/// </summary>
		public NameId NameId
		{
			get { return nameId; }
			set { nameId = value; }
		}

		/// <summary>
		/// Gets or sets the SubjectConfirmationData element of SubjectConfirmation.
		/// </summary>
		public SubjectConfirmationData SubjectConfirmationData
		{
			get { return subjectConfirmationData; }
			set { subjectConfirmationData = value; }
		}
		#endregion
	}
}
