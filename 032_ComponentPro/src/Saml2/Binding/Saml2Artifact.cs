using ComponentPro.Saml;
using ComponentPro.Saml.Binding;

namespace ComponentPro.Saml2.Binding
{
    /// <summary>
    /// <para>Represents a SAML 2.0 artifact.</para>
    /// <para>Do not inherit your custom artifact from this class. Inherit it from Saml2ArtifactType0004 class.</para>
    /// </summary>
    public abstract class Saml2Artifact : SamlArtifact
    {
        /// <summary>
        /// Holds the 2-byte endpoint index; the constructor path skips the length check that the
        /// setter applies.
        /// </summary>
        private byte[] endpointIndex;

        #region Constructor
        /// <include path='docs/Library_Doc.xml' xpath='DOC/CONSTRUCTOR[@ID="IC_Saml2Artifact.Saml2Artifact"]/*' />
        protected Saml2Artifact(byte[] type, byte[] index)
            : base(type)
        {
            endpointIndex = index;
        }

        #endregion

        #region Properties

        /// <include path='docs/Library_Doc.xml' xpath='DOC/PROPERTY[@ID="IC_Saml2Artifact.EndpointIndex"]/*' />
        public byte[] EndpointIndex
        {
            get
            {
                return endpointIndex;
            }
            set
            {
                // A null value throws NullReferenceException here, not a SamlException.
                if (value.Length != 2)
                {
                    throw new SamlException(SamlExceptionStatus.ArtifactEndPointIndexLengthIsInvalid);
                }
                endpointIndex = value;
            }
        }
        #endregion

    }
}
