/// <summary>
/// The trace sources of the mail clients' log lines (written from their calls): A the client's own messages, B the
/// commands sent, C the responses received.
/// </summary>
internal enum MailTraceSource
{
    A,
    B,
    C,
}
