/*
 * Event arguments carrying one value, read back with get_Value.
 */
using System;

internal class c_dd<T> : EventArgs
{
    private readonly T value;
    
    public c_dd(T value)
        : base()
    {
        this.value = value;
    }
    
    public T get_Value()
    {
        return this.value;
    }
}
