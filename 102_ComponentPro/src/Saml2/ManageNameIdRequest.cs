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
	/// <summary>
	/// Represents the &lt;samlp:ManageNameIDRequest&gt; element.
	/// </summary>
	public class ManageNameIdRequest : RequestAbstractType
	{
		private NameId _identifier;
		private EncryptedId _encryptedIdentifier;
		private NewId _newId;
		private NewEncryptedId _newEncryptedId;
		private Terminate _terminate;

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public ManageNameIdRequest()
		{
		}

		/// <summary>
		/// Constructs a new instance with the given xmlElement.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> used to instantiate a new ManageNameIdRequest instance.
		/// </param>
		public ManageNameIdRequest(XmlElement xmlElement)
			: base(xmlElement)
		{
			// The base constructor has already parsed the common fields before this check.
			if (!ManageNameIdRequest.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAManageNameIdRequest);
			}

			// Only element children are looked at; text and comments are skipped.
			foreach (XmlNode xmlNode in xmlElement.ChildNodes)
			{
				if (xmlNode is XmlElement)
				{
					XmlElement childXmlElement = (XmlElement)xmlNode;
					// The first matching type wins; a repeated child of the same kind overwrites
					// the earlier one.
					if (NameId.IsValid(childXmlElement))
					{
						_identifier = new NameId(childXmlElement);
					}
					else if (EncryptedId.IsValid(childXmlElement))
					{
						_encryptedIdentifier = new EncryptedId(childXmlElement);
					}
					else if (NewId.IsValid(childXmlElement))
					{
						_newId = new NewId(childXmlElement);
					}
					else if (NewEncryptedId.IsValid(childXmlElement))
					{
						_newEncryptedId = new NewEncryptedId(childXmlElement);
					}
					else if (Terminate.IsValid(childXmlElement))
					{
						_terminate = new Terminate(childXmlElement);
					}
				}
			}
		}

		#region SignableSamlObject methods

		/// <summary>
		/// Creates an <see cref="PrefixSignedXml"/> instance used to sign this <see cref="ManageNameIdRequest"/>.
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
		/// Determines whether an <see cref="XmlElement"/> is a valid <see cref="ManageNameIdRequest"/>.
		/// </summary>
		/// <param name="xmlElement">
		/// The <see cref="XmlElement"/> to evaluate.
		/// </param>
		/// <returns>
		/// <c>true</c> if <paramref name="xmlElement"/> was a valid <see cref="ManageNameIdRequest"/>, otherwise <c>false</c>.
		/// </returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// The local name uses "ID" in capitals, unlike the class name; the match is
			// case-sensitive.
			return
				xmlElement.LocalName.Equals("ManageNameIDRequest") &&
				xmlElement.NamespaceURI.Equals(SamlConstants.NamespaceUriProtocol);
		}

		/// <summary>
		/// Creates a new <see cref="XmlElement"/> representaion of this <see cref="ManageNameIdRequest"/>.
		/// </summary>
		/// <param name="xmlDocument">
		/// The <see cref="XmlDocument"/> from which to create the element.
		/// </param>
		/// <returns>
		/// The <see cref="XmlElement"/> representaion of this <see cref="ManageNameIdRequest"/>.
		/// </returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// Uses the PrefixSaml prefix in the protocol namespace.
			XmlElement xmlElement = xmlDocument.CreateElement(SamlConstants.PrefixSaml, "ManageNameIDRequest", SamlConstants.NamespaceUriProtocol);

			base.UpdateXml(xmlElement);

			// Children are written in a fixed order: identifier, encrypted identifier, new id, new
			// encrypted id, then terminate.
			if (_identifier != null)
			{
				xmlElement.AppendChild(_identifier.GetXml(xmlDocument));
			}

			if (_encryptedIdentifier != null)
			{
				xmlElement.AppendChild(_encryptedIdentifier.GetXml(xmlDocument));
			}

			if (_newId != null)
			{
				xmlElement.AppendChild(_newId.GetXml(xmlDocument));
			}

			if (_newEncryptedId != null)
			{
				xmlElement.AppendChild(_newEncryptedId.GetXml(xmlDocument));
			}

			if (_terminate != null)
			{
				xmlElement.AppendChild(_terminate.GetXml(xmlDocument));
			}

			return xmlElement;
		}

		/// <summary>
		/// Gets and sets the EncryptedId.
		/// </summary>
		public EncryptedId EncryptedId
		{
			get { return _encryptedIdentifier; }
			set { _encryptedIdentifier = value; }
		}

		/// <summary>
		/// Gets and sets the NameId.
		/// </summary>
		public NameId NameId
		{
			get { return _identifier; }
			set { _identifier = value; }
		}

		/// <summary>
		/// Gets and sets the NewEncryptedId.
		/// </summary>
		public NewEncryptedId NewEncryptedId
		{
			get { return _newEncryptedId; }
			set { _newEncryptedId = value; }
		}

		/// <summary>
		/// Gets and sets the NewId.
		/// </summary>
		public NewId NewId
		{
			get { return _newId; }
			set { _newId = value; }
		}

		/// <summary>
		/// Gets and sets the Terminate element.
		/// </summary>
		public Terminate Terminate
		{
			get { return _terminate; }
			set { _terminate = value; }
		}

	}
}
