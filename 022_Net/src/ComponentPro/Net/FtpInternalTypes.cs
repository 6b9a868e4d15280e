/*
 * Declares the internal event delegate, a connection-kind enum separating control from data
 * connections, and an enum of twelve numbered task kinds.
 */
namespace ComponentPro.Net
{
    delegate void FtpInternalEventHandler (object sender, FtpInternalEventArgs e);

    enum FtpConnectionKind
    {
        Control = 1,
        Data = 2,
    }

    enum FtpTaskKind
    {
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7,
        Kind8 = 8,
        Kind9 = 9,
        Kind10 = 10,
        Kind11 = 11,
        Kind12 = 12,
    }
}
