using System;

/// <summary>
/// Unable to open channel.
/// </summary>
internal class ChannelOpenFailurePacket : Packet
{
    private int recipientChannel;
    private c_cn failureCode;
    private string description;

    public ChannelOpenFailurePacket(c_if data) : base(c_co.bl)
    {
        try
        {
            recipientChannel = data.c_fe98c5a6();
            failureCode = (c_cn)data.c_fe98c5a6();
            description = data.c_c451aec8();
            // Reads and drops the language tag.
            data.c_c451aec8();
        }
        catch (Exception exception)
        {
            throw new c_ck(false, c_cp.b, "Error while parsing packet.", exception);
        }
    }

    public ChannelOpenFailurePacket(int receiverChannel, c_cn code, string errorMessage) : base(c_co.bl)
    {
        recipientChannel = receiverChannel;
        failureCode = code;
        description = errorMessage;
    }

    public override string ToString()
    {
        string text = "Unable to open channel.";
        c_cn code = failureCode;
        switch (code)
        {
            case c_cn.a:
                text += " Administratively prohibited.";
                break;
            case c_cn.b:
                text += " Connect failed.";
                break;
            case c_cn.c:
                text += " Unknown channel type.";
                break;
            case c_cn.d:
                text += " Resource shortage.";
                break;
            default:
                text = text + " Error code " + failureCode + ".";
                break;
        }
        // Only descriptions shorter than 64 characters are appended, so the message stays short; a
        // longer text leaves the failure kind alone. A null description throws here.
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

    protected override void WritePayload(c_if data)
    {
        data.c_759a07c9(recipientChannel);
        data.c_759a07c9((int)failureCode);
        data.c_759a07c9(description);
        data.c_759a07c9("");
    }

    public c_cn FailureCode { get { return failureCode; } }


    public int RecipientChannel { get { return recipientChannel; } }

    public string Description { get { return description; } }
}
