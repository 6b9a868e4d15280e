/*
 * Serializes messages whose only field is a recipient channel, writing the c_VE value as the type
 * byte.
 */
using System;
using ComponentPro.Net;

class c_TE : c_TG
{
    private c_VE messageType;
    private uint recipientChannel;

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)messageType);
        c_TG.c_S3B(writer, recipientChannel);
    }

    public c_TE(c_VE messageType, uint recipientChannel)
    {
        // Only the five c_VE values listed are allowed; any other value throws
        // NotSupportedException before the fields are set.
        switch (messageType)
        {
        case c_VE.LA:
        case c_VE.OA:
        case c_VE.PA:
        case c_VE.RA:
        case c_VE.SA:
            break;

        default:
            throw new NotSupportedException();
        }

        this.messageType = messageType;
        this.recipientChannel = recipientChannel;
    }
}
