/*
 * Models the SAML 2.0 assertion SubjectConfirmationData element. The XmlElement constructor parses
 * the validity window, recipient, request reference, address and any KeyInfo child into fields,
 * while the other constructors set a window directly. DateTime.MinValue and DateTime.MaxValue
 * stand for "no limit". The time checks treat them as open bounds, and GetXml uses them to decide
 * which time attributes to omit.
 */
using System;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2
{
	public class SubjectConfirmationData : SamlObject
	{
		/// <summary>
		/// With an unbounded window, IsWithinTimePeriod is true at any time and GetXml writes
		/// neither time attribute.
		/// </summary>
		public SubjectConfirmationData() : base(null)
		{
			this.notBefore = DateTime.MinValue;
			this.notOnOrAfter = DateTime.MaxValue;
		}

		public SubjectConfirmationData(XmlElement xmlElement) : base(xmlElement)
		{
			// The name and namespace are checked first, so a wrong element throws instead of
			// producing a half-empty object.
			if (!SubjectConfirmationData.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotASubjectConfirmationData);
			}

			notBefore = XmlUtil.GetAttributeAsDateTime(xmlElement, "NotBefore");
			notOnOrAfter = XmlUtil.GetAttributeAsDateTime(xmlElement, "NotOnOrAfter", DateTime.MaxValue);
			recipient = XmlUtil.GetAttributeAsString(xmlElement, "Recipient");
			inResponseTo = XmlUtil.GetAttributeAsString(xmlElement, "InResponseTo");
			address = XmlUtil.GetAttributeAsString(xmlElement, "Address");

			foreach (XmlNode xmlNode in xmlElement.ChildNodes)
			{
				if (xmlNode is XmlElement)
				{
					XmlElement childElement = (XmlElement)xmlNode;

					if (IsValidKeyInfo(childElement))
					{
						// Only direct children are scanned, and each match overwrites the field,
						// so with several KeyInfo elements the last one wins.
						keyInfo = childElement;
					}
				}
			}
		}

		private static bool IsValidKeyInfo(XmlElement childElement)
		{
			return childElement.LocalName.Equals("KeyInfo") && childElement.NamespaceURI.Equals("http://www.w3.org/2000/09/xmldsig#");
		}

		public SubjectConfirmationData(DateTime notBefore, DateTime notOnOrAfter) : base(null)
		{
			this.notBefore = notBefore;
			this.notOnOrAfter = notOnOrAfter;
		}

		public bool IsWithinTimePeriod()
		{
			DateTime now = DateTime.UtcNow;

			// Returns true only when notBefore <= now < notOnOrAfter; the start is inclusive and
			// the end exclusive.
			return !(now < notBefore || now >= notOnOrAfter);
		}

		public bool IsWithinTimePeriod(TimeSpan clockSkew)
		{
			DateTime now = DateTime.UtcNow;

			// The skew widens both ends. With 5 minutes of skew and notBefore at 10:00, a reading
			// of 9:57 shifts to 10:02 and passes; with notOnOrAfter at 10:00, a reading of 10:03
			// shifts back to 9:58 and passes.
			return !(now.Add(clockSkew) < notBefore || now.Subtract(clockSkew) >= notOnOrAfter);
		}

		public SubjectConfirmationData(TimeSpan timeSpan) : base(null)
		{
			DateTime utcNow = DateTime.UtcNow;

			// Centres the window on the current UTC time, so a 10-minute span gives now-10 to
			// now+10; a span too large for DateTime makes Subtract or Add throw.
			notBefore = utcNow.Subtract(timeSpan);
			notOnOrAfter = utcNow.Add(timeSpan);
		}

		public static bool IsValid(XmlElement xmlElement)
		{
			return xmlElement.LocalName.Equals("SubjectConfirmationData") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}

		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			var element = xmlDocument.CreateElement("saml", "SubjectConfirmationData", "urn:oasis:names:tc:SAML:2.0:assertion");

			if (notBefore != DateTime.MinValue)
			{
				element.SetAttribute("NotBefore", SamlUtil.ToDateTimeString(notBefore));
			}

			if (notOnOrAfter != DateTime.MaxValue)
			{
				element.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(notOnOrAfter));
			}

			if (!string.IsNullOrEmpty(recipient))
			{
				element.SetAttribute("Recipient", recipient);
			}

			if (!string.IsNullOrEmpty(inResponseTo))
			{
				element.SetAttribute("InResponseTo", inResponseTo);
			}

			if (!string.IsNullOrEmpty(address))
			{
				element.SetAttribute("Address", address);
			}

			if (keyInfo != null)
			{
				// ImportNode deep-copies the element into the target document, because appending a
				// node owned by another document would throw.
				element.AppendChild(xmlDocument.ImportNode(keyInfo, true));
			}

			return element;
		}

		public string Address
		{
			get { return address; }
			set { address = value; }
		}

		public string InResponseTo
		{
			get { return inResponseTo; }
			set { inResponseTo = value; }
		}

		public XmlElement KeyInfo
		{
			get { return keyInfo; }
			set { keyInfo = value; }
		}

		public DateTime NotBefore
		{
			get { return notBefore; }
			set { notBefore = value; }
		}

		public DateTime NotOnOrAfter
		{
			get { return notOnOrAfter; }
			set { notOnOrAfter = value; }
		}

		public string Recipient
		{
			get { return recipient; }
			set { recipient = value; }
		}

		private string address;
		private string inResponseTo;
		private XmlElement keyInfo;
		private DateTime notBefore;
		private DateTime notOnOrAfter;
		private string recipient;
	}
}
