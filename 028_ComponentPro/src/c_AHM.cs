/*
 * Interface that takes a socket, a hostname and certificates and returns a c_BHM verdict.
 */
using ComponentPro.Security.Certificates;

internal interface c_AHM
{
    c_BHM c_SNH(c_VNC socket, string hostname, c_CGE certificates);
}
