/*
 * Models samlp:IDPList as an ordered list of IdpEntry items plus an optional GetComplete. Parsing
 * sorts direct child elements into those two slots, and GetXml writes them back.
 */
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2
{
	public class IdpList : SamlObject
	{
		/// <summary>
		/// Starts empty so that parsing can add entries directly; the setter can still replace it
		/// with null.
		/// </summary>
		private IList<IdpEntry> idpEntries = new List<IdpEntry>();

		private GetComplete getComplete;

		public IList<IdpEntry> IdpEntries
		{
			get
			{
				return idpEntries;
			}
			set
			{
				idpEntries = value;
			}
		}

		public GetComplete GetComplete
		{
			get
			{
				return getComplete;
			}
			set
			{
				getComplete = value;
			}
		}

		public IdpList()
			: base(null)
		{
		}

		public IdpList(XmlElement xmlElement)
			: base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotAnIdpList);
			}
			// Other elements and non-element nodes are ignored. If several GetComplete children
			// occur, the last one wins.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				XmlElement xmlElement2 = childNode as XmlElement;
				if (xmlElement2 != null)
				{
					if (IdpEntry.IsValid(xmlElement2))
					{
						idpEntries.Add(new IdpEntry(xmlElement2));
					}
					else if (ComponentPro.Saml2.GetComplete.IsValid(xmlElement2))
					{
						getComplete = new GetComplete(xmlElement2);
					}
				}
			}
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("IDPList") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:protocol");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = xmlDocument.CreateElement("samlp", "IDPList", "urn:oasis:names:tc:SAML:2.0:protocol");
			// Entries are always written before GetComplete, whatever order the source had, and a
			// null IdpEntries list is tolerated.
			if (idpEntries != null)
			{
				foreach (IdpEntry idpEntry in idpEntries)
				{
					xmlElement.AppendChild(idpEntry.GetXml(xmlDocument));
				}
			}
			if (getComplete != null)
			{
				xmlElement.AppendChild(getComplete.GetXml(xmlDocument));
			}
			return xmlElement;
		}
	}
}
