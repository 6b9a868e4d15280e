using System;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	
	// Summary:
	//     Represents the SAML 2.0 metadata "entityID" attribute type.
	//
	// Remarks:
	//     This class is introduced because relying party usually need a string exactly
	//     matching the output of entity ID. In other word, relying party requires a string
	//     exactly equals to entity ID value. The SAML 2.0 metadata "entityID" attribute
	//     type is defined in OASIS SAML 2.0 metadata specification.
	public class EntityIdType
	{
		// The maximum length of the URI string.
		public const int MaxLength = 1024;
		
		private string _uri;

		// Summary:
		//     Default constructor of EntityIdType class.
		public EntityIdType()
		{
		}

		// Summary:
		//     Constructor of EntityIdType class with a string value.
		//
		// Parameters:
		//   uri:
		//     The string value of the EntityIdType.
		//
		// Remarks:
		//     This class is introduced because relying party usually need a string exactly
		//     matching the output of entity ID. In other word, relying party requires a string
		//     exactly equals to entity ID value. The SAML 2.0 metadata "entityID" attribute
		//     type is defined in OASIS SAML 2.0 metadata specification.
		public EntityIdType(string uri)
		{
			// Null and empty values are accepted. Only values longer than 1024 characters are
			// rejected.
			if (!string.IsNullOrEmpty(uri) && uri.Length > 1024)
			{
				throw new SamlException(SamlExceptionStatus.EntityIdUriIsTooLong);
			}
			// The value is stored as given, without trimming or normalisation, because the entity
			// ID must match exactly.
			_uri = uri;
		}

		// Summary:
		//     Converts the value of this instance to a string representation value.
		//
		// Returns:
		//     A System.String that contains the unambiguous representation for this instance.
		//
		// Remarks:
		//     The string value represents string data type value of SAML 2.0 metadata.
		public override string ToString()
		{
			// This can return null when no URI was set. EntityDescriptor.GetXml writes the result
			// directly into the entityID attribute.
			return _uri;
		}

		
		// Summary:
		//     Gets or sets the unique Uri value.
		public string Uri
		{
			get
			{
				return _uri;
			}
			// The setter skips the MaxLength check that the constructor applies.
			set
			{
				_uri = value;
			}
		}
	}
}
