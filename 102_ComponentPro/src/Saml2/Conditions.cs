using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
	/// <summary>
	/// The Conditions element indicates any conditions that must be verified or obligations that must be fulfilled when making the access control decision.
	/// </summary>
	public class Conditions : SamlObject
	{
		/// <summary>
		/// The list starts empty, so GetXml writes no child conditions until some are added.
		/// </summary>
		private IList<Condition> conditionList = new List<Condition>();
		private DateTime notBefore;
		private DateTime notOnOrAfter;

		/// <summary>
		/// Initializes a new instance of the Conditions class.
		/// </summary>
		public Conditions() :
			base(null /* SamlObject XmlElement */)
		{
			// MinValue and MaxValue act as "no bound". GetXml leaves out the matching attribute
			// when a value sits at its sentinel.
			this.notBefore = DateTime.MinValue;
			this.notOnOrAfter = DateTime.MaxValue;
		}


		/// <summary>
		/// Initializes a new instance of the Conditions class.
		/// </summary>
		/// <param name="timeSpan">The time span to construct the condition.</param>
		public Conditions(TimeSpan timeSpan) :
			base(null /* SamlObject XmlElement */)
		{
			this.notBefore = DateTime.MinValue;
			this.notOnOrAfter = DateTime.MaxValue;

			DateTime now = DateTime.UtcNow;
			// The window is centred on the current UTC time. For example, a 5-minute span gives
			// now-5min to now+5min, 10 minutes in all.
			this.notBefore = now.Subtract(timeSpan);
			this.notOnOrAfter = now.Add(timeSpan);
		}


		/// <summary>
		/// Initializes a new instance of the Conditions class.
		/// </summary>
		/// <param name="xmlElement">Xml element.</param>
		public Conditions(XmlElement xmlElement) :
			base(xmlElement)
		{
			if (!IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotConditions);
			}

			this.notBefore = XmlUtil.GetDateTimeFromXmlElement(xmlElement, "NotBefore");
			// A missing NotOnOrAfter becomes MaxValue, which means no expiry, and it is not
			// written back out by GetXml.
			this.notOnOrAfter = XmlUtil.GetDateTimeFromXmlElement(xmlElement, "NotOnOrAfter", DateTime.MaxValue);

			// Only element children are considered. Text and comments are skipped.
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				if (childNode is XmlElement)
				{
					XmlElement childElement = (XmlElement)childNode;

					// Children that match none of the three known condition types are dropped
					// silently. They are lost when GetXml rebuilds the element.
					if (AudienceRestriction.IsValid(childElement))
					{
						this.conditionList.Add(new AudienceRestriction(childElement));
					}
					else
						if (OneTimeUse.IsValid(childElement))
					{
						this.conditionList.Add(new OneTimeUse(childElement));
					}
					else
						if (ProxyRestriction.IsValid(childElement))
					{
						this.conditionList.Add(new ProxyRestriction(childElement));
					}
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the Conditions class.
		/// </summary>
		/// <param name="notBefore">The earliest time instant at which the assertion is valid.</param>
		/// <param name="notOnOrAfter">The time instant at which the assertion has expired.</param>
		public Conditions(DateTime notBefore, DateTime notOnOrAfter) :
			base(null /* SamlObject XmlElement */)
		{
			this.notBefore = DateTime.MinValue;
			this.notOnOrAfter = DateTime.MaxValue;

			this.notBefore = notBefore;
			this.notOnOrAfter = notOnOrAfter;
		}

		/// <summary>
		/// Parse an XmlElement value to determine if it is a valid element.
		/// </summary>
		/// <param name="xmlElement">The Xml element which to be verified.</param>
		/// <returns>True if the value is a valid element; otherwise, false.</returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			// Both the local name and the SAML 2.0 assertion namespace must match. The prefix does
			// not matter.
			return xmlElement.LocalName.Equals("Conditions") &&
				xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
		}


		/// <summary>
		/// determines whether or not the assertion falls within its period of validity.
		/// </summary>
		/// <returns>true if the assertion falls within its period of validity; otherwise, false.</returns>
		public bool IsWithinTimePeriod()
		{
			DateTime now = DateTime.UtcNow;

			// NotBefore is inclusive: at exactly that instant the assertion is already valid.
			if (now < notBefore)
			{
				SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The NotBefore date/time is {1}.",
					now, notBefore);
				return false;
			}

			// NotOnOrAfter is exclusive: at exactly that instant the assertion has expired.
			if (now >= notOnOrAfter)
			{
				SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The NotOnOrAfter date/time is {1}.",
					now, notOnOrAfter);
				return false;
			}

			return true;
		}

		/// <summary>
		/// determines whether or not the assertion falls within its period of validity.
		/// </summary>
		/// <param name="clockSkew">Clock skew value</param>
		/// <returns>true if the assertion falls within its period of validity; otherwise, false.</returns>
		public bool IsWithinTimePeriod(TimeSpan clockSkew)
		{
			DateTime now = DateTime.UtcNow;

			// The skew widens both ends. For example, with a 2-minute skew and a window of 10:00
			// to 10:05, the accepted range is 09:58 to 10:07.
			if (now + clockSkew < notBefore)
			{
				SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The clock skew is {1}. The NotBefore date/time is {2}. The NotBefore date/time with skew is {3}.",
					now, clockSkew, notBefore, notBefore - clockSkew);
				return false;
			}

			if (now - clockSkew >= notOnOrAfter)
			{
				SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The clock skew is {1}. The NotOnOrAfter date/time is {2}. The NotOnOrAfter date/time with skew is {3}.",
					now, clockSkew, notOnOrAfter, notOnOrAfter + clockSkew);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the XML representation of this object.
		/// </summary>
		/// <param name="xmlDocument">The XmlDocument object that will host the xml representation of this object.</param>
		/// <returns>Xml representation of Conditions element.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// The element is always emitted with the "saml" prefix in the SAML 2.0 assertion
			// namespace.
			XmlElement conditionsElement = xmlDocument.CreateElement("saml", "Conditions", "urn:oasis:names:tc:SAML:2.0:assertion");

			if (notBefore != DateTime.MinValue)
			{
				conditionsElement.SetAttribute("NotBefore", SamlUtil.ToDateTimeString(notBefore));
			}

			if (notOnOrAfter != DateTime.MaxValue)
			{
				conditionsElement.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(notOnOrAfter));
			}

			// Conditions are written in list order.
			foreach (Condition condition in conditionList)
			{
				conditionsElement.AppendChild(condition.GetXml(xmlDocument));
			}

			return conditionsElement;
		}

		/// <summary>
		/// Gets or sets the list of conditions.
		/// </summary>
		/// <value>The list of conditions.</value>
		public IList<Condition> ConditionsList
		{
			get
			{
				return conditionList;
			}
			set
			{
				conditionList = value;
			}
		}

		/// <summary>
		/// Gets or sets the instant before which the assertion may not be accepted.
		/// </summary>
		/// <value>The instant before which the assertion may not be accepted.</value>
		public DateTime NotBefore
		{
			get
			{
				return notBefore;
			}
			set
			{
				notBefore = value;
			}
		}

		/// <summary>
		/// Gets or sets the instant after which the assertion is considered to have expired.
		/// </summary>
		/// <value>The instant after which the assertion is considered to have expired.</value>
		public DateTime NotOnOrAfter
		{
			get
			{
				return notOnOrAfter;
			}
			set
			{
				notOnOrAfter = value;
			}
		}
	}

	/// <summary>
	/// The EncryptedElementType complex type is used to enable the encryption of one of the following elements: Assertion, NameID or Attribute.
	/// </summary>
	public abstract class EncryptedElementType : SamlObject
	{
		private XmlElement encryptedData;
		private XmlNodeList encryptedKeys;

		#region Constructors and Destructors
		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedElementType"/> class.
		/// </summary>
		protected EncryptedElementType() :
			base(null /* SamlObject XmlElement */)
		{
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedElementType"/> class.
		/// </summary>
		/// <param name="xmlElement">Xml element.</param>
		protected EncryptedElementType(XmlElement xmlElement) :
			base(xmlElement)
		{
			// EncryptedData must be a direct child. Only the first match is kept, and the field is
			// null when none is present.
			this.encryptedData = (XmlElement)xmlElement.SelectSingleNode("*[local-name(.) = 'EncryptedData' and namespace-uri(.) = 'http://www.w3.org/2001/04/xmlenc#']");
			// Only direct child keys are taken; keys nested inside EncryptedData's KeyInfo stay
			// within it and are written out with it by UpdateXml.
			this.encryptedKeys = xmlElement.SelectNodes("*[local-name(.) = 'EncryptedKey' and namespace-uri(.) = 'http://www.w3.org/2001/04/xmlenc#']");
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptedElementType"/> class.
		/// </summary>
		/// <param name="encryptedData">Encrypted data.</param>
		/// <param name="encryptedKeys">Encrypted keys.</param>
		public EncryptedElementType(XmlElement encryptedData, XmlNodeList encryptedKeys) :
			base(encryptedData)
		{
			this.encryptedData = encryptedData;
			this.encryptedKeys = encryptedKeys;
		}
		#endregion

		/// <summary>
		/// Appends copies of the encrypted data and the encrypted keys to the specified XML element.
		/// </summary>
		/// <param name="xmlElement">Saml Xml element</param>
		protected void UpdateXml(XmlElement xmlElement)
		{
			if (this.encryptedData != null)
			{
				// ImportNode makes a deep copy owned by the target document. The stored nodes are
				// left in their own document.
				xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(this.encryptedData, true));
			}

			if (this.encryptedKeys != null)
			{
				// Keys are appended after the encrypted data, in document order.
				foreach (XmlElement encryptedKey in this.encryptedKeys)
				{
					xmlElement.AppendChild(xmlElement.OwnerDocument.ImportNode(encryptedKey, true));
				}
			}
		}

		/// <summary>
		/// Gets or sets the EncryptedData element.
		/// </summary>
		public XmlElement EncryptedData
		{
			get
			{
				return encryptedData;
			}
			set
			{
				encryptedData = value;
			}
		}

		/// <summary>
		/// Gets or sets the EncryptedKeys.
		/// </summary>
		public XmlNodeList EncryptedKeys
		{
			get
			{
				return encryptedKeys;
			}
			set
			{
				encryptedKeys = value;
			}
		}

		/// <summary>
		/// Gets an array of System.Security.Cryptography.Xml.EncryptedKey objects.
		/// </summary>
		/// <returns>Array of System.Security.Cryptography.Xml.EncryptedKey objects.</returns>
		public System.Security.Cryptography.Xml.EncryptedKey[] GetEncryptedKeyObjects()
		{
			var encryptedKeys = new List<System.Security.Cryptography.Xml.EncryptedKey>();

			// There is no null check here, so EncryptedKeys must be set before this is called.
			// Each element must be a valid xenc:EncryptedKey for LoadXml to succeed.
			foreach (XmlElement xmlElement in this.encryptedKeys)
			{
				var encryptedKey = new System.Security.Cryptography.Xml.EncryptedKey();
				encryptedKey.LoadXml(xmlElement);
				encryptedKeys.Add(encryptedKey);
			}

			return encryptedKeys.ToArray();
		}
	}
}
