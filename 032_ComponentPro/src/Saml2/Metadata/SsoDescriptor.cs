/*
 * Abstract middle layer for single sign-on role descriptors. On input it lets RoleDescriptor parse
 * first, then picks ArtifactResolutionService, SingleLogoutService, ManageNameIDService and
 * NameIDFormat children from the metadata namespace into four lists. On output its UpdateXml
 * override calls the base first and appends the four lists after the shared content. Subclasses
 * check the element name and add their own children after these.
 */
using System.Collections.Generic;
using System.Xml;

using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    /// <include path='docs/Library_Doc.xml' xpath='DOC/CLASS[@ID="IC_SsoDescriptor"]/*' />
    public abstract class SsoDescriptor : RoleDescriptor
    {
        /// <summary>
        /// All four lists start empty, and their setters store the given list itself.
        /// </summary>
        private IList<ArtifactResolutionService> artifactResolutionServices = new List<ArtifactResolutionService>();
        private IList<ManageNameIdService> manageNameIdServices = new List<ManageNameIdService>();
        private IList<NameIdFormat> nameIdFormats = new List<NameIdFormat>();
        private IList<SingleLogoutService> singleLogoutServices = new List<SingleLogoutService>();
        /// <summary>
        /// Runs the parameterless RoleDescriptor constructor, which generates an ID and sets
        /// validUntil to DateTime.MaxValue.
        /// </summary>
        protected SsoDescriptor()
        {
        }

        /// <summary>
        /// No element name check happens here; the concrete subclass does it after this constructor
        /// returns.
        /// </summary>
        protected SsoDescriptor(XmlElement xmlElement)
            : base(xmlElement)
        {
            // Elements that RoleDescriptor already took, and those a subclass will take, match
            // none of these names and are skipped here.
            foreach (XmlNode node in xmlElement.ChildNodes)
            {
                // The as cast turns text, whitespace and comment nodes into null, so they are
                // skipped.
                XmlElement childElement = node as XmlElement;
                if (childElement != null)
                {
                    if (childElement.NamespaceURI.Equals(SamlNamespaces.SAML2META))
                    {
                        if (childElement.LocalName.Equals("ArtifactResolutionService"))
                        {
                            artifactResolutionServices.Add(new ArtifactResolutionService(childElement));
                        }
                        else if (childElement.LocalName.Equals("SingleLogoutService"))
                        {
                            // SingleLogoutService's constructor checks the name again; here the
                            // local name already matches.
                            singleLogoutServices.Add(new SingleLogoutService(childElement));
                        }
                        else if (childElement.LocalName.Equals("ManageNameIDService"))
                        {
                            manageNameIdServices.Add(new ManageNameIdService(childElement));
                        }
                        else if (childElement.LocalName.Equals("NameIDFormat"))
                        {
                            nameIdFormats.Add(new NameIdFormat(childElement));
                        }
                    }
                }
            }
        }

        protected override void UpdateXml(XmlElement xmlElement)
        {
            // The base runs first so the shared attributes and children precede the SSO lists;
            // reversing this would change the element order in the output.
            base.UpdateXml(xmlElement);

            // Update ArtifactResolutionService
            foreach (ArtifactResolutionService artifactResolutionService in artifactResolutionServices)
            {
                // Groups are written by kind in the order artifact resolution, single logout,
                // manage name ID, name ID format, each keeping its list order.
                xmlElement.AppendChild(artifactResolutionService.GetXml(xmlElement.OwnerDocument));
            }

            // Update SingleLogoutService
            foreach (SingleLogoutService singleLogoutService in singleLogoutServices)
            {
                xmlElement.AppendChild(singleLogoutService.GetXml(xmlElement.OwnerDocument));
            }

            // Update ManageNameIdService
            foreach (ManageNameIdService manageNameIdService in manageNameIdServices)
            {
                xmlElement.AppendChild(manageNameIdService.GetXml(xmlElement.OwnerDocument));
            }

            // Update NameIdFormat
            foreach (NameIdFormat nameIdForamt in nameIdFormats)
            {
                // A NameIdFormats list set to null makes this loop throw.
                xmlElement.AppendChild(nameIdForamt.GetXml(xmlElement.OwnerDocument));
            }
        }

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SsoDescriptor.ArtifactResolutionServices"]/*' />
        public IList<ArtifactResolutionService> ArtifactResolutionServices
        {
            get { return artifactResolutionServices; }
            set { artifactResolutionServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SsoDescriptor.ManageNameIdServices"]/*' />
        public IList<ManageNameIdService> ManageNameIdServices
        {
            get { return manageNameIdServices; }
            set { manageNameIdServices = value; }
        }

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SsoDescriptor.NameIdFormats"]/*' />
        public IList<NameIdFormat> NameIdFormats
        {
            get { return nameIdFormats; }
            set { nameIdFormats = value; }
        }
        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_SsoDescriptor.SingleLogoutServices"]/*' />
        public IList<SingleLogoutService> SingleLogoutServices
        {
            get { return singleLogoutServices; }
            set { singleLogoutServices = value; }
        }
        #endregion
    }
}
