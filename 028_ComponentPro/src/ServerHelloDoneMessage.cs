using System.Security.Cryptography;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Protocols;
using ComponentPro.Security.Protocols.Tls;
using ComponentPro.IO.Compression;


/// <summary>
/// ServerHelloDone has no body: the message is only the 4-byte handshake header, and the parsing
/// constructor reads nothing from data.
/// </summary>
internal class ServerHelloDoneMessage : HandshakeMessage
{
    /// Gets the message length.
    public override int Length
    { get { return 4; } }

    /// Serializes the message.
    public override void Serialize(byte[] buffer, int offset)
    {
        // Only the header is written, and Length is 4 to match.
        base.Serialize(buffer, offset);
    }

    #region construction

    /// Initializes a new instance of the ServerHelloDoneMessage class.
    public ServerHelloDoneMessage(byte[] data, int offset, int count)
            : base(HandshakeType.ServerHelloDone)
    {
    }

    /// Initializes a new instance of the ServerHelloDoneMessage class.
    public ServerHelloDoneMessage()
            : base(HandshakeType.ServerHelloDone)
    {
    }

    #endregion
}
