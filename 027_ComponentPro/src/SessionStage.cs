/*
 * Session stages 0 through 6 and 8; no member has the value 7.
 */
using System.Net.Sockets;

internal enum SessionStage
{
        Stage0,
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5,
        Stage6,
        Stage8 = 8
}
