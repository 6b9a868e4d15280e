/// <summary>
/// c_g extension with stream-style read, seek by c_be origin and offset, and write methods over
/// byte ranges.
/// </summary>
internal interface c_dm : c_g
{
    int c_19bbef13(byte[] buffer, int offset, int count);
    long c_8ae6c17e(c_be origin, long offset);
    void c_759a07c9(byte[] buffer, int offset, int count);
}
