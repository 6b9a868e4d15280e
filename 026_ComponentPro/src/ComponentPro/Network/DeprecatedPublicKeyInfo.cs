/*
 * Serializable public key holder that adds nothing to PublicKeyInfoBase; each constructor forwards
 * to the base, and the public ones carry Obsolete so callers get a compiler warning.
 */
using System;
using System.Runtime.Serialization; 
using System.Xml.Serialization;
 
using System.Security;
using System.Security.Cryptography; 

namespace ComponentPro.Network{
    /////////////////////////////
    // THIS CLASS IS DEPRECATED.
    /////////////////////////////

    [Serializable()]
    class DeprecatedPublicKeyInfo : PublicKeyInfoBase{

        [ Obsolete( "This class is deprecated. Use PublicKeyInfo class instead." ) ]
         public DeprecatedPublicKeyInfo(){
         }
        /// <summary>
        /// Deserialization constructor; the stored data goes straight to the base.
        /// </summary>
        private DeprecatedPublicKeyInfo(SerializationInfo info, StreamingContext context) : base( info, context ){
        }

        /// <summary>
        /// Lacks the Obsolete attribute, so internal code can build an instance without a warning;
        /// the flag is never read.
        /// </summary>
        internal DeprecatedPublicKeyInfo( bool internalMarker ){
        }

        [ Obsolete( "This class is deprecated. Use PublicKeyInfo class instead." ) ]
         public DeprecatedPublicKeyInfo( RSAParameters parameters ) : base( parameters ){
        }

        [ Obsolete( "This class is deprecated. Use PublicKeyInfo class instead." ) ]
         public DeprecatedPublicKeyInfo( DSAParameters parameters ) : base( parameters ){
        }
    }
}
