/*
 * Answers a single-prompt request with exactly one response, the password. It writes the count 1
 * and then the string, in the base layout.
 */
using ComponentPro;


internal class PasswordInfoResponsePacket : UserAuthInfoResponsePacket
{
    private string password;

    // We're using it to present the answer
    public PasswordInfoResponsePacket(string password) : base()
    {
        this.password = password;
    }

    protected override void WritePayload(c_dq writer)
    {
        writer.c_25a5bb06(1);
        writer.c_759a07c9(this.password);
    }
}
