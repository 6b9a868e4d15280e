/// <summary>
/// Interface with five members; c_PUH takes the same arguments as c_A5 but returns a c_MUH.
/// </summary>
internal interface c_MUH
{
    void c_A5(c_LUH type, bool flag, int value);

    c_MUH c_PUH(c_LUH type, bool flag, int value);

    void c_QUH(byte[] buffer, int offset, int count);

    void c_HV();

    void c_GGD(c_RUH target);
}
