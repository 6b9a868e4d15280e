using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Collections;
using System.Net.Mail;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Provides a compact description of a set of messages within a folder.
    /// </summary>
    /// <seealso cref="ImapClient.FetchMessages(int, ImapMessageIdSet, ImapMessageItem[], ImapPartDescriptor[])"/>
    /// <seealso cref="ImapClient.CopyMessages(int, ImapMessageIdSet, string)"/>
    /// <seealso cref="ImapClient.ChangeMessageFlags(int, ImapMessageIdSet, MailMessageFlags, MailMessageFlagsUpdateMode)"/>
    /// <seealso cref="ImapClient.CustomCommand(int, ImapMessageIdSet, string, bool)"/>
    /// <seealso cref="ImapClient.Purge(int, ImapMessageIdSet)"/>
    /// <seealso cref="ImapClient.PartialFetch(int,ImapMessageIdSet,ImapMessageItem[],ImapPartDescriptor[],out Nullable&lt;Int32&gt;)"/>
    public class ImapMessageIdSet
    {
        /// <summary>
        /// The default value 0 means no ID kind has been chosen yet. B marks sequence numbers and C
        /// marks unique IDs, and the first Add or AddRange fixes the kind.
        /// </summary>
        private c_FM setType;
        /// <summary>
        /// Holds the validity shared by every unique ID in the set. It stays 0 for sequence-number
        /// sets, and BuildString only checks the folder when it is non-zero.
        /// </summary>
        private uint uidValidity;
        /// <summary>
        /// Holds c_EM ranges. MergeRanges keeps them sorted and merges overlapping or adjoining
        /// ones after each public add.
        /// </summary>
        private readonly System.Collections.ArrayList ranges = new System.Collections.ArrayList();

        #region Public interface
        /// <summary>
        /// Returns a message each containing set that describes all messages in the current folder.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// Message set that describes all messages in the current folder.
        /// </returns>
        public static ImapMessageIdSet AllMessages
        {
            // Each call builds a new instance, so callers may modify the result without affecting
            // others.
            get
            {
                ImapMessageIdSet set = new ImapMessageIdSet();
                // AddRange takes int.MaxValue as "unlimited", so this range covers every message.
                set.AddRange(1, int.MaxValue);
                return set;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapMessageIdSet"/> class.
        /// </summary>
        public ImapMessageIdSet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapMessageIdSet"/> class that describes a message set identified by sequence numbers.
        /// </summary>
        /// <param name="sequenceNumbers">An array of message sequence numbers that will constitute the message set.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public ImapMessageIdSet(params int[] sequenceNumbers)
        {
            if (sequenceNumbers == null)
                throw new ArgumentNullException("sequenceNumbers");

            this.setType = c_FM.B;
            for (int i = 0; i < sequenceNumbers.Length; i++)
            {
                // Values are validated before anything is added, so a bad element leaves the set
                // with no ranges at all.
                if (sequenceNumbers[i] < 1)
                    if (sequenceNumbers[i] <= 0 || sequenceNumbers[i] == int.MaxValue)
                        throw new ArgumentOutOfRangeException("sequenceNumbers[" + i + "]", sequenceNumbers[i], "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            }

            // Each number becomes a single-value range. MergeRanges then collapses duplicates and
            // neighbours, so [3,1,2] becomes one range.
            for (int i = 0; i < sequenceNumbers.Length; i++)
            {
                uint sequenceNumber = (uint)sequenceNumbers[i];
                this.ranges.Add(new c_EM(sequenceNumber, sequenceNumber));
            }

            this.MergeRanges();
        }

        /// <summary>
        /// Returns false on failure instead of throwing, and both outputs are 0 in that case. It
        /// throws NullReferenceException for a null uniqueId, so public callers check for null
        /// first.
        /// </summary>
        internal static bool DecodeUniqueId(string uniqueId, out uint validity, out uint uid)
        {
            validity = 0;
            uid = 0;

            // Twelve characters is the full encoded length, so a longer string cannot be valid.
            if (uniqueId.Length == 0)
                return false;

            if (uniqueId.Length > 12)
                return false;

            try
            {
                // Short IDs are left-padded with 'A' back to 12 characters, the inverse of the
                // TrimStart in EncodeUniqueId. Twelve Base64 characters decode to exactly 9 bytes.
                uniqueId = uniqueId.PadLeft(12, 'A');
                byte[] bytes = Convert.FromBase64String(uniqueId);
                // Layout is a zero byte, then 4 bytes of validity, then 4 bytes of UID, all
                // big-endian. Anything else is rejected.
                if (bytes.Length != 9)   // 4 + 4 + 1
                    return false;
                // The encoder always writes 0 here, so a non-zero leading byte cannot have come
                // from EncodeUniqueId.
                if (bytes[0] != 0)
                    return false;
                // The UID is read before the validity so that a zero UID rejects the ID early.
                // Zero is not accepted as a message UID.
                uid = (uint)((uint)(bytes[5] << 24) + (bytes[6] << 16) + (bytes[7] << 8) + (bytes[8]));

                if (uid == 0)
                    return false;

                validity = (uint)((uint)(bytes[1] << 24) + (bytes[2] << 16) + (bytes[3] << 8) + (bytes[4]));
            }
            catch (FormatException)
            {
                // Malformed Base64 counts as an invalid ID rather than an exception. Callers turn
                // false into their own ArgumentException.
                return false;
            }
            return true;
        }



        /// <summary>
        /// Packs validity and UID into 9 bytes and Base64-encodes them to 12 characters. Leading
        /// 'A' characters stand for zero bits, so they are trimmed to keep the string short.
        /// DecodeUniqueId restores them by padding.
        /// </summary>
        internal static string EncodeUniqueId(uint validity, uint uid)
        {
            byte[] bytes = new byte[9];
            bytes[0] = 0;
            bytes[1] = (byte)((validity >> 24) & 0xff);
            bytes[2] = (byte)((validity >> 16) & 0xff);
            bytes[3] = (byte)((validity >> 8) & 0xff);
            bytes[4] = (byte)((validity) & 0xff);
            bytes[5] = (byte)((uid >> 24) & 0xff);
            bytes[6] = (byte)((uid >> 16) & 0xff);
            bytes[7] = (byte)((uid >> 8) & 0xff);
            bytes[8] = (byte)((uid) & 0xff);
            string s = Convert.ToBase64String(bytes, 0, bytes.Length);

            // An all-zero input trims to an empty string, which DecodeUniqueId rejects.
            // BuildUniqueId therefore accepts id 0 but produces an ID that cannot be parsed back.
            return s.TrimStart(new char[] { 'A' });
        }

        /// <summary>
        /// Parses a unique ID string an places the parsing result in the parameters.
        /// </summary>
        /// <param name="uniqueId">Unique ID.</param>
        /// <param name="id">Unique ID.</param>
        /// <param name="validity">Validity of the unique ID.</param>
        /// <returns>True if parsing of the unique ID was successful; otherwise - false.</returns>
        /// <exception cref="ArgumentNullException"/>
        public static bool ParseUniqueId(string uniqueId, out long validity, out long id)
        {
            // Null is checked here because DecodeUniqueId dereferences the string without checking
            // it.
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");

            validity = 0;
            id = 0;
            uint parsedValidity, parsedId;
            if (!DecodeUniqueId(uniqueId, out parsedValidity, out parsedId))
                return false;
            validity = parsedValidity;
            id = parsedId;
            return true;
        }


        /// <summary>
        /// Builds a unqiue ID value from specified uniqueness validity and unique ID.
        /// </summary>
        /// <param name="validity">Validity of the message ID.</param>
        /// <param name="id">Unique message ID.</param>
        /// <returns>A string representing a unique ID constructed from specified validity and ID.</returns>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public static string BuildUniqueId(long validity, long id)
        {
            // Both parts must fit in 32 bits because they are packed as uint.
            if (validity < 0 || validity > uint.MaxValue)
                throw new ArgumentOutOfRangeException("validity", validity, "Argument is out of range of valid values.");
            if (id < 0 || id > uint.MaxValue)
                throw new ArgumentOutOfRangeException("id", id, "Argument is out of range of valid values.");

            return EncodeUniqueId((uint)validity, (uint)id);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImapMessageIdSet"/> class that describes a message set identified by unique IDs.
        /// </summary>
        /// <param name="uniqueIds">An array of message unique IDs that will constitute the message set.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        public ImapMessageIdSet(params string[] uniqueIds)
        {
            if (uniqueIds == null)
                throw new ArgumentNullException("uniqueIds");

            // Decoding finishes for every element before any range is added, so a failure throws
            // with the set still empty.
            this.setType = c_FM.C;
            uint[] uids = new uint[uniqueIds.Length];

            for (int i = 0; i < uniqueIds.Length; i++)
            {
                uint validity, uid;
                if (!DecodeUniqueId(uniqueIds[i], out validity, out uid))
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");

                // DecodeUniqueId already rejects a zero UID, so this check never triggers.
                if (uid == 0)
                    throw new ArgumentException("Specified unique ID is invalid.", "uniqueIds");

                // The first ID fixes the folder validity, and every later ID must match it.
                if (i == 0)
                    this.uidValidity = validity;
                else if (validity != this.uidValidity)
                    throw new ArgumentException("Specified unique IDs do not describe messages in a single folder.", "uniqueIds");

                uids[i] = uid;
            }

            for (int i = 0; i < uids.Length; i++)
            {
                this.ranges.Add(new c_EM(uids[i], uids[i]));
            }

            this.MergeRanges();
        }

        /// <summary>
        /// Builds a set with its kind and validity preset. Ranges added through AddId are not
        /// merged.
        /// </summary>
        internal ImapMessageIdSet(c_FM type, uint validity)
        {
            this.setType = type;
            this.uidValidity = validity;
        }

        /// <summary>
        /// Adds the range without merging or validating it, unlike the public Add overloads.
        /// </summary>
        internal void AddId(uint uid)
        {
            this.ranges.Add(new c_EM(uid, uid));
        }

        /// <summary>
        /// Gets the number of sequence number ranges in the set.
        /// </summary>
        /// <value>Number of ranges in the message set.</value>
        public int Count
        {
            // Counts merged ranges, not messages. A set holding 1, 2 and 3 has a Count of 1.
            get { return this.ranges.Count; }
        }

        /// <summary>
        /// Adds a single sequence number to the current set.
        /// </summary>
        /// <param name="sequenceNumber">A valid message sequence number.</param>
        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="InvalidOperationException"/>
        public void Add(int sequenceNumber)
        {
            // Sequence numbers cannot be mixed into a set that already holds unique IDs.
            if (this.setType == 0)
            {
                this.setType = c_FM.B;
                this.uidValidity = 0;
            }
            else if (this.setType != c_FM.B)
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");

            // int.MaxValue is refused here because AddRange reserves it to mean an unlimited upper
            // bound.
            if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
                throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber,
                    "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");

            this.ranges.Add(new c_EM((uint)sequenceNumber, (uint)sequenceNumber));
            this.MergeRanges();
        }

        /// <summary>
        /// Adds a single message unique ID to the message set.
        /// </summary>
        /// <param name="uniqueId">Message unique ID.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="InvalidOperationException"/>
        public void Add(string uniqueId)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");

            uint validity, uid;
            if (!DecodeUniqueId(uniqueId, out validity, out uid))
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");

            if (this.setType == 0)
            {
                this.setType = c_FM.C;
                // The first unique ID fixes the folder validity for the whole set.
                this.uidValidity = (uint)validity;
            }
            else
            {
                if (this.setType != c_FM.C)
                    throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");

                if (validity != this.uidValidity)
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "uniqueId");
            }
            this.ranges.Add(new c_EM((uint)uid, (uint)uid));
            this.MergeRanges();
        }

        /// <summary>
        /// Adds a range of sequence numbers to the current set.
        /// </summary>
        /// <param name="from">The lowest value for the range.</param>
        /// <param name="to">The highest value for the range. If this value is Int32.MaxValue the range will be unlimited.</param>
        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="InvalidOperationException"/>
        public void AddRange(int from, int to)
        {
            if (this.setType == 0)
            {
                this.setType = c_FM.B;
                this.uidValidity = 0;
            }
            else if (this.setType != c_FM.B)
                throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");

            if (from <= 0 || from == int.MaxValue)
                throw new ArgumentOutOfRangeException("from", from,
                    "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            // The upper bound may be int.MaxValue, which makes the range unlimited.
            if (to <= 0)
                throw new ArgumentOutOfRangeException("to", to,
                    "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
            if (to < from)
                throw new ArgumentException("Lower bound is greater that upper bound.", "to");

            this.ranges.Add(new c_EM((uint)from, (uint)to));
            this.MergeRanges();
        }

        /// <summary>
        /// Adds a range of message unique IDs to the current set.
        /// </summary>
        /// <param name="first">The lowest value for the range.</param>
        /// <param name="last">The highest value for the range.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
        /// <exception cref="InvalidOperationException"/>
        public void AddRange(string first, string last)
        {
            if (first == null)
                throw new ArgumentNullException("first");
            if (last == null)
                throw new ArgumentNullException("last");

            uint firstUid, lastUid, firstValidity;

            if (!DecodeUniqueId(first, out firstValidity, out firstUid))
                throw new ArgumentException("Specified unique ID is invalid.", "first");
            uint lastValidity;
            if (!DecodeUniqueId(last, out lastValidity, out lastUid))
                throw new ArgumentException("Specified unique ID is invalid.", "last");

            // Both ends of the range must come from the same folder.
            if (firstValidity != lastValidity)
                throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");

            if (this.setType == 0)
            {
                this.setType = c_FM.C;
                this.uidValidity = (uint)firstValidity;
            }
            else
            {
                if (this.setType != c_FM.C)
                    throw new InvalidOperationException("Unique IDs and sequence numbers cannot be combined in a single message set.");


                if (firstValidity != this.uidValidity)
                    throw new ArgumentException("Specified message unique ID is not valid in the current folder.", "last");
            }
            // The order of the two UIDs is not checked, so a range with first greater than last
            // can be stored.
            this.ranges.Add(new c_EM((uint)firstUid, (uint)lastUid));
            this.MergeRanges();
        }
        #endregion

        #region Private interface
        internal c_FM IdType
        {
            // A set that has not been typed yet is treated as a sequence-number set.
            get { return this.setType == 0 ? c_FM.B : this.setType; }
        }

        /// <summary>
        /// Returns the message set as a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.BuildString(this.uidValidity).ToString();
        }

        internal System.Text.StringBuilder BuildString(uint validity)
        {
            // An untyped set builds an empty string instead of throwing.
            if (this.setType == 0)
                return new System.Text.StringBuilder();

            // Only unique-ID sets carry a validity. Sequence-number sets skip this folder check.
            if (this.uidValidity > 0 && validity != this.uidValidity)
                throw new ArgumentException("Specified message set contains messages that do not belong to the current folder.");

            if (this.ranges.Count == 0)
                throw new ImapException("Message set is empty.", MailClientExceptionStatus.OperationFailure);

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < this.ranges.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                // Each range writes itself in its own string form, and the ranges are joined with
                // commas.
                builder.Append(this.ranges[i]);
            }

            return builder;
        }

        internal bool FirstRangeFlag
        {
            get
            {
                if (this.ranges.Count == 0)
                    return false;
                else
                {
                    c_EM t = (c_EM)this.ranges[0];
                    return t.c_HIF;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether unique IDs are used to describe the messages in the set.
        /// </summary>
        /// <value><b>true</b> if unique IDs are used; <b>false</b> if sequence numbers are used.</value>
        public bool UseUniqueId
        {
            get { return this.setType == c_FM.C; }
        }

        /// <summary>
        /// Merges overlaping ranges.
        /// </summary>
        internal void MergeRanges()
        {
            // Sorting puts mergeable ranges next to each other, so only neighbours need comparing.
            this.ranges.Sort();

            for (int i = 0; i < this.ranges.Count - 1; i++)
            {
                c_EM r = (c_EM)this.ranges[i];
                c_EM r2 = (c_EM)this.ranges[i + 1];

                // c_WNF returns null when the two ranges cannot be combined.
                r = r.c_WNF(r2);

                if (r != null)
                {
                    this.ranges.RemoveAt(i);
                    this.ranges[i] = r;
                    // After a merge, the combined range sits at index i and may also merge with
                    // the next one. The step back makes the loop test that same index again.
                    i--;
                }
            }
        }

        internal static void Validate(string uniqueId)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");

            uint validity, uid;
            if (!DecodeUniqueId(uniqueId, out validity, out uid))
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");
        }

        internal static void Validate(int sequenceNumber)
        {
            if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
                throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber,
                    "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");
        }

        internal static ImapMessageIdSet Create(string uniqueId)
        {
            if (uniqueId == null)
                throw new ArgumentNullException("uniqueId");

            uint validity, uid;
            if (!DecodeUniqueId(uniqueId, out validity, out uid))
                throw new ArgumentException("Specified unique ID is invalid.", "uniqueId");

            ImapMessageIdSet set = new ImapMessageIdSet(c_FM.C, validity);
            set.AddId(uid);
            return set;
        }

        internal static ImapMessageIdSet Create(int sequenceNumber)
        {
            if (sequenceNumber <= 0 || sequenceNumber == int.MaxValue)
                throw new ArgumentOutOfRangeException("sequenceNumber", sequenceNumber,
                    "Specified sequence number is out of range. Must be greater than 0 and less than Int32.MaxValue.");

            ImapMessageIdSet set = new ImapMessageIdSet(c_FM.B, (uint)0);
            set.AddId((uint)sequenceNumber);
            return set;
        }
        /// <summary>
        /// This shared instance is built once. It is mutable, so any change to it affects every
        /// user.
        /// </summary>
        internal static readonly ImapMessageIdSet All = AllMessages;

        #endregion
    }
}
