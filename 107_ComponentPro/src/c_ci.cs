/*
 * Contract returning an object, accepting a named int with a c_bs callback, and creating a c_bs
 * with an out message.
 */
using System;
using ComponentPro.Net;

internal interface c_ci
{
    object c_4e057005();
    bool c_e5f89991(string name, int value, Action<c_bs> callback);
    c_bs c_b0620b57(string name, string value, out string message);
}
