using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evmeto.Common.Extensions;
using Evmeto.Common.Integration.Exception;
using Evmeto.IntegrationPack.Email.Domain;

namespace Evmeto.IntegrationPack.Email.Service
{
    public static class Utils
    {
        /// <summary>
        /// This throws if the context doesn't have an IncomingClient - 
        /// in other words, nearly all IMAP activities (add folder/delete
        /// folder, retrieve messages etc.) will throw a 
        /// runtime exception if the runbook has been dragged across from the designer
        /// </summary>        
        public static IEmailClientIncoming GetEmailClientIncoming(IEmailContext ctx)
        {
            // throws if not IMAP context
            if (ctx.EmailClient is IEmailClientIncoming cmd)
                return cmd;

            // This is reached whenever the context's client has no incoming side, for example
            // SMTP.
            throw new RunbookException("Invalid Context");
        }

        public static ICollection<string> GetMailboxNames(IEmailContext ctx)
        {
            return GetEmailClientIncoming(ctx).ListMailboxNames();
        }

        /// <summary>
        /// Determines whether the <paramref name="mailboxName"/> is a trash folder.
        /// </summary>
        /// <param name="mailboxName">Name of the mailbox to compare against the list of trash folders</param>
        /// <param name="ctx">The context (used to get the list of trash folders)</param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="mailboxName" /> is a trash folder; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsTrashMailbox(string mailboxName, IEmailContext ctx)
        {
            // Trash folders match by case-insensitive suffix, so "Inbox/Trash" matches a
            // configured "Trash".
            if (mailboxName.IsNullOrEmpty()) return false;
            if (ctx.Configuration.TrashFolders.IsNullOrEmpty()) return false;

            return Split(ctx.Configuration.TrashFolders).Any(trashFolder => !trashFolder.IsNullOrEmpty() && mailboxName.EndsWith(trashFolder, StringComparison.InvariantCultureIgnoreCase)); 
        }

        public static IList<string> GetTrashMailboxNames(IEnumerable<string> mailboxNames, IEmailContext ctx)
        {
            return mailboxNames?.Where(mailboxName => IsTrashMailbox(mailboxName, ctx))
                                .ToList() ?? new List<string>();
        }

        public static char GetSeparator(string value)
        {
            var separator = ';';

            // A comma is used only when there is no semicolon. "a,b;c" splits on ';' into "a,b"
            // and "c".
            if (!value.IsNullOrEmpty() && !value.Contains(";") && value.Contains(","))
                separator = ',';

            return separator;
        }

        /// <summary>
        /// Takes a given string and splits it by semicolon or comma
        /// </summary>
        /// <param name="list">The list of user-provided values</param>
        /// <returns>String list</returns>
        /// <remarks>
        /// The separator can either be a comma or a semicolon. We want to test for both as the locale 
        /// may affect which separator is used; some users might be in Europe where
        /// commas are the preferred list item separator. Semicolons are used unless the list
        /// contains no semicolon but does contain a comma.
        /// </remarks>
        public static ICollection<string> Split(string list)
        {
            if (list.IsNullOrEmpty()) return new string[0];

            var separator = GetSeparator(list);
            // Empty entries are removed before trimming, so whitespace-only items survive as empty
            // strings. For "a; ;b" the result is "a", "", "b".
            var container = list.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            for(int i = 0; i < container.Length; i++) {
                container[i] = container[i].Trim(); 
            }

            return container; 
        }

        /// <summary>
        /// The server, protocol and address are joined by '_'. Configurations that are equal in all
        /// three give the same key.
        /// </summary>
        public static string MakeUniqueKey(EmailClientConfiguration config)
        {
            return string.Format(CultureInfo.InvariantCulture,
                                 "{0}_{1}_{2}",
                                 config.Server, config.Protocol, config.EmailAddress);
        }

        /// <summary>
        /// Returns the "most likely" sent folder from the mailbox names
        /// </summary>
        /// <param name="mailboxNames">Names of the mailboxes.</param>
        /// <returns>The most likely sent folder</returns>
        /// <remarks>If no mailbox names are passed, the method returns an empty string</remarks>
        public static string GetDefaultSentFolder(IEnumerable<string> mailboxNames)
        {
            if (mailboxNames == null) return string.Empty;

            // This avoids enumerating the input twice, once for each search pass below.
            var names = mailboxNames as string[] ?? mailboxNames.ToArray();
            
            // First folder that starts with Sent/Sent Items 
            foreach (var name in names.Where(name => name.StartsWith("Sent", StringComparison.InvariantCultureIgnoreCase)))
            {
                return name;
            }

            // Failing Sent/Sent Items, return the first folder that contains "Sent" 
            foreach (var name in names.Where(name => name.IndexOf("Sent", StringComparison.InvariantCultureIgnoreCase) >= 0))
            {
                return name;
            }

            return string.Empty;
        }
    }
}
