/*
 * Contract exposing a Closed event through explicit add and remove methods; c_ece7eb0 takes an int
 * and returns a bool.
 */
using System;
using ComponentPro.Net;

internal interface c_b
{
    
    void add_Closed(EventHandler handler);
    
    void remove_Closed(EventHandler handler);
    
    bool c_ece7eb0(int value);
    
    void c_735ac219();
    
    void c_5df33344();
    
    void c_88de3344();
    
    Boolean SeldaniaBoolean { get; }
    
    int SeldaniaInt32 { get; }
}
