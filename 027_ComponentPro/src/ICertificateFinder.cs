/*
 * Resolves a SubjectIdentifier, with the certificates argument, to a c_QJ result.
 */
using ComponentPro.Security.Cryptography.Pkcs;

internal interface ICertificateFinder
{
	c_QJ FindCertificate(SubjectIdentifier identifier, c_BK certificates);
}
