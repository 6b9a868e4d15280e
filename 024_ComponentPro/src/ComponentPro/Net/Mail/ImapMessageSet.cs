namespace ComponentPro.Net.Mail
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Security;
    using System.Security.Permissions;
    using System.Globalization;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A closed range of message numbers kept with low at most high, whatever order the bounds were
    /// given in.
    /// </summary>
    internal class MessageRange : IComparable
    {
        private uint m_low;
        private uint m_high;
        public MessageRange(uint first, uint second)
        {
            m_low = Math.Min(first, second);
            m_high = Math.Max(first, second);
        }

        public override string ToString()
        {
            if (m_low == m_high)
                return m_low.ToString(CultureInfo.InvariantCulture);
            // Two adjacent numbers are written as a list, "5,6", rather than as a range.
            if (m_low == m_high - 1)
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_low, m_high);
            // An upper bound of Int32.MaxValue or more stands for the open end and is written with
            // the IMAP "*" wildcard, for example "10:*".
            if (m_high < int.MaxValue)
                return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", m_low, m_high);
            return string.Format(CultureInfo.InvariantCulture, "{0}:*", m_low);
        }

        public bool Contains(uint id)
        {
            return id >= m_low && id <= m_high;
        }

        public MessageRange Merge(MessageRange next)
        {
            // Merges overlapping or directly adjacent ranges: 1:5 with 6:9 gives 1:9. It assumes
            // next starts no lower than this range, which Normalize's sort provides.
            if (Contains(next.m_low) || m_high == (next.m_low - 1))
                return new MessageRange(m_low, Math.Max(m_high, next.m_high));
            return null;
        }

        /// <summary>
        /// 1 to Int32.MaxValue is the sentinel for every message; ToString writes it as "1:*".
        /// </summary>
        public static readonly MessageRange All = new MessageRange(1, int.MaxValue);

        public bool IsAll
        {
            get
            {
                return m_low == 1 && m_high == int.MaxValue;
            }
        }

        /// <summary>
        /// Orders by the lower bound only, which is all Normalize needs before merging.
        /// </summary>
        public int CompareTo(object obj)
        {
            MessageRange other = (MessageRange)obj;
            return m_low.CompareTo(other.m_low);
        }
    }

    /// <summary>
    /// Class represents ranges on identifiers of the messages or single identifier of the message
    /// as a range. Messages can be selected either by message sequence numbers or by
    /// unique identifiers (UIDs).
    /// </summary>
    public class ImapMessageSet
    {
        /// <summary>
        /// The zero value of ImapMessageSetType marks a set that has no type yet; the first Add or AddRange fixes
        /// the type.
        /// </summary>
        private ImapMessageSetType m_setType;
        private readonly ArrayList m_ranges = new ArrayList();
        private uint m_uidValidity;

        /// <summary>
        /// Creates an empty message set.
        /// </summary>
        public ImapMessageSet()
        {
        }

        /// <summary>
        /// Gets the <see cref="ImapMessageSet"/> object that represents "all messages".
        /// </summary>
        public static ImapMessageSet AllMessages
        {
            get
            {
                ImapMessageSet set = new ImapMessageSet();
                set.AddRange(1, int.MaxValue);
                return set;
            }
        }

        /// <summary>
        /// After Normalize, a range starting at 1 sorts first, so checking only the first range is
        /// enough.
        /// </summary>
        internal bool IsAllMessages
        {
            get
            {
                if (m_ranges.Count == 0)
                    return false;
                MessageRange range = (MessageRange)m_ranges[0];
                return range.IsAll;
            }
        }

        /// <summary>
        /// Converts the value of the current object to its equivalent <see cref="System.String"/> representation.
        /// </summary>
        /// <returns><see cref="System.String"/> representation of the value of the current object.</returns>
        public override string ToString()
        {
            // The set's own validity is passed in, so the folder check in BuildString always
            // passes here.
            return BuildString(m_uidValidity).ToString();
        }

        internal StringBuilder BuildString(uint uidValidity)
        {
            // An untyped set renders as an empty string, while a typed set with no ranges throws.
            if (m_setType == 0)
                return new StringBuilder();
            // A validity of 0 means the set was built from sequence numbers or has no validity,
            // and skips the folder check.
            if (m_uidValidity > 0 && uidValidity != m_uidValidity)
                throw new ArgumentException("Specified message set contains messages that do not belong to the current folder.");
            if (m_ranges.Count == 0)
                throw new ImapException("Message set is empty.", MailClientExceptionStatus.OperationFailure);

            StringBuilder b = new StringBuilder();
            for (int i = 0; i < m_ranges.Count; i++)
            {
                if (i > 0)
                    b.Append(',');
                // Appends each range's ToString output, so the result is a comma-separated IMAP
                // sequence set such as "1:4,7,9:*".
                b.Append(m_ranges[i]);
            }
            return b;
        }

        internal ImapMessageSetType SetType
        {
            get
            {
                // An untyped set is reported as the type that sequence-number sets use.
                if (m_setType == 0)
                    return ImapMessageSetType.SequenceNumbers;
                return m_setType;
            }
        }

        /// <summary>
        /// Specifies whether message set contains the unique identifiers.
        /// Message set can hold either unique identifiers or message inbox indexes.
        /// (Note that the sequence numbers are exclusive for message inbox indexes.)
        /// </summary>
        public bool IsUniqueIdSet
        {
            get { return m_setType == ImapMessageSetType.UniqueIds; }
        }

        /// <summary>
        /// Adds index of message to the list of single messages. Message is selected by message inbox index.
        /// Note that the <see cref="ImapMessageSet"/> object can hold either unique identifiers or message
        /// inbox indexes. Therefore mixing method calls <see cref="AddRange(Int32,Int32)"/> 
        /// (single messages can be expressed as ranges of length 1) with <see cref="Add(string)"/> 
        /// is not allowed. A <see cref="InvalidOperationException"/> is thrown if user attempts 
        /// to do so.
        /// </summary>
        /// <param name="messageInboxIndex">The message inbox index to add to the list.</param>
        /// <exception cref="InvalidOperationException">Unique IDs and message inbox index cannot be combined in single message set.</exception>
        public void Add(int messageInboxIndex)
        {
            if (m_setType == 0)
            {
                m_setType = ImapMessageSetType.SequenceNumbers;
                m_uidValidity = 0;
            }
            else if (m_setType != ImapMessageSetType.SequenceNumbers)
                throw new InvalidOperationException("Unique IDs and message inbox index cannot be combined in a single message set.");
            // Int32.MaxValue is rejected because a range reaching it would be written as the "*"
            // wildcard.
            if (messageInboxIndex <= 0 || messageInboxIndex == int.MaxValue)
                throw new ArgumentOutOfRangeException("messageInboxIndex", messageInboxIndex, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            m_ranges.Add(new MessageRange((uint)messageInboxIndex, (uint)messageInboxIndex));
            Normalize();
        }

        /// <summary>
        /// Adds a unique message identifier to the list of single messages. Message is selected
        /// by unique identifier.
        /// Note that the <see cref="ImapMessageSet"/> object can hold either unique identifiers or message
        /// inbox indexes. Therefore mixing method calls <see cref="AddRange(Int32,Int32)"/> 
        /// (single messages can be expressed as ranges of length 1) with <see cref="Add(string)"/> 
        /// is not allowed. A <see cref="InvalidOperationException"/> is thrown if user attempts 
        /// to do so.
        /// </summary>
        /// <param name="uniqueId">A unique message identifier to add to the list.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uniqueId"/> is null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="InvalidOperationException">Unique IDs and message inbox index cannot be combined in single message set.</exception>
        public void Add(string uniqueId)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");
            // A unique ID string carries both the folder validity and the numeric UID, so both are
            // checked.
            uint validity, id;
            if (!TryParseUniqueId(uniqueId, out validity, out id))
                throw new ArgumentException("Specified unique ID is invalid.","uniqueId");
            if (m_setType == 0)
            {
                m_setType = ImapMessageSetType.UniqueIds;
                m_uidValidity = validity;
            }
            else
            {
                if (m_setType != ImapMessageSetType.UniqueIds)
                    throw new InvalidOperationException("Unique IDs and message inbox index cannot be combined in a single message set.");
                // Every UID in one set must share the validity of the first one added, since a set
                // addresses a single folder.
                if (validity != m_uidValidity)
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "uniqueId");
            }
            m_ranges.Add(new MessageRange(id, id));
            Normalize();
        }

        /// <summary>
        /// Adds a range of indexes of messages to the list. Messages are selecteded by 
        /// message inbox index.
        /// </summary>
        /// <param name="from">Message inbox index.</param>
        /// <param name="to">Message inbox index.</param>
        /// <exception cref="InvalidOperationException">Unique IDs and message inbox index cannot be combined in single message set.</exception>
        public void AddRange(int from, int to)
        {
            if (m_setType == 0)
            {
                m_setType = ImapMessageSetType.SequenceNumbers;
                m_uidValidity = 0;
            }
            else if (m_setType != ImapMessageSetType.SequenceNumbers)
                throw new InvalidOperationException("Unique IDs and message inbox index cannot be combined in a single message set.");
            if (from <= 0 || from == int.MaxValue)
                throw new ArgumentOutOfRangeException("from", from, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            // Unlike from, to may be Int32.MaxValue, which makes the range open-ended ("from:*").
            if (to <= 0)
                throw new ArgumentOutOfRangeException("to", to, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            if (to < from)
                throw new ArgumentException("Lower bound is greater that upper bound.", "to");
            m_ranges.Add(new MessageRange((uint)from, (uint)to));
            Normalize();
        }

        /// <summary>
        /// Adds a range of indexes of messages to the list. Messages are selecteded by unique message 
        /// identifiers.
        /// </summary>
        /// <param name="first">Unique message identifier indexes.</param>
        /// <param name="last">Unique message identifier indexes.</param>
        /// <exception cref="InvalidOperationException">Unique IDs and message inbox index cannot be combined in single message set.</exception>
        public void AddRange(string first, string last)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            if (last == null)
                throw new ArgumentNullException("last");
            uint firstValidity, lastValidity, firstId, lastId;
            if (!TryParseUniqueId(first, out firstValidity, out firstId))
                throw new ArgumentException("Specified unique ID is invalid.","first");
            if (!TryParseUniqueId(last, out lastValidity, out lastId))
                throw new ArgumentException("Specified unique ID is invalid.","last");
            // Both ends must come from the same folder, but the two IDs may be in either order
            // because MessageRange orders them.
            if (firstValidity != lastValidity)
                throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
            if (m_setType == 0)
            {
                m_setType = ImapMessageSetType.UniqueIds;
                m_uidValidity = firstValidity;
            }
            else
            {
                if (m_setType != ImapMessageSetType.UniqueIds)
                    throw new InvalidOperationException("Unique IDs and message inbox index cannot be combined in a single message set.");
                if (firstValidity != m_uidValidity)
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.","last");
            }
            m_ranges.Add(new MessageRange(firstId, lastId));
            Normalize();
        }

        /// <summary>
        /// Method constructs <see cref="ImapMessageSet"/> object by specified list of message
        /// sequence number indexes. All messages in the message set are selected by message 
        /// inbox indexes.
        /// </summary>
        /// <param name="sequenceNumbers">List of message inbox indexes. (Indexes are integer values!).</param>
        public ImapMessageSet(params int[] sequenceNumbers)
        {
            if(sequenceNumbers == null)
                throw new ArgumentNullException("sequenceNumbers");
            m_setType = ImapMessageSetType.SequenceNumbers;
            for (int i = 0; i < sequenceNumbers.Length; i++)
            { 
                // All values are checked before any range is added, so an invalid element leaves
                // the set with no ranges.
                if (sequenceNumbers[i] < 1)
                        throw new ArgumentOutOfRangeException("sequenceNumbers[" + i + "]", sequenceNumbers[i], "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }

            for (int i = 0; i < sequenceNumbers.Length; i++)
            {
                uint seqNum = (uint)sequenceNumbers[i];
                m_ranges.Add(new MessageRange(seqNum, seqNum));
            }
            Normalize();
        }

        /// <summary>
        /// Never throws for a bad string, only for a null one, whose Length throws
        /// NullReferenceException.
        /// </summary>
        internal static bool TryParseUniqueId(string uniqueId, out uint validity, out uint id)
        {
            validity = 0;
            id = 0;
            if (uniqueId.Length == 0)
                return false;
            // Twelve Base64 characters decode to exactly nine bytes, the length MakeUniqueId
            // produces.
            if (uniqueId.Length > 12)
                return false;
            try
            {
                // MakeUniqueId trims leading 'A' characters, which encode zero bits in Base64, so
                // padding with 'A' restores the full form.
                uniqueId = uniqueId.PadLeft(12, 'A');
                byte[] arr = Convert.FromBase64String(uniqueId);
                if (arr.Length != 9)
                    return false;
                if (arr[0] != 0)
                    return false;
                // Bytes 5 to 8 hold the UID in big-endian order; a UID of 0 is invalid.
                id = (uint)((arr[5] << 24) + (arr[6] << 16) + (arr[7] << 8) + arr[8]);
                if (id == 0)
                    return false;
                // Bytes 1 to 4 hold the validity in big-endian order. Example: validity 1 and UID
                // 2 give bytes 00 00 00 00 01 00 00 00 02.
                validity = (uint)((arr[1] << 24) + (arr[2] << 16) + (arr[3] << 8) + arr[4]);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        internal static string MakeUniqueId(uint validity, uint id)
        {
            byte[] arr = new byte[9];
            arr[0] = 0;
            arr[1] = (byte)((validity >> 24) & 0xff);
            arr[2] = (byte)((validity >> 16) & 0xff);
            arr[3] = (byte)((validity >> 8) & 0xff);
            arr[4] = (byte)(validity & 0xff);
            arr[5] = (byte)((id >> 24) & 0xff);
            arr[6] = (byte)((id >> 16) & 0xff);
            arr[7] = (byte)((id >> 8) & 0xff);
            arr[8] = (byte)(id & 0xff);
            // Trimming the leading 'A' characters gives a short ID; TryParseUniqueId pads them
            // back.
            return Convert.ToBase64String(arr, 0, arr.Length).TrimStart('A');
        }

        /// <summary>
        /// Parses a unique message identifier and breaks it up into two numeric parts, 
        /// UID validity (assigned by the server) and UID.
        /// </summary>
        /// <param name="uniqueId">Unique identifier whose parts to retrieve.</param>
        /// <param name="validity">Specified unique message identifier's validity.</param>
        /// <param name="id">Specified unique message identifier's UID.</param>
        /// <returns>True if string passed is a valid unique identifier and was successfully parsed; otherwise return false.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="uniqueId"/> is null reference (Nothing in Visual Basic).</exception>
        public static bool ParseUniqueId(string uniqueId, out long validity, out long id)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");
            validity = 0;
            id = 0;
            uint val;
            uint uid;
            if (!TryParseUniqueId(uniqueId, out val, out uid))
                return false;
            validity = val;
            id = uid;
            return true;
        }

        /// <summary>
        /// Builds a unique message identifier from specified components (message UID and UID validity).
        /// </summary>
        /// <param name="validity">Unique message identifier's validity.</param>
        /// <param name="id">Unique message identifier's UID.</param>
        /// <returns>A unique identifier made up of specified bytes.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="validity"/> is out of range <see cref="UInt32"/>.MinValue and <see cref="UInt32"/>.MaxValue.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="id"/> is out of range <see cref="UInt32"/>.MinValue and <see cref="UInt32"/>.MaxValue.</exception>
        public static string BuildUniqueId(long validity, long id)
        {
            if (validity < 0 || validity > uint.MaxValue)
                throw new ArgumentOutOfRangeException("validity", validity, "Argument is out of range of valid values.");
            if (id < 0 || id > uint.MaxValue)
                throw new ArgumentOutOfRangeException("id", id, "Argument is out of range of valid values.");
            return MakeUniqueId((uint)validity, (uint)id);
        }

        /// <summary>
        /// Method constructs <see cref="ImapMessageSet"/> object by specified list of 
        /// message unique identifiers (UIDs).
        /// </summary>
        /// <seealso cref="ParseUniqueId"/>
        /// <param name="uniqueIds">List of message unique identifiers.</param>
        public ImapMessageSet(params string[] uniqueIds)
        {
            if(uniqueIds == null)
                throw new ArgumentNullException("uniqueIds");
            m_setType = ImapMessageSetType.UniqueIds;
            uint[] ids = new uint[uniqueIds.Length];
            for (int i = 0; i < uniqueIds.Length; i++)
            {
                uint validity;
                uint id;
                if (!TryParseUniqueId(uniqueIds[i], out validity, out id))
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
                // TryParseUniqueId already returns false for a UID of 0, so this check never
                // fires.
                if (id == 0)
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");
                if (i == 0)
                    m_uidValidity = validity;
                else if (validity != m_uidValidity)
                    throw new ArgumentException("Specified unique IDs do not describe messages in a single folder.", "uniqueIds");
                ids[i] = id;
            }
            for (int i = 0; i < ids.Length; i++)
                m_ranges.Add(new MessageRange(ids[i], ids[i]));
            Normalize();
        }

        internal ImapMessageSet(ImapMessageSetType setType, uint uidValidity)
        {
            m_setType = setType;
            m_uidValidity = uidValidity;
        }

        /// <summary>
        /// Adds a range without Normalize or type and validity checks; used by FromSingle, where
        /// one ID needs neither.
        /// </summary>
        internal void AddId(uint id)
        {
            m_ranges.Add(new MessageRange(id, id));
        }

        /// <summary>
        /// Gets actual number of item (indexes) in set.
        /// </summary>
        public int Count
        {
            get { return m_ranges.Count; }
        }

        /// <summary>
        /// Sorts by lower bound and merges neighbours. Example: 7, 3:5, 6 becomes 3:7.
        /// </summary>
        internal void Normalize()
        {
            m_ranges.Sort();
            for (int i = 0; i < m_ranges.Count - 1; i++)
            {
                MessageRange range = (MessageRange)m_ranges[i];
                MessageRange next = (MessageRange)m_ranges[i + 1];
                MessageRange merged = range.Merge(next);
                if (merged != null)
                {
                    m_ranges.RemoveAt(i);
                    m_ranges[i] = merged;
                    // Stepping back lets the merged range be compared again with its new
                    // neighbour, so chains like 1, 2, 3 fold into one range.
                    --i;
                }
            }
        }

        internal static void Validate(string uniqueId)
        {
            if(uniqueId == null)
                throw new ArgumentNullException("uniqueId");
            uint validity;
            uint id;
            if (!TryParseUniqueId(uniqueId, out validity, out id))
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
        }

        internal static void Validate(int messageInboxIndex)
        {
            if (messageInboxIndex <= 0 || messageInboxIndex == int.MaxValue)
                throw new ArgumentOutOfRangeException("messageInboxIndex", messageInboxIndex, "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
        }

        internal static ImapMessageSet FromSingle(string uniqueId)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");
            uint validity;
            uint id;
            if (!TryParseUniqueId(uniqueId, out validity, out id))
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
            ImapMessageSet set = new ImapMessageSet(ImapMessageSetType.UniqueIds, validity);
            set.AddId(id);
            return set;
        }

        internal static ImapMessageSet FromSingle(int messageInboxIndex)
        {
            if(messageInboxIndex <= 0 || messageInboxIndex == int.MaxValue)
                throw new ArgumentOutOfRangeException("messageInboxIndex", messageInboxIndex, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", 1, int.MaxValue));
            ImapMessageSet set = new ImapMessageSet(ImapMessageSetType.SequenceNumbers, 0);
            set.AddId((uint)messageInboxIndex);
            return set;
        }

        /// <summary>
        /// Built once when the type is initialised, so this one instance is shared by every caller.
        /// </summary>
        internal static readonly ImapMessageSet All = AllMessages;
    }
}
