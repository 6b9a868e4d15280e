/*
 * Supplies a SecureShellPrivateKey and two strings.
 */
using ComponentPro.Net;

internal interface c_cj
{
    SecureShellPrivateKey c_eb86247d();
    
    string c_cc4ade4c();
    string SeldaniaString { get; }
}
