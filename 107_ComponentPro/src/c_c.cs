/// <summary>
/// Output contract with object writes and format-plus-arguments writes.
/// </summary>
internal interface c_c
{
    void c_4e057005(object value);
    void c_8a2bc5db(object value);
    void c_e5c62807(string format, params object[] args);
    void c_a30b4fc(string format, params object[] args);
    void c_8db45fcd();
}
