/// <summary>
/// Creates ISocket instances; each ISocket in turn exposes an ISocketFactory through its Factory
/// property.
/// </summary>
public interface ISocketFactory
{
    ISocket CreateSocket();
}
