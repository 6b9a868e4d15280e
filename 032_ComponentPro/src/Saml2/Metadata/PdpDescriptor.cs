/*
 * Models a SAML 2 metadata PDPDescriptor. The RoleDescriptor constructor first takes the shared
 * attributes and children from the element; this constructor then checks the element name and
 * collects AuthzService, AssertionIDRequestService and NameIDFormat children into three lists.
 * GetXml creates md:PDPDescriptor, lets UpdateXml add the shared content, then appends the three
 * lists. The list properties hand out and replace the live lists.
 */
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_PdpDescriptor"]/*' />
    public class PdpDescriptor : RoleDescriptor
    {
        /// <summary>
        /// Each list starts empty, so a descriptor built by the parameterless constructor
        /// serializes with no such children.
        /// </summary>
        private IList<AssertionIdRequestService> assertionIdRequestServices = new List<AssertionIdRequestService>();
        private IList<AuthzService> authzServices = new List<AuthzService>();
        private IList<NameIdFormat> nameIdFormats = new List<NameIdFormat>();

        #region Constructor

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_PdpDescriptor.PdpDescriptor"]/*' />
        public PdpDescriptor()
        {
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_PdpDescriptor.PdpDescriptor1"]/*' />
        public PdpDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Runs after the base constructor has already parsed the element, so the base parse
            // happens even for an element this check then rejects.
            if (!IsValid(xmlElement))
            {
                throw new SamlException(SamlExceptionStatus.XmlIsNotAPdpDescriptor);
            }
            foreach (var node in xmlElement.ChildNodes)
            {
                if (node is XmlElement)
                {
                    var childElement = (XmlElement)node;
                    // Children outside the metadata namespace or with other local names are
                    // skipped; names compare case-sensitively, so AssertionIdRequestService would
                    // not match.
                    if (childElement.NamespaceURI.Equals(SamlNamespaces.SAML2META))
                    {
                        if (childElement.LocalName.Equals("AuthzService"))
                        {
                            authzServices.Add(new AuthzService(childElement));
                        }
                        else if (childElement.LocalName.Equals("AssertionIDRequestService"))
                        {
                            assertionIdRequestServices.Add(new AssertionIdRequestService(childElement));
                        }
                        else if (childElement.LocalName.Equals("NameIDFormat"))
                        {
                            nameIdFormats.Add(new NameIdFormat(childElement));
                        }
                    }
                }
            }
        }
        #endregion

        #region IsValid

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_PdpDescriptor.IsValid"]/*' />
        public static bool IsValid(XmlElement xmlElement)
        {
            // Checks only the name and namespace, not any child content.
            return xmlElement.LocalName.Equals("PDPDescriptor") && xmlElement.NamespaceURI.Equals(SamlNamespaces.SAML2META);
        }
        #endregion

        #region GetXml

        /// <include path='docs/Library_Doc.xml' xpath='DOC/METHOD[@ID="IC_PdpDescriptor.GetXml"]/*' />
        public override XmlElement GetXml(XmlDocument xmlDocument)
        {


            XmlElement xmlElement = xmlDocument.CreateElement("md", "PDPDescriptor", SamlNamespaces.SAML2META);
            // Shared attributes and role children are added first, and the PDP lists follow them.
            UpdateXml(xmlElement);

            // Output is grouped by kind, not by input order: an input of NameIDFormat then
            // AuthzService is written as AuthzService then NameIDFormat. Within a kind, list order
            // is kept.
            foreach (AuthzService authzService in authzServices)
            {
                xmlElement.AppendChild(authzService.GetXml(xmlDocument));
            }
            foreach (AssertionIdRequestService assertionIdRequestService in assertionIdRequestServices)
            {
                xmlElement.AppendChild(assertionIdRequestService.GetXml(xmlDocument));
            }
            foreach (NameIdFormat nameIdForamt in nameIdFormats)
            {
                xmlElement.AppendChild(nameIdForamt.GetXml(xmlDocument));
            }
            return xmlElement;
        }
        #endregion

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_PdpDescriptor.AssertionIdRequestServices"]/*' />
        public IList<AssertionIdRequestService> AssertionIdRequestServices
        {
            // The setter stores the given list itself; setting null makes GetXml throw when it
            // enumerates the list.
            get { return assertionIdRequestServices; }
            set { assertionIdRequestServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_PdpDescriptor.AuthzServices"]/*' />
        public IList<AuthzService> AuthzServices
        {
            get { return authzServices; }
            set { authzServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_PdpDescriptor.NameIdFormats"]/*' />
        public IList<NameIdFormat> NameIdFormats
        {
            get { return nameIdFormats; }
            set { nameIdFormats = value; }
        }
        #endregion
    }
}
