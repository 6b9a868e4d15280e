/*
 * Fixed error texts for file transfers: already finished, cancelled, or the remote sender or
 * receiver closing the connection.
 */
namespace ComponentPro.Net.Terminal
{
    internal static class TransferMessages
    {
        public const string AlreadyFinished = "File transfer is already finished.";
        public const string Cancelled = "The file transfer was cancelled.";
        public const string SenderClosed = "Remote sender closed the connection.";
        public const string ReceiverClosed = "Remote receiver closed the connection.";
    }
}
