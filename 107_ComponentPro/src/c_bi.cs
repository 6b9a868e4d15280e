/// <summary>
/// Two byte-array producers, one without input and one taking data.
/// </summary>
internal interface c_bi
{
    byte[] c_253bf99f();
    
    byte[] c_253bf99f(byte[] data);
}
