using System;
using ComponentPro.Net;

internal class Finished : HandshakeMessage
{
    private byte[] _verifyData;

    /// <summary>
    /// Initializes a new instance of the Finished class.
    /// </summary>
    /// <param name="verify_data">The saved data obtained from applying the PRF to the concatenation of all the handshake records, not including the current finished record.</param>
    public Finished(byte[] verify_data) : base(HandshakeType.Finished)
    {
        this._verifyData = verify_data;
    }

    /// <summary>
    /// Initializes a new instance of the Finished class.
    /// </summary>
    /// <param name="buffer">The data buffer.</param>
    /// <param name="offset">The offset position to read from.</param>
    /// <param name="count">The number of bytes to read.</param>
    public Finished(byte[] buffer, int offset, int count) : base(HandshakeType.Finished)
    {
        // At least one byte must follow the 4-byte header, so a count of 4 or less is a decode
        // error.
        if (count < 5)
        {
            throw new TlsException(AlertDescription.DecodeError, "Invalid Finished verify data.");
        }
        this._verifyData = new byte[count - 4];
        // Skips the header; a count of 16 leaves 12 bytes of verify data.
        Array.Copy(buffer, offset + 4, this._verifyData, 0, count - 4);
    }

    public override void WriteTo(byte[] buffer, int offset)
    {
        base.WriteTo(buffer, offset);
        this._verifyData.CopyTo(buffer, offset + 4);
    }

    /// <summary>
    /// Must match WriteTo, which places the data after the 4 header bytes.
    /// </summary>
    public override int Size { get { return 4 + this._verifyData.Length; } }

    public byte[] VerifyData { get { return this._verifyData; } }
}
