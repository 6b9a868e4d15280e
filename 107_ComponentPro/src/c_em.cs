/*
 * Extends c_ck with a DateTime, two long values, a string and a c_bs Manager, which c_cc4ade4c
 * takes together with a name.
 */
using System;
using ComponentPro.IO.FileSystem;
using ComponentPro.Net.Servers;

internal interface c_em : c_ck
{
    DateTime SeldaniaDateTime { get; }
    
    long SeldaniaInt64 { get; }
    
    long SeldaniaInt641 { get; }
    
    string SeldaniaString { get; }
    
    c_bs Manager { get; }

    
    void c_cc4ade4c(c_bs manager, string name);
}
