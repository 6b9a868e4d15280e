/*
 * Interface that resolves a c_CGE from a PKCS SubjectIdentifier plus a c_C argument.
 */
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

internal interface c_Q9D
{
    c_CGE c_SEA(SubjectIdentifier identifier, c_C context);
}
