/*
 * Two methods: one takes a bool, the other a c_x.
 */
using System.Security.Permissions;
using ComponentPro.Net.Servers;

internal interface c_g
{
    void c_cfa1c227(bool value);
    void c_2b653916(c_x info);
}
