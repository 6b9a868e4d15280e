using System.Xml;
using System;

namespace ComponentPro.Saml2
{
    using ComponentPro.Saml;

    /// <summary>
    /// NameIdType class, with support for building and parsing NameIdType.
    /// </summary>
    public abstract class NameIdType : SamlObject
    {
        #region Variables
        /// <summary>
        /// A null or empty value is never written as an attribute, so null and "" serialise the
        /// same way.
        /// </summary>
        private string format = null;
        private string nameId = null;
        private string nameQualifier = null;
        private string spNameQualifier = null;
        private string spProvidedId = null;

        /// <summary>
        /// Gets or sets the Format attribute.
        /// </summary>
        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        /// <summary>
        /// Gets or sets the NameIdentifier attribute.
        /// </summary>
        public string NameIdentifier
        {
            get
            {
                return nameId;
            }
            set
            {
                nameId = value;
            }
        }

        /// <summary>
        /// Gets or sets the NameQualifier attribute.
        /// </summary>
        public string NameQualifier
        {
            get
            {
                return nameQualifier;
            }
            set
            {
                nameQualifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the SPNameQualifier attribute.
        /// </summary>
        public string SpNameQualifier
        {
            get
            {
                return spNameQualifier;
            }
            set
            {
                spNameQualifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the SPProvidedId attribute.
        /// </summary>
        public string SpProvidedId
        {
            get
            {
                return spProvidedId;
            }
            set
            {
                spProvidedId = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a empty NameIdType.
        /// </summary>
        protected NameIdType() : base(null)
        {
        }

        /// <summary>
        /// Creates a NameIdType with the specified nameId.
        /// </summary>
        protected NameIdType(string nameId)
            : base(null)
        {
            this.nameId = nameId;
        }

        /// <summary>
        /// Loads NameIdType from a XmlElement object.
        /// </summary>
        /// <param name="xmlElement">XmlElement with the core attribute details.</param>
        protected NameIdType(XmlElement xmlElement)
            : base(xmlElement)
        {
            // The surrounding whitespace of the text is trimmed, so "  abc \n" is read as "abc";
            // inner whitespace is kept.
            nameId = xmlElement.InnerText.Trim();
            // Attributes missing from the element are returned by XmlUtil.GetAttribute, with no
            // further defaulting here.
            nameQualifier = XmlUtil.GetAttribute(xmlElement, "NameQualifier");
            spNameQualifier = XmlUtil.GetAttribute(xmlElement, "SPNameQualifier");
            format = XmlUtil.GetAttribute(xmlElement, "Format");
            spProvidedId = XmlUtil.GetAttribute(xmlElement, "SPProvidedID");
        }

        /// <summary>
        /// Creates a NameIdType with the specified nameId, format
        /// and another optional attributes.
        /// </summary>
        protected NameIdType(string nameId, string nameQualifier, string spNameQualifier, string nameIdFormat, string spProvidedId)
            : base(null)
        {
            this.nameId = nameId;
            this.nameQualifier = nameQualifier;
            this.spNameQualifier = spNameQualifier;
            // The nameIdFormat parameter is stored as the Format attribute.
            this.format = nameIdFormat;
            this.spProvidedId = spProvidedId;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Updates an XmlElement with the NameIdType details.
        /// </summary>
        /// <param name="xmlElement">XmlElement to update.</param>
        protected void UpdateXml(XmlElement xmlElement)
        {
            // Setting InnerText replaces any existing children with a single text node, escaping
            // characters such as "<".
            xmlElement.InnerText = nameId;

            // Each optional attribute is written only when it is non-empty, and in this fixed
            // order.
            if (!String.IsNullOrEmpty(nameQualifier))
            {
                xmlElement.SetAttribute("NameQualifier", nameQualifier);
            }

            if (!String.IsNullOrEmpty(spNameQualifier))
            {
                xmlElement.SetAttribute("SPNameQualifier", spNameQualifier);
            }

            if (!String.IsNullOrEmpty(format))
            {
                xmlElement.SetAttribute("Format", format);
            }

            if (!String.IsNullOrEmpty(spProvidedId))
            {
                xmlElement.SetAttribute("SPProvidedID", spProvidedId);
            }
        }
        #endregion
    }
}
