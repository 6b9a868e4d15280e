using ComponentPro.Net;

internal interface IClientCertificateSelector
{
	/// <summary>
	/// This receives the session and an issuers array, and returns a single c_QJ.
	/// </summary>
	c_QJ SelectCertificate(c_ZC session, c_HK[] issuers);
}
