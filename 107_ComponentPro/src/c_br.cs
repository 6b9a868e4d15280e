/*
 * Server contract whose c_87150109 takes the raw command and its parsed c_db, writes to a c_c, and
 * returns an exit code and c_b process.
 */
using System;
using System.Text;
using ComponentPro.IO.FileSystem;

internal interface c_br
{
    bool c_87150109(c_e session, c_c output, string command, c_db commandLine, out int exitCode, out c_b process);

    Encoding c_f9a7040b();
    object SeldaniaObject { get; }

    string c_47d64447();

    string c_9c09bef6(c_bq action, string path);
    void c_74e81bb6(c_ck channel, Exception exception);
    c_o c_7dfe01ae();
    string User { get; }
}
