using System;
using System.Collections.Generic;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml1
{
	/// <summary>
	/// Represents a SAML Conditions element.
	/// </summary>
	public class Conditions : SamlObject
	{
		private IList<Condition> conditions = new List<Condition>();
		/// <summary>
		/// These flags track whether each bound was supplied, because a DateTime field can never be
		/// null. Both bounds are optional.
		/// </summary>
		private bool isSetNotBefore;
		private bool isSetNotOnOrAfter;
		private DateTime notBefore;
		private DateTime notOnOrAfter;

        /// <summary>
        /// Creates an empty Conditions object.
        /// </summary>
		public Conditions() : base(null)
		{
		}

		/// <summary>
		/// Creates a Conditions object with the given notBefore and notOnOrAfter values that are created by subtracting/ adding the timespan to UTC Now.
		/// </summary>
		/// <param name="timeSpan"></param>
		public Conditions(TimeSpan timeSpan) : base(null)
		{
			DateTime now = DateTime.UtcNow;
            // The window is symmetric around now. For example, with 5 minutes at 12:00 UTC the
            // window runs from 11:55 up to, but not including, 12:05.
            this.notBefore = now.Subtract(timeSpan);
            this.notOnOrAfter = now.Add(timeSpan);
			this.isSetNotBefore = true;
			this.isSetNotOnOrAfter = true;
		}

        /// <summary>
        /// Creates a Contitions object from the given XmlElement.
        /// </summary>
        /// <param name="xmlElement"></param>
		public Conditions(XmlElement xmlElement) : base(xmlElement)
		{
			if(!Conditions.IsValid(xmlElement))
			{
				throw new SamlException(SamlExceptionStatus.XmlIsNotConditions);
			}

			if(xmlElement.HasAttribute("NotBefore"))
			{
				this.notBefore = SamlUtil.ToDateTime(xmlElement.GetAttribute("NotBefore"), "NotBefore");
				this.isSetNotBefore = true;
			}
			if(xmlElement.HasAttribute("NotOnOrAfter"))
			{
				this.notOnOrAfter = SamlUtil.ToDateTime(xmlElement.GetAttribute("NotOnOrAfter"), "NotOnOrAfter");
				this.isSetNotOnOrAfter = true;
			}

			// Only AudienceRestrictionCondition and DoNotCacheCondition children are kept; any
			// other child element is dropped.
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				if(node is XmlElement)
				{
					XmlElement childElement = (XmlElement)node;
					if(AudienceRestrictionCondition.IsValid(childElement))
					{
						this.conditions.Add(new AudienceRestrictionCondition(childElement));
					}
					else if(DoNotCacheCondition.IsValid(childElement))
					{
						this.conditions.Add(new DoNotCacheCondition(childElement));
					}
				}
			}
		}
        
		/// <summary>
		/// Creates a Conditions object with the given notBefore and notOnOrAfter values.
		/// </summary>
		/// <param name="notBefore"></param>
		/// <param name="notOnOrAfter"></param>
		public Conditions(DateTime notBefore, DateTime notOnOrAfter) : base(null)
		{
			this.notBefore = notBefore;
			this.notOnOrAfter = notOnOrAfter;
			this.isSetNotBefore = true;
			this.isSetNotOnOrAfter = true;
		}

	    /// <summary>
	    /// Determines whether the given XML element is a valid SAML Conditions element.
	    /// </summary>
	    /// <param name="xmlElement"></param>
	    /// <returns></returns>
		public static bool IsValid(XmlElement xmlElement)
		{
			if(xmlElement == null) throw new ArgumentNullException("xmlElement");
			return xmlElement.LocalName.Equals("Conditions") && xmlElement.NamespaceURI.Equals("urn:oasis:names:tc:SAML:1.0:assertion");
		}
        
        /// <summary>
        /// Returns true if the current time is within the boundaries and if the object is asserted.
        /// </summary>
        /// <returns></returns>
		public bool IsWithin()
		{
			DateTime now = DateTime.UtcNow;
			// NotBefore is inclusive and NotOnOrAfter is exclusive. With no bounds set, this
			// always returns true.
			if(isSetNotBefore && now < notBefore)
			{
				return false;
			}
			else if(isSetNotOnOrAfter && now >= notOnOrAfter)
			{
				return false;
			}
			else
				return true;
		}

        /// <summary>
        /// Returns true if the current time is  contained in the region defined by the bounds of notBefore and  notOnOrAfter when offset by the amount specified.
        /// </summary>
        /// <param name="clockSkew"></param>
        /// <returns></returns>
		public bool IsWithin(TimeSpan clockSkew)
		{
			DateTime now = DateTime.UtcNow;
			// The skew widens both ends. For example, with NotOnOrAfter at 12:05 and a 2-minute
			// skew, 12:06 still passes and 12:07 fails.
			if(isSetNotBefore && now < (notBefore - clockSkew))
			{
				return false;
			}
			else if(isSetNotOnOrAfter && now >= (notOnOrAfter + clockSkew))
			{
				return false;
			}
			else
				return true;
		}

        /// <summary>
        /// Returns Xml representation of this object.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns>Returns Xml representation of this object.</returns>
		public override XmlElement GetXml(XmlDocument xmlDocument)
		{
			// No null check on xmlDocument here, so a null argument fails inside CreateElement.
			XmlElement xmlElement = xmlDocument.CreateElement("saml", "Conditions", "urn:oasis:names:tc:SAML:1.0:assertion");

			if(this.isSetNotBefore)
			{
				xmlElement.SetAttribute("NotBefore", SamlUtil.ToDateTimeString(this.notBefore));
			}
			if(this.isSetNotOnOrAfter)
			{
				xmlElement.SetAttribute("NotOnOrAfter", SamlUtil.ToDateTimeString(this.notOnOrAfter));
			}

			// Only the two known condition types are written; any other Condition subclass in the
			// list is silently dropped from the output.
			foreach(Condition condition in conditions)
			{
				if(condition is AudienceRestrictionCondition)
				{
					xmlElement.AppendChild(condition.GetXml(xmlDocument));
				}
				else if(condition is DoNotCacheCondition)
				{
					xmlElement.AppendChild(condition.GetXml(xmlDocument)); 
				}
			}
			
			return xmlElement; 
		}

        /// <summary>
        /// Gets or sets the collection of conditions.
        /// </summary>
        public IList<Condition> ConditionsList
		{
			get { return conditions; }
			set { this.conditions = value; }
		}

		/// <summary>
		/// Indicates whether object has notBefore property.
		/// </summary>
		public bool HasNotBefore
		{
            get { return this.isSetNotBefore; }
		}

		/// <summary>
		/// Indicates whether object has notOnOrAfter property.
		/// </summary>
		public bool HasNotOnOrAfter
		{
			get { return this.isSetNotOnOrAfter; }
		}

		/// <summary>
		/// Gets or sets the notBefore value.
		/// </summary>
		public DateTime NotBefore
		{
            get { return this.notBefore; }
            // Setting a bound through the property also marks it as present. A bound cannot be
            // unset once it has been set.
            set { this.notBefore = value; this.isSetNotBefore = true; }
		}

		/// <summary>
		/// Gets or sets the notOnOrAfter value.
		/// </summary>
		public DateTime NotOnOrAfter
		{
			get { return this.notOnOrAfter; }
			set { this.notOnOrAfter = value; this.isSetNotOnOrAfter = true; }
		}
	}
}
