using System.Xml;
using ComponentPro.Saml;

namespace ComponentPro.Saml2.Metadata
{
	// Summary:
	//     Represents the SAML 2.0 metadata endpoint type.
	//
	// Remarks:
	//     This class is used to contains common members shared by various classes. The
	//     SAML 2.0 metadata endpoint is defined in OASIS SAML 2.0 metadata specification.
	public abstract class Endpoint : SamlObject
	{
		private string _binding;

		private string _location;

		private string _responseLocation;

		// Summary:
		//     Default constructor of Endpoint class.
		protected Endpoint()
			: base((XmlElement)null)
		{
		}

		// Summary:
		//     Constructor of Endpoint class with an XML element.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element that contains the SAML 2.0 metadata Endpoint element.
		//
		// Remarks:
		//     This class is used to contains common members shared by various classes. SAML
		//     2.0 metadata endpoint is defined in OASIS SAML 2.0 metadata specification.
		protected Endpoint(XmlElement xmlElement)
			: base(xmlElement)
		{
			// Each attribute is read independently, and an absent attribute leaves its field
			// empty.
			_binding = xmlElement.GetAttrib("Binding");
			_location = xmlElement.GetAttrib("Location");
			_responseLocation = xmlElement.GetAttrib("ResponseLocation");
		}

		// Summary:
		//     Constructor of Endpoint class with data of binding, location, and response
		//     location.
		//
		// Parameters:
		//   binding:
		//     The binding information of the endpoint.
		//
		//   location:
		//     The location information of the endpoint.
		//
		//   responseLocation:
		//     The response location information of the endpoint.
		//
		// Remarks:
		//     The class is used to construct an SAML 2.0 metadata endpoint element. The SAML
		//     2.0 metadata endpoint is defined in OASIS SAML 2.0 metadata specification.
		protected Endpoint(string binding, string location, string responseLocation)
			: base((XmlElement)null)
		{
			_binding = binding;
			_location = location;
			_responseLocation = responseLocation;
		}

		// Summary:
		//     Update XML element with the data of Endpoint object.
		//
		// Parameters:
		//   xmlElement:
		//     The XML element to be updated.
		protected virtual void UpdateXml(XmlElement xmlElement)
		{
			// Null or empty values produce no attribute, so an unset Location is left out of the
			// output.
			if (!string.IsNullOrEmpty(_binding))
			{
				xmlElement.SetAttribute("Binding", _binding);
			}
			if (!string.IsNullOrEmpty(_location))
			{
				xmlElement.SetAttribute("Location", _location);
			}
			if (!string.IsNullOrEmpty(_responseLocation))
			{
				xmlElement.SetAttribute("ResponseLocation", _responseLocation);
			}
		}

		
		public string Binding
		{
			// Summary:
			//     Gets or sets the binding information of an endpoint element.
			//
			// Remarks:
			//     This maps to the "Binding" attribute of endpoint element as defined in SAML
			//     2.0 metadata specification.
			get
			{
				return _binding;
			}
			set
			{
				_binding = value;
			}
		}

		// Summary:
		//     Gets or sets the location information of an endpoint element.
		//
		// Remarks:
		//     This maps to the "Location" attribute of endpoint element as defined in SAML
		//     2.0 metadata specification.
		public string Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
			}
		}

		// Summary:
		//     Gets or sets the response location information of an endpoint element.
		//
		// Remarks:
		//     This maps to the "ResponseLocation" attribute of endpoint element as defined
		//     in SAML 2.0 metadata specification.
		public string ResponseLocation
		{
			get
			{
				return _responseLocation;
			}
			set
			{
				_responseLocation = value;
			}
		}
	}
}
