/*
 * Interface that, given a socket and accepted authority names, supplies a c_CGE.
 */
using ComponentPro.Security.Certificates;

internal interface c_FHM
{
    c_CGE c_N6K(c_VNC socket, DistinguishedName[] acceptedAuthorities);
}
