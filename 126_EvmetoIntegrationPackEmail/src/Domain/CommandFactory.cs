/*
 * Maps an activity name plus a protocol to a new command object. Each table key is the activity
 * name followed by the protocol in parentheses. Each value builds a fresh command whose Name is
 * that key, and ActivityCommand.Execute later puts that Name in front of failure messages.
 * CreateCommand builds the same key from its arguments and either runs the matching builder or
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Evmeto.IntegrationPack.Email.Domain.Commands;

namespace Evmeto.IntegrationPack.Email.Domain
{
    /// <summary>
    /// Command factory; returns a command based on the activity name, and for IMAP, the protocol (POP3 commands are unique)
    /// </summary>
    public static class CommandFactory
    {
        /// <summary>
        /// POP3 entries for IMAP-only activities resolve to InvalidProtocolCmd naming IMAP rather
        /// than being left out. Pairs with no entry, such as Get Email with POP3, fail in
        /// CreateCommand instead.
        /// </summary>
        private static readonly Dictionary<string, Func<string, object>> CommandHandlers = 
            new Dictionary<string, Func<string, object>>
        {
            { MakeUniqueCommandName("Send Email", "SMTP"), cmdName => new SendEmailCmd { Name = cmdName }},
            { MakeUniqueCommandName("Get Mailbox Info", "IMAP"), cmdName => new GetImapMailboxInfoCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Get Mailbox Info", "POP3"), cmdName => new GetPop3MailboxInfoCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Get Mailbox List", "IMAP"), cmdName => new GetMailboxListCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Get Mailbox List", "POP3"), cmdName => new InvalidProtocolCmd{ Name = cmdName, SupportedProtocol = "IMAP" } },
            { MakeUniqueCommandName("Delete Email", "IMAP"), cmdName => new DeleteImapEmailCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Delete Email", "POP3"), cmdName => new DeletePop3EmailCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Get Email", "IMAP"), cmdName => new GetImapEmailCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Get Email List", "IMAP"), cmdName => new GetImapEmailListCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Monitor Email", "IMAP"), cmdName => new MonitorImapEmailCmd{ Name = cmdName } },
            { MakeUniqueCommandName("Empty Mailbox", "IMAP"), cmdName => new EmptyMailboxCmd { Name = cmdName } },
            { MakeUniqueCommandName("Empty Mailbox", "POP3"), cmdName => new InvalidProtocolCmd{ Name = cmdName, SupportedProtocol = "IMAP" } },
            { MakeUniqueCommandName("Move Email", "IMAP"), cmdName => new MoveEmailCmd { Name = cmdName } },
            { MakeUniqueCommandName("Move Email", "POP3"), cmdName => new InvalidProtocolCmd { Name = cmdName, SupportedProtocol = "IMAP" } }
        };

        /// <summary>
        /// Creates the command based on the activity name
        /// </summary>
        public static IActivityCommand CreateCommand(string activityName, string protocol)
        {
            // For example "Delete Email" and "POP3" give the key "Delete Email (POP3)". The
            // default dictionary comparer is case-sensitive, so "pop3" finds nothing.
            var cmdName = MakeUniqueCommandName(activityName, protocol);

            // The builder runs on every call, so callers never share a command instance.
            if (CommandHandlers.TryGetValue(cmdName, out Func<string, object> handler))
                return (IActivityCommand)handler(cmdName);

            // Any activity and protocol pair with no table entry throws here, passing the combined
            // key.
            throw ExceptionFactory.CommandNotSupportedException(cmdName);
        }

        private static string MakeUniqueCommandName(string cmdName, string protocol)
        {
            // Invariant culture keeps the key format the same whatever the thread culture is.
            return string.Format(CultureInfo.InvariantCulture,
                                 "{0} ({1})", cmdName, protocol);
        }
    }
}
