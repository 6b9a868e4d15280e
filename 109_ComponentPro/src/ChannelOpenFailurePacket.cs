/*
 * Represents a refusal to open a channel: the recipient channel, a numeric failure reason and a
 * description. On the wire these are followed by a second string that is written empty and skipped
 * on reading. ToString turns the reason and a short description into one readable sentence.
 */
using System;

/// <summary>
/// Unable to open channel.
/// </summary>
internal class ChannelOpenFailurePacket : Packet
{
    private int recipientChannel;
    private ChannelOpenFailureReason failureCode;
    private string description;

    public ChannelOpenFailurePacket(SshDataBuffer data) : base(SshMessageType.ChannelOpenFailure)
    {
        try
        {
            recipientChannel = data.ReadInt32();
            failureCode = (ChannelOpenFailureReason)data.ReadInt32();
            description = data.ReadString();
            // The trailing string is read only to consume it; its value is not kept.
            data.ReadString();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public ChannelOpenFailurePacket(int receiverChannel, ChannelOpenFailureReason code, string errorMessage) : base(SshMessageType.ChannelOpenFailure)
    {
        recipientChannel = receiverChannel;
        failureCode = code;
        description = errorMessage;
    }

    /// <summary>
    /// Builds the message from the reason and the description. For example, ResourceShortage with
    /// description "no memory" gives "Unable to open channel. Resource shortage. no memory."
    /// </summary>
    public override string ToString()
    {
        string text = "Unable to open channel.";
        ChannelOpenFailureReason code = failureCode;
        switch (code)
        {
            case ChannelOpenFailureReason.AdministrativelyProhibited:
                text += " Administratively prohibited.";
                break;
            case ChannelOpenFailureReason.ConnectFailed:
                text += " Connect failed.";
                break;
            case ChannelOpenFailureReason.UnknownChannelType:
                text += " Unknown channel type.";
                break;
            case ChannelOpenFailureReason.ResourceShortage:
                text += " Resource shortage.";
                break;
            // Reasons outside the four named cases are appended through the enum's ToString, which
            // yields the number for an undefined value.
            default:
                text = text + " Error code " + failureCode + ".";
                break;
        }
        // Descriptions of 64 characters or more are left out entirely. A final period is added
        // only when the text does not already end with one, so "Busy." is not doubled.
        if (description.Length < 64)
        {
            text = text + " " + description;
            if (!text.EndsWith("."))
            {
                text += ".";
            }
        }
        return text;
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(recipientChannel);
        data.Write((int)failureCode);
        data.Write(description);
        data.Write("");
    }

    public ChannelOpenFailureReason FailureCode { get { return failureCode; } }


    public int RecipientChannel { get { return recipientChannel; } }

    public string Description { get { return description; } }
}
