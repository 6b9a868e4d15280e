namespace ComponentPro.Net.Mail
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Sequence item range used in sequence sets.
    /// </summary>
    internal class ImapRange : IComparable
    {
        #region Static fields

        /// <summary>
        /// Range containing all valid IMAP message id's
        /// </summary>
        public static readonly ImapRange All = new ImapRange(1, int.MaxValue);

        #endregion

        #region Fields

        private uint _from;
        private uint _to;

        #endregion

        /// <summary>
        /// Create range using given first and last message id's.
        /// </summary>
        /// <remarks>Begin and end can be given in any order. The smaller one is always interpreted to be the starting reference.</remarks>
        /// <param name="from">First message id</param>
        /// <param name="to">Last message id</param>
        public ImapRange(uint from, uint to)
        {
            // Ordering the bounds here keeps _from <= _to for every instance, which Combine,
            // Contains and ToString rely on.
            this._from = System.Math.Min(from, to);
            this._to = System.Math.Max(from, to);
        }

        /// <summary>
        /// If possible combines the two ranges into one.
        /// </summary>
        /// <param name="range">Range to combine with this range</param>
        /// <returns>Returns null if ranges do not overlap or are not continuous.</returns>
        public ImapRange Combine(ImapRange range)
        {
            // Only extends forward: a range starting before this one gives null even when it
            // overlaps, so callers should combine in ascending order. Adjacent ranges join, as 1:5
            // with 6:9 gives 1:9.
            if (Contains(range._from) || range._from == _to + 1)
            {
                // _to + 1 cannot wrap in practice because ranges stop at int.MaxValue.
                return new ImapRange(this._from, System.Math.Max(this._to, range._to));
            }

            return null;
        }

        /// <summary>
        /// Compare two ranges.
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Positive if this is greater than obj, 0 if equal and negative if this is smaller than obj.</returns>
        public int CompareTo(object obj)
        {
            ImapRange compareTo = (ImapRange)obj;

            // Orders by start only, so 1:3 and 1:9 compare equal; casting a non-range throws
            // InvalidCastException.
            return this._from.CompareTo(compareTo._from);
        }

        /// <summary>
        /// Whether the range contains given message id.
        /// </summary>
        /// <param name="id">ImapMessage id</param>
        /// <returns>Whether the range contains the ImapMessage id</returns>
        public bool Contains(uint id)
        {
            return id >= this._from && id <= this._to;
        }

        /// <summary>
        /// Get the sequence set component value of this range.
        /// </summary>
        public override string ToString()
        {
            if (this._from == this._to)
            {
                return this._from.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (this._from == this._to - 1)
            {
                // Two neighbouring ids are written as a list, as 4,5 rather than 4:5.
                return string.Format("{0},{1}", this._from, this._to);
            }
            else if (this._to < int.MaxValue)
            {
                // Any end at or above int.MaxValue is written as "*", meaning the last message.
                return string.Format("{0}:{1}", this._from, this._to);
            }
            else
            {
                return string.Format("{0}:*", this._from);
            }
        }

        /// <summary>
        /// Whether the range contains all possible valid message id's.
        /// </summary>
        public bool IsAll
        {
            get { return this._from == ImapRange.All._from && this._to == ImapRange.All._to; }
        }
    }
}
