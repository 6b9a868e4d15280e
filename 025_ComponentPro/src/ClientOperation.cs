/// <summary>
/// Integer codes naming client operations, with None as the zero default.
/// </summary>
internal enum ClientOperation : int
{
None = 0,
Connecting = 1,
Authenticating = 2,
Sending = 3,
Receiving = 4,
Disconnecting = 5,
}
