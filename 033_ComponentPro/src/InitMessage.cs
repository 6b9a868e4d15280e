/*
 * Builds the opening SSH_FXP_INIT request, which carries only the type byte and the protocol
 * version the client offers.
 */
using System;
using System.Globalization;

internal class InitMessage : SftpMessage
{
    // client -> server
    private readonly uint _version;

    #region Constructors

    public InitMessage(int version)
    {
        // Kept as uint so that Write sends it through the uint overload.
        _version = (uint)version;
    }

    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)1);
        Write(writer, _version);
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_INIT, Version: {0}", _version);
    }
}
