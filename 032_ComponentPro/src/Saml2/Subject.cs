using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// Represents a SAML 2.0 Subject.
	/// </summary>
	public class Subject : SamlObject
	{
		#region Private fields
		private BaseId baseId;
		private EncryptedId encryptedId;
		private NameId nameId;
		/// <summary>
		/// Capacity 1 because a subject usually carries a single confirmation. Any number can be
		/// added.
		/// </summary>
		private IList<SubjectConfirmation> subjectConfirmationList = new List<SubjectConfirmation>(1);
		#endregion

		#region Constructors
		/// <summary>
		/// Construct an instance of Subject to parses SAML 2.0 assertion subject element.
		/// </summary>
		/// <param name="xmlElement"></param>
		public Subject(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubject);

			// Only element children are read. If an identifier kind repeats, the last one wins,
			// and every SubjectConfirmation is collected in document order.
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
					else if (SubjectConfirmation.IsValid(element))
					{
						subjectConfirmationList.Add(new SubjectConfirmation(element));
					}
				}
			}
		}

		/// <summary>
		/// Construct an instance of Subject to generates SAML 2.0 assertion subject element.
		/// </summary>
		public Subject()
			: base(null)
		{
		}

		/// <summary>
		/// Construct an instance of Subject to generates SAML 2.0 assertion subject element.
		/// </summary>
		/// <param name="baseId">The subject identifier.</param>
		public Subject(BaseId baseId)
			: base(null)
		{
			this.baseId = baseId;
		}

		/// <summary>
		/// Construct an instance of Subject to generates SAML 2.0 assertion subject element.
		/// </summary>
		/// <param name="encryptedId">The encrypted subject identifier.</param>
		public Subject(EncryptedId encryptedId)
			: base(null)
		{
			this.encryptedId = encryptedId;
		}

		/// <summary>
		/// Construct an instance of Subject to generates SAML 2.0 assertion subject element.
		/// </summary>
		/// <param name="nameId">The name identifier.</param>
		public Subject(NameId nameId)
			: base(null)
		{
			this.nameId = nameId;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Determine whether the SamlXml element is SAML 2.0 assertion subject element.
		/// </summary>
		/// <param name="xmlElement">The given xml element.</param>
		/// <returns>A flag indicating if the xmlElement is SAML 2.0 assertion subject element.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals(Constants.SUBJECT_ELEMENT_NAME)
				&& xmlElement.NamespaceURI.Equals(Constants.SAML_NAMESPACE);
		}

		/// <summary>
		/// Generates SAML 2.0 assertion subject element.
		/// </summary>
		/// <returns>The XmlElement of SAML 2.0 assertion subject.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement element = xmlDocument.CreateElement(Constants.SAML_PREFIX,
				Constants.SUBJECT_ELEMENT_NAME, Constants.SAML_NAMESPACE);

			// Only one identifier is written, chosen in the order BaseId, NameId, EncryptedId.
			// Lower-priority identifiers that are set are silently left out.
			if (baseId != null)
				element.AppendChild(baseId.GetXml(xmlDocument));
			else if (nameId != null)
				element.AppendChild(nameId.GetXml(xmlDocument));
			else if (encryptedId != null)
				element.AppendChild(encryptedId.GetXml(xmlDocument));

			// Confirmations follow the identifier, in list order.
			foreach (SubjectConfirmation subjectConfirmation in subjectConfirmationList)
				element.AppendChild(subjectConfirmation.GetXml(xmlDocument));

			return element;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Represents a subject identifier.
		/// </summary>
		public BaseId BaseId
		{
			get { return baseId; }
			set { baseId = value; }
		}

		/// <summary>
		/// Represents an encrypted subject identifier.
		/// </summary>
		public EncryptedId EncryptedId
		{
			get { return encryptedId; }
			set { encryptedId = value; }
		}

		/// <summary>
		/// Represents a name identifier.
		/// </summary>
		public NameId NameId
		{
			get { return nameId; }
			set { nameId = value; }
		}

		/// <summary>
		/// Represents a list of subjectConfirmation elements. 
		/// </summary>
		public IList<SubjectConfirmation> SubjectConfirmations
		{
			get { return subjectConfirmationList; }
			set { subjectConfirmationList = value; }
		}
		#endregion
	}
}
