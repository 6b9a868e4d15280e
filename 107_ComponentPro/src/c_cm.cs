/*
 * Disposable connection contract with an endpoint, index, DateTime and strings. Its OnError
 * accessors use EventHandler<c_dd<Exception>>, so handlers read the exception through get_Value,
 * and c_894cd6ee returns c_em items.
 */
using System;
using System.Net;

internal interface c_cm : IDisposable
{
    
    c_cd SeldaniaSeldaniaEnumctorSocketTypeInt32Int32 { get; }
    
    DateTime SeldaniaDateTime { get; }
    
    object SeldaniaObject { get; }
    
    object SeldaniaObject2 { get; set; }
    
    string SeldaniaString { get; }
    
    EndPoint EndPoint { get; }
    
    int Index { get; }

    
    void add_OnError(EventHandler<c_dd<Exception>> handler);
    
    void remove_OnError(EventHandler<c_dd<Exception>> handler);
    
    c_em[] c_894cd6ee();
    
    void c_8db45fd4();
    
    void c_8db45fd7();
}
