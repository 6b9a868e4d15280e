/*
 * Exception carrying an integer error code, readable through get_SeldaniaInt321.
 */
using System;

internal class c_y : Exception
{
    private int errorCode;
    public int get_SeldaniaInt321()
    {
        return this.errorCode;
    }
    private void set_SeldaniaInt321(int value)
    {
        this.errorCode = value;
    }
}
