/// <summary>
/// Four categories, Info through Proxy, numbered 0 to 3.
/// </summary>
internal enum c_FS
{
    Info,
    Command,
    Response,
    Proxy
}
