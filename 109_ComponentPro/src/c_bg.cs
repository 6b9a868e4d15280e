/// <summary>
/// Abstract base that keeps the c_bn value passed in, returns it from get_CproSshPacketType, and
/// leaves c_4a9bcaae to subclasses.
/// </summary>
internal abstract class c_bg
{
    private readonly c_bn packetType;
    public abstract void c_4a9bcaae(c_if dest);
    public c_bg(c_bn type)
    {
        packetType = type;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public c_bn get_CproSshPacketType()
    {
        return packetType;
    }
}
