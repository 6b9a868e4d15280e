/*
 * Represents a channel request whose payload, after the type name and want-reply flag, depends on
 * the type. Parsing pulls out a command string for exec and subsystem, a string plus columns and
 * rows for pty-req, and columns and rows for window-change; other types read nothing more. WriteTo
 * emits the type and the flag, then the command when one is set and the exit status when one is
 * set.
 */
using System;

/// <summary>
/// Session request.
/// </summary>
internal class SessionRequestPacket : PacketData
{
    private int rows;
    private string requestType;
    private bool wantReply;
    private int columns;
    private string command;
    private Nullable<int> exitStatus;

    /// <summary>
    /// Constructs a new SessionRequest object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public SessionRequestPacket(SshDataBuffer data) : base(SshMessageType.ChannelRequest)
    {
        try
        {
            requestType = data.ReadString();
            wantReply = data.ReadBoolean();
            string request = this.requestType;
            if (request != null)
            {
                if (!(request == "shell"))
                {
                    if (!(request == "exec") && !(request == "subsystem"))
                    {
                        // For pty-req the first string is stored in command, followed by columns
                        // and rows. Anything after those in the payload is not read.
                        if (!(request == "pty-req"))
                        {
                            if (request == "window-change")
                            {
                                columns = data.ReadInt32();
                                rows = data.ReadInt32();
                                // The two trailing window-change integers are read only to consume
                                // them and are discarded.
                                data.ReadInt32();
                                data.ReadInt32();
                            }
                        }
                        else
                        {
                            command = data.ReadString();
                            columns = data.ReadInt32();
                            rows = data.ReadInt32();
                        }
                    }
                    else
                    {
                        command = data.ReadString();
                    }
                }
            }
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public SessionRequestPacket(string request, string command) : base(SshMessageType.ChannelRequest)
    {
        requestType = request;
        this.command = command;
        // Requests built with a command always ask for a reply, while exit-status requests built
        // by the next constructor never do.
        wantReply = true;
    }

    public SessionRequestPacket(string request, int status) : base(SshMessageType.ChannelRequest)
    {
        requestType = request;
        wantReply = false;
        exitStatus = new Nullable<int>(status);
    }

    public override void WriteTo(SshDataBuffer data)
    {
        data.Write(requestType);
        data.Write(wantReply);
        // Only the command and the exit status are optional extras here. Columns and rows are kept
        // from parsing and are not written.
        if (command != null)
        {
            data.Write(command);
        }
        if (exitStatus.HasValue)
        {
            data.Write(exitStatus.Value);
        }
    }

    public bool WantReply { get { return wantReply; } }

    public int Columns { get { return columns; } }

    public int Rows { get { return rows; } }

    public string RequestType { get { return requestType; } }

    public string Command { get { return command; } }
}
