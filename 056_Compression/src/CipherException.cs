/*
 * Exception type with only a parameterless constructor, so it uses Exception's default message.
 */
using System;

class CipherException : Exception
{
    public CipherException() : base()
    {
    }
}
