using System;

// The public enums of the POP3 and mail clients that no part holds, written from their callers (024's Pop3, Imap,
// Smtp and exceptions, 059, 126).
namespace ComponentPro.Net.Mail
{
    /// <summary>How a Pop3 session authenticates; Auto picks the best method the server offers.</summary>
    public enum Pop3AuthenticationMethod
    {
        Auto,
        ClearText,
        APop,
        SaslPlain,
        SaslLogin,
        SaslCramMD5,
        SaslDigestMD5,
    }

    /// <summary>The parts of each message that ListMessages fetches and keeps.</summary>
    [Flags]
    public enum Pop3EnvelopeParts
    {
        MessageInboxIndex = 1,
        UniqueId = 2,
        /// <summary>What the UIDL command gives: the inbox index and the unique id.</summary>
        Uidl = MessageInboxIndex | UniqueId,
        Size = 4,
        FullHeaders = 8,
        /// <summary>The parsed header envelope (the same part as FullHeaders).</summary>
        Envelope = FullHeaders,
        SimpleParts = MessageInboxIndex | UniqueId | Size,
        ListMessagesAndSize = MessageInboxIndex | Size,
    }

    /// <summary>Optional POP3 features a server offers.</summary>
    [Flags]
    public enum Pop3Features
    {
        APop = 1,
    }

    /// <summary>Why a mail client operation failed.</summary>
    public enum MailClientExceptionStatus
    {
        UnknownError,
        ConnectionFailed,
        ConnectionClosed,
        UnknownHost,
        UnknownProxyHost,
        SocketError,
        Timeout,
        ProtocolError,
        InvalidResponse,
        ParsingError,
        OperationFailure,
        /// <summary>The same status as OperationFailure.</summary>
        OperationFailed = OperationFailure,
        OperationCancelled,
        /// <summary>The same status as OperationCancelled.</summary>
        OperationCanceled = OperationCancelled,
        NotFinished,
        LoginRequired,
        SendFailure,
        AsyncCallError,
    }
}
