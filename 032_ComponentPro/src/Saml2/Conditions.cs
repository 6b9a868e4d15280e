/*
 * Holds the validity window and child conditions of a SAML 2.0 assertion Conditions element.
 * DateTime.MinValue and DateTime.MaxValue mark an open NotBefore or NotOnOrAfter. The constructors
 * start from these values, GetXml omits any bound still equal to them, and the XML constructor
 * falls back to MaxValue when NotOnOrAfter is missing. The IsWithinTimePeriod overloads test the
 * current UTC time against the half-open window from NotBefore up to, but not including,
 * NotOnOrAfter. One overload widens that window by a clock-skew tolerance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;
using ComponentPro.Saml.Diagnostics;

namespace ComponentPro.Saml2
{
    public class Conditions : SamlObject
    {
        private DateTime notBefore;
        private DateTime notOnOrAfter;

        private IList<Condition> conditions = new List<Condition>();

        public Conditions() : base(null)
        {
            notBefore = DateTime.MinValue;
            notOnOrAfter = DateTime.MaxValue;
        }
        /// <summary>
        /// Builds a window centred on the current UTC time. For example, a five-minute span at
        /// 12:00 gives NotBefore 11:55 and NotOnOrAfter 12:05. A negative span puts NotBefore after
        /// NotOnOrAfter, so no instant falls inside.
        /// </summary>
        public Conditions(TimeSpan timeSpan) : base(null)
        {
            notBefore = DateTime.MinValue;
            notOnOrAfter = DateTime.MaxValue;

            DateTime now = DateTime.UtcNow;
            notBefore = now.Subtract(timeSpan);
            notOnOrAfter = now.Add(timeSpan);
        }
        public Conditions(XmlElement xmlElement)
            : base(xmlElement)
        {
            if (!IsValid(xmlElement))
                throw new SamlException(SamlExceptionStatus.XmlIsNotConditions);

            notBefore = xmlElement.GetAttributeAsDateTime("NotBefore");
            notOnOrAfter = xmlElement.GetAttributeAsDateTime("NotOnOrAfter", DateTime.MaxValue);

            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                if (!(xmlNode is XmlElement))
                    continue;

                var element = (XmlElement)xmlNode;
                // Only AudienceRestriction, OneTimeUse and ProxyRestriction children are kept, in
                // document order. Any other child element is dropped and will not be written by
                // GetXml.
                if (AudienceRestriction.IsValid(element))
                    conditions.Add(new AudienceRestriction(element));
                else if (OneTimeUse.IsValid(element))
                    conditions.Add(new OneTimeUse(element));
                else if (ProxyRestriction.IsValid(element))
                    conditions.Add(new ProxyRestriction(element));
            }
        }

        public Conditions(DateTime notBefore, DateTime notOnOrAfter) : base(null)
        {
            this.notBefore = DateTime.MinValue;
            this.notOnOrAfter = DateTime.MaxValue;

            this.notBefore = notBefore;
            this.notOnOrAfter = notOnOrAfter;
        }
                
        public static bool IsValid(XmlElement xmlElement)
        {
            return xmlElement.LocalName.Equals("Conditions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:2.0:assertion");
        }

        public bool IsWithinTimePeriod()
        {
            // DateTime comparison uses ticks and ignores Kind, so the bounds must hold UTC values
            // for this test to agree with the UTC clock.
            var now = DateTime.UtcNow;
            if (now < notBefore)
            {
                SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The NotBefore date/time is {1}.", now, notBefore);
                return false;
            }

            // NotOnOrAfter itself lies outside the window: at exactly that instant the result is
            // false.
            if (now >= notOnOrAfter)
            {
                SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The NotOnOrAfter date/time is {1}.", now, notOnOrAfter);
                return false;
            }

            return true;
        }
        public bool IsWithinTimePeriod(TimeSpan clockSkew)
        {
            // Widens the window by clockSkew on both sides. With NotOnOrAfter 12:00 and a
            // two-minute skew, 12:01 passes because 11:59 is before 12:00, while 12:02 fails
            // because 12:00 is not before 12:00. Likewise, with NotBefore 12:00, 11:58 passes
            // because 12:00 is not earlier than 12:00.
            var now = DateTime.UtcNow;
            // Skew is applied to now rather than to NotBefore, so an open start of MinValue stays
            // in range.
            if (now + clockSkew < notBefore)
            {
                SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The clock skew is {1}. The NotBefore date/time is {2}. The NotBefore date/time with skew is {3}.", now, clockSkew, notBefore, notBefore - clockSkew);
                return false;
            }

            // Skew is applied to now rather than to NotOnOrAfter, so an open end of MaxValue stays
            // in range.
            if (now - clockSkew >= notOnOrAfter)
            {
                SamlTrace.Log(LogLevel.Verbose, "The current UTC date/time is {0}. The clock skew is {1}. The NotOnOrAfter date/time is {2}. The NotOnOrAfter date/time with skew is {3}.", now, clockSkew, notOnOrAfter, notOnOrAfter + clockSkew);
                return false;
            }

            return true;
        }
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {
            var element = xmlDocument.CreateElement("saml", "Conditions", "urn:oasis:names:tc:SAML:2.0:assertion");
            // A window that is open at both ends serializes with no time attributes at all.
            if (notBefore != DateTime.MinValue)
                element.SetAttribute("NotBefore", SamlUtil.ToDateTimeString(notBefore));

            if (notOnOrAfter != DateTime.MaxValue)
                element.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(notOnOrAfter));

            // Each condition writes its own element, in list order.
            foreach (Condition condition in conditions)
                element.AppendChild(condition.GetXml(xmlDocument));

            return element;
        }

        public IList<Condition> ConditionsList { get => conditions; set => conditions = value; }
        
        public DateTime NotBefore { get => notBefore; set => notBefore = value; }
        
        public DateTime NotOnOrAfter { get => notOnOrAfter; set => notOnOrAfter = value; }
    }
}
