/*
 * Contract with a Name, an int, text and byte-range writers, and a method taking a c_ck channel
 * and message.
 */
using ComponentPro.IO.FileSystem;

internal interface c_bs
{
    void c_cfbb6ac(string text, int first, int second);
    void c_8db45fd7();
    void c_8db45fd9();
    void c_8db45fd8();
    int SeldaniaInt32 { get; }
    void c_97690b88(c_ck channel, string message);
    void c_31c59141(byte[] buffer, int offset, int count);
    string Name { get; }
}
