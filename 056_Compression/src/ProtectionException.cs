/*
 * Exception type with only a parameterless constructor, so it uses Exception's default message.
 */
using System;


class ProtectionException : Exception
{
    public ProtectionException() : base()
    {
    }    
}
