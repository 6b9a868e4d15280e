/*
 * Exception carrying a disconnect reason and two flags, thrown by the transport and channel code
 * for parse and protocol errors. Every constructor chains to the four-argument one. secondaryFlag
 * is set only by the copy constructor and the two-flag constructor and is false otherwise. The
 * copy constructor keeps the original's message, reason and flags and wraps the original as the
 * inner exception.
 */
using System;

internal class SshServerKeyExchangeException : Exception 
{
    private readonly bool secondaryFlag;
    private readonly bool primaryFlag;
    private readonly DisconnectReason status;

    // Methods
    public SshServerKeyExchangeException(SshServerKeyExchangeException other) : this(other.primaryFlag, other.status, other.Message, other)
    {
        this.secondaryFlag = other.SeldaniaBoolean1;
    }

    public SshServerKeyExchangeException(bool primaryFlag, DisconnectReason status, string message) : this(primaryFlag, status, message, null)
    {
    }

    public SshServerKeyExchangeException(bool primaryFlag, bool secondaryFlag, DisconnectReason status, string message) : this(primaryFlag, status, message, null)
    {
        this.secondaryFlag = secondaryFlag;
    }

    public SshServerKeyExchangeException(bool primaryFlag, DisconnectReason status, string message, Exception innerException) : base(message, innerException)
    {
        this.primaryFlag = primaryFlag;
        this.status = status;
    }

    public bool SeldaniaBoolean
    {
        get
        {
            return this.primaryFlag;
        }
    }

    public bool SeldaniaBoolean1
    {
        get
        {
            return this.secondaryFlag;
        }
    }

    public DisconnectReason Status
    {
        get
        {
            return this.status;
        }
    }

    // The transport (SshTransport) reads the flag under this name.
    public bool get_CproBoolean() { return primaryFlag; }

}
