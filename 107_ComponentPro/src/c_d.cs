/// <summary>
/// Single-method factory producing a c_b from a session, the raw command and its parsed c_db.
/// </summary>
internal interface c_d
{
    c_b c_e2df8036(c_e session, string command, c_db commandLine);
}
