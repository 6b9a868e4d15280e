/// <summary>
/// Takes a c_ds source with a packet, and maps one c_dq to another.
/// </summary>
internal interface c_ch
{
    void c_49539d9c(c_ds source, c_dq packet);
    c_dq c_42a86d73(c_dq packet);
}
