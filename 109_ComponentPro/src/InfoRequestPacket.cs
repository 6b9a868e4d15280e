/*
 * Holds an authentication query made of a name, an instruction, a language tag and a list of
 * prompts, each paired with an echo flag. Parsing reads the pairs into two parallel arrays. The
 * outgoing constructor requires both arrays to have the same length so that WritePayload can index
 * them with one counter.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// User authentication query packet.
/// </summary>
internal class InfoRequestPacket : Packet
{
    private string languageTag;
    private string name;
    private bool[] echos;
    private string instruction;
    private string[] prompts;

    public InfoRequestPacket(SshDataBuffer data) : base(SshMessageType.UserAuthPublicKeyOk)
    {
        try
        {
            name = data.ReadString();
            instruction = data.ReadString();
            languageTag = data.ReadString();
            int num = data.ReadInt32();
            // A negative count is turned into an OverflowException so that it is reported through
            // the same protocol-error wrapper as other parse failures.
            if (num < 0)
            {
                throw new OverflowException();
            }
            List<string> promptList = new List<string>();
            List<bool> echoList = new List<bool>();
            for (int i = 0; i < num; i++)
            {
                promptList.Add(data.ReadString());
                echoList.Add(data.ReadBoolean());
            }
            prompts = promptList.ToArray();
            echos = echoList.ToArray();
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public InfoRequestPacket(string name, string instruction, string[] prompts, bool[] echos) : base(SshMessageType.UserAuthPublicKeyOk)
    {
        this.name = name;
        this.instruction = instruction;
        languageTag = "";
        this.prompts = prompts;
        this.echos = echos;
        // Mismatched lengths are rejected here with an application disconnect reason, rather than
        // failing later inside WritePayload.
        if (this.prompts.Length != this.echos.Length)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ByApplication, "Number of prompts and echos mismatch.");
        }
    }

    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(name);
        data.Write(instruction);
        // An empty language tag is written whatever the languageTag field holds.
        data.Write("");
        int num = prompts.Length;
        data.WriteUInt32((uint)num);
        for (int i = 0; i < num; i++)
        {
            string prompt = prompts[i];
            // A null prompt is sent as an empty string. For prompts {"Password:", null} and echos
            // {false, true}, the output is count 2, "Password:", false, "", true.
            if (prompt == null)
            {
                prompt = "";
            }
            data.Write(prompt);
            data.Write(echos[i]);
        }
    }

    public bool[] Echos { get { return echos; } }
    public string Name { get { return name; } }

    public string Instruction { get { return instruction; } }

    public string[] Prompts { get { return prompts; } }
}
