/*
 * Base for every local and partner provider configuration, holding the name, description and
 * outbound signing certificates that all of them share. ProviderConfigCollection keys its entries
 * by Name, so the name also serves as the lookup key and should be unique within a collection.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    /// <summary>
    /// This class contains the partner or local provider configuration information.
    /// </summary>
    public abstract class ProviderConfig
    {
        private string name;
        private string description;
        /// <summary>
        /// Null until assigned. The property hands out and stores this same array reference, so any
        /// change a caller makes to the array's elements is seen by every other reader of this
        /// config.
        /// </summary>
        private CertificateInfo[] localSignatureCertificates;

        /// <summary>
        /// Gets or sets the name of identity or service provider.
        /// </summary>
        /// <returns>The name of identity or service provider.</returns>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the description of identity or service provider.
        /// </summary>
        /// <returns>The description of identity or service provider.</returns>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }


        /// <summary>
        /// Gets or sets a list of certificates used to sign outbound messages.
        /// </summary>
        /// <returns>A list of certificates used to sign outbound messages.</returns>
        public CertificateInfo[] LocalSignatureCertificates
        {
            get
            {
                return this.localSignatureCertificates;
            }
            set
            {
                this.localSignatureCertificates = value;
            }
        }
    }
}
