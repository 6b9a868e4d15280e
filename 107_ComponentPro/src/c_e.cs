/*
 * Session contract holding three stream accessors, a string dictionary, a c_ck channel, the c_br
 * server, c_o operations, a settable string and a c_f processor; c_767fc5ee turns a c_b process
 * into an int.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using System.IO;
using System.Security.Permissions;
using ComponentPro.Net.Servers;
using ComponentPro.Net;
using ComponentPro.IO.FileSystem;

internal interface c_e
{
    int c_767fc5ee(c_b process);
    Stream c_10698033();
    Stream c_ac54de49();
    Stream c_944b3c1a();
    bool c_f4e0fce6(string name);
    bool SeldaniaBoolean { get; }
    Dictionary<string, string> SeldaniaDictionaryG2 { get; }
    c_ck SeldaniaICproctorIShellManagerHandleExceptionSeldaniaStringInt32RBooleanHandleExce { get; }
    c_br SeldaniaIFileServer { get; }
    c_o SeldaniaIServerOperationCore { get; }
    string SeldaniaString1 { get; set; }
    c_f SeldaniaShellConsoleProcessor { get; }
}
