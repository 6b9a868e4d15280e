/// <summary>
/// ISocket exposes its Factory as this interface type.
/// </summary>
internal interface ISocketFactory
{
    ISocket CreateSocket();
}
