/// <summary>
/// A one-byte message of content type c_JJ.A whose body is always the single byte 1.
/// </summary>
class ChangeCipherSpecMessage : TlsMessage
{
	public override int Length { get { return 1; } }
	public override void Write(byte[] buffer, int offset) { buffer[offset] = 0x01; }

	public ChangeCipherSpecMessage()
		: base(c_JJ.A)
	{
	}
}
