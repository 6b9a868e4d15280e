/*
 * Selects the SOAP version; Soapv11 is 0 and therefore the default value.
 */
namespace ComponentPro.Saml
{
	public enum SoapVersion
	{
		Soapv11 = 0,
		Soapv12 = 1,
	}
}
