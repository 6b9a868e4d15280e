/*
 * Adds an integer index and a boolean isDefault to the Binding, Location and ResponseLocation
 * handling of Endpoint. Subclasses call UpdateXml from GetXml to write all five attributes.
 */
using System;
using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
    public abstract class IndexedEndpointType : Endpoint
    {
        protected IndexedEndpointType() : base()
        {
        }

        protected IndexedEndpointType( XmlElement xmlElement ) : base( xmlElement )
        {
            // When index is absent, the field keeps its default of 0. A value of " 3 " is trimmed
            // and read as 3, while "abc" or a number beyond Int32 range throws
            // FailedToConvertIndexToInteger.
            if ( xmlElement.HasAttribute( @"index" ) )
            {
                if ( !Int32.TryParse( xmlElement.GetAttribute( @"index" ).Trim(), out index ) )
                {
                    throw new SamlException( SamlExceptionStatus.FailedToConvertIndexToInteger );
                }
            }

            isDefault = SamlUtil.GetOptionalBooleanAttribute( xmlElement, @"isDefault" );
        }

        protected IndexedEndpointType( int index, bool isDefault ) : base()
        {
            this.index = index;
            this.isDefault = isDefault;
        }

        protected IndexedEndpointType( string binding, string location, string responseLocation, int index, bool isDefault )
            : base( binding, location, responseLocation )
        {
            this.index = index;
            this.isDefault = isDefault;
        }

        /// <summary>
        /// The base attributes are written first. index and isDefault are then always written, even
        /// if the parsed source lacked them, so a round trip can add index="0".
        /// </summary>
        protected override void UpdateXml(XmlElement xmlElement)
        {
            base.UpdateXml(xmlElement);

            xmlElement.SetAttribute(@"index", index.ToString());
            xmlElement.SetAttribute(@"isDefault", isDefault ? @"true" : @"false");
        }

        private int index;

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }
    }
}
