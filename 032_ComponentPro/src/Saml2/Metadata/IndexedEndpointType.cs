using System;
using System.Security.Cryptography.Xml;
using System.Xml;
using ComponentPro.Saml;


namespace ComponentPro.Saml2.Metadata
{
	/// <summary>
	/// Represents the indexed endpoint element type
	/// </summary>
	/// <remarks>
	/// This type is the same as md:EndpointType, but adds the isDefault and index attributes.
	/// </remarks>
	public abstract class IndexedEndpointType : Endpoint
	{
		private int index;
		private bool isDefault;


		/// <summary>
		/// Default constructor
		/// </summary>
		protected IndexedEndpointType()
		{
		}


		/// <summary>
		/// Creates a new object from an XML element.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		protected IndexedEndpointType(XmlElement xmlElement)
			: base(xmlElement)
		{
			// A missing index leaves the field at 0; a present but non-numeric value, after
			// trimming, fails the parse instead of defaulting.
			if (xmlElement.HasAttribute("index") && !int.TryParse(xmlElement.GetAttribute("index").Trim(), out index))
			{
				throw new SamlException(SamlExceptionStatus.FailedToConvertIndexToInteger);
			}

			// A missing isDefault reads as false.
			isDefault = xmlElement.AttributeExistsAndTrue("isDefault");
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:IndexedEndpointType"/> class.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="isDefault">if set to <c>true</c> [is default].</param>
		protected IndexedEndpointType(int index, bool isDefault)
		{
			this.index = index;
			this.isDefault = isDefault;
		}


		/// <summary>
		/// Creates a new object.
		/// </summary>
		/// <param name="binding">binding</param>
		/// <param name="location">location</param>
		/// <param name="responseLocation">response location</param>
		/// <param name="index">index</param>
		/// <param name="isDefault">whether it is the default</param>
		protected IndexedEndpointType(string binding, string location, string responseLocation, int index, bool isDefault)
			: base(binding, location, responseLocation)
		{
			this.index = index;
			this.isDefault = isDefault;
		}


		/// <summary>
		/// Updates the XML element representation of the object.
		/// </summary>
		/// <param name="xmlElement">XML element</param>
		protected override void UpdateXml(XmlElement xmlElement)
		{
			base.UpdateXml(xmlElement);
			// Both attributes are always written, so a parsed endpoint without them gains
			// index="0" and isDefault="false".
			xmlElement.SetAttribute("index", index.ToString());
			xmlElement.SetAttribute("isDefault", isDefault ? "true" : "false");
		}


		/// <summary>
		/// Specifies an integer index value which is used to distinguish endpoints.
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}


		/// <summary>
		/// Specifies a boolean value that indicates whether the endpoint in question 
		/// is to be designated as the default endpoint of its type. 
		/// </summary>
		public bool IsDefault
		{
			get { return isDefault; }
			set { isDefault = value; }
		}
	}
}
