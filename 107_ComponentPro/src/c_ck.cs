/// <summary>
/// Channel contract with byte-range methods returning int counts, a method taking an optional exit
/// code, a ClientName and two status properties.
/// </summary>
internal interface c_ck
{
    
    int c_88c2cb15(byte[] buffer, int offset, int count);
    
    int c_dac03bca(int stream, byte[] buffer, int offset, int count);
    
    void c_fb56414b(int? exitCode);
    
    void c_8db45fd4();
    
    void c_8db45fd6();
    
    string ClientName { get; }
    
    bool SeldaniaBoolean { get; }
    
    int SeldaniaInt321 { get; }
}
