using System;
using System.Collections.Generic;
using System.Linq;
using Evmeto.IntegrationPack.Email.Domain;
using MailKit;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Instances of this class are returned by various activities in the 
    /// email IP as the result of a query for information about the mailbox.
    /// </summary>
    [ActivityData]
    public class MailboxInfo : IMailboxInfo
    {
        /// <summary>
        /// Instances of this class are returned by various activities in the 
        /// email IP as the result of a query for information about the mailbox.
        /// </summary>
        /// <param name="mailboxInfo"></param>
        public MailboxInfo(IMailFolder mailboxInfo)
        {
            // Only the folder properties listed in DisplayNames are copied, and they are stored
            // under their display names.
            AddProperties(mailboxInfo);
        }

        protected MailboxInfo() { }

        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// The keys are IMailFolder property names and the values are the runbook output names.
        /// GetPropertyValue&lt;T&gt; and the indexer look values up by the display name.
        /// </summary>
        private static readonly Dictionary<string, string> DisplayNames = new Dictionary<string, string>()
        {
            {"Count", "Message Count"},
            {"Size", "Mailbox Size (Bytes)"},
            {"FullName", "Mailbox Name"},
            {"Unread", "Unread Message Count"}
        };

        private void AddProperties(IMailFolder mailbox)
        {
            // Only public instance properties are read through reflection. A mapped name the
            // folder type lacks is left out, and reading it later returns default.
            foreach (
                var mailboxInfoItem in
                mailbox.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .Where(propertyInfo => DisplayNames.ContainsKey(propertyInfo.Name)))
            {
                _properties.Add(DisplayNames[mailboxInfoItem.Name], GetPropertyValue(mailbox, mailboxInfoItem));
            }
        }

        private static object GetPropertyValue(object mailbox, System.Reflection.PropertyInfo propertyInfo)
        {
            try
            {
                // A property that throws when read yields a message string instead of stopping the
                // activity.
                return propertyInfo.GetValue(mailbox, null);
            }
            catch (Exception)
            {
                return "Error retrieving property value";
            }
        }

        /// <summary>
        /// Gets the display name of the mailbox
        /// </summary>
        /// <value>
        /// The display name of the mailbox.
        /// </value>
        [ActivityOutput("Mailbox Name")]
        [ActivityFilter("Mailbox Name",
            Relations = Relation.Equal | Relation.NotEqual | Relation.Contains | Relation.DoesNotContain | Relation.MatchesPattern | Relation.DoesNotMatchPattern | Relation.StartsWith | Relation.EndsWith)]
        public string MailboxName => GetPropertyValue<string>("Mailbox Name");

        /// <summary>
        /// Gets the size of the mailbox in bytes
        /// </summary>
        /// <value>
        /// The size of the mailbox in bytes.
        /// </value>
        [ActivityOutput("Mailbox Size (Bytes)")]
        public ulong MailboxSize => GetPropertyValue<ulong?>("Mailbox Size (Bytes)") ?? 0;

        /// <summary>
        /// Gets the number of messages in the mailbox
        /// </summary>
        /// <value>
        /// The number of messages in mailbox.
        /// </value>
        [ActivityOutput("Message Count")]
        public int MessageCount => GetPropertyValue<int>("Message Count");

        /// <summary>
        /// Gets the number of unread messages in the mailbox
        /// </summary>
        /// <value>
        /// The number of unread messages in mailbox.
        /// </value>
        [ActivityOutput("Unread Message Count")]
        public int UnreadMessageCount => GetPropertyValue<int>("Unread Message Count");

        /// <summary>
        /// Gets the value of a specific property on the class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName">The property to get</param>
        public T GetPropertyValue<T>(string propertyName)
        {
            // The cast throws if the stored value is the error string or a different type from T.
            // A missing key returns default(T).
            return (!_properties.ContainsKey(propertyName)) ? default(T) : (T)_properties[propertyName];
        }

        /// <summary>
        /// Gets the <see cref="System.Object"/> with the specified property name. Used for filtering
        /// </summary>
        /// <value>
        /// The <see cref="System.Object"/>.
        /// </value>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        /// <exception cref="InvalidMailboxPropertyException"></exception>
        public object this[string propertyName]
        {
            get
            {
                if (_properties.ContainsKey(propertyName))
                    return _properties[propertyName];

                // Unlike GetPropertyValue<T>, an unknown name throws here rather than returning a
                // default.
                throw ExceptionFactory.InvalidMailboxPropertyException(propertyName);
            }
        }
    }
}
