/*
 * Parses a keyboard-interactive information request into a name, an instruction, and parallel
 * arrays of prompts and echo flags. The language tag is read to move past it but is not exposed.
 */
using System;
using System.Text;
using System.Globalization;
using ComponentPro.Net;
class c_FE : c_TG
{
    private string name;
    private string instruction;
    private string language;
    private string[] prompts;
    private bool[] echo;
    public string c_MS { get { return name; } }
    public string c_G7B { get { return instruction; } }
    public string[] c_H7B { get { return prompts; } }
    public bool[] c_J7B { get { return echo; } }

    public c_FE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 60) // SSH_MSG_USERAUTH_INFO_REQUEST
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        name = reader.c_Q3B();
        instruction = reader.c_Q3B();
        language = reader.c_Q3B();

        uint promptCount = reader.c_P3B();
        // A count above 1024 throws InvalidOperationException before any array is allocated, which
        // limits how large an allocation a peer's count can force.
        if (promptCount > 1024) throw new InvalidOperationException();
        prompts = new string[promptCount];
        echo = new bool[promptCount];
        // Entry i of echo belongs to prompt i, because each prompt string is followed directly by
        // its flag.
        for (int i = 0; i < prompts.Length; i++)
        {
            prompts[i] = reader.c_Q3B();
            echo[i] = reader.c_S4B();
        }
    }
}
