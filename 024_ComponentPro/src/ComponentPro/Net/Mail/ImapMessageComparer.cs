namespace ComponentPro.Net.Mail
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Collections;
    using System.Collections.Generic;


    /// <summary>
    /// Comparer to compare two <see cref="ImapMessage"/> objects.
    /// </summary>
    public class ImapMessageComparer : IComparer
    {
        /// <summary>
        /// Creates an instance of the comparer with default values:
        /// messages are compared by <see cref="ImapMessageComparisonMethod.MessageInboxIndex"/> in ascending order.
        /// </summary>
        public ImapMessageComparer() : this(ImapMessageComparisonMethod.MessageInboxIndex)
        {
        }

        /// <summary>
        /// Creates an instance of the comparer with specified compare type, sorting in ascending order.
        /// </summary>
        /// <param name="comparerType">Specific compare type, method of comparing two messages, <see cref="ImapMessageComparisonMethod.MessageInboxIndex"/>.</param>
        public ImapMessageComparer(ImapMessageComparisonMethod comparerType) : this(comparerType, true)
        {
        }

        /// <summary>
        /// Creates an instance of the comparer with specified compare type and sorting direction.
        /// </summary>
        /// <param name="comparerType">Specific compare type, method of comparing two messages, <see cref="ImapMessageComparisonMethod.MessageInboxIndex"/>.</param>
        /// <param name="ascending">
        /// Specifies "direction" of sorting. When true elements are sorted in ascending order. 
        /// When false elements are sorted in descending order.</param>
        public ImapMessageComparer(ImapMessageComparisonMethod comparerType, bool ascending)
        {
            m_methodType = comparerType;
            m_ascending = ascending;
        }

        #region IComparer Members
        /// <summary>
        /// Method compares two objects for sorting.
        /// </summary>
        /// <seealso cref="IComparer.Compare"/>
        public int Compare(object x, object y)
        {
            // Descending order is obtained by swapping the operands, so every comparison method
            // below reverses with no extra code.
            ImapMessage xInfo, yInfo;
            if (m_ascending)
            {
                xInfo = x as ImapMessage;
                yInfo = y as ImapMessage;
            }
            else
            {
                xInfo = y as ImapMessage;
                yInfo = x as ImapMessage;
            }

            // Null and non-message arguments are rejected, so this comparer cannot sort lists that
            // contain nulls.
            if (xInfo == null)
                throw new ArgumentException("x is null or not an ImapMessage object.");
            if (yInfo == null)
                throw new ArgumentException("y is null or not an ImapMessage object.");

            switch (m_methodType)
            {
                case ImapMessageComparisonMethod.From:
                    // From and To are compared as their string forms with culture-sensitive
                    // CompareTo; a null From or To throws NullReferenceException.
                    return xInfo.From.ToString().CompareTo(yInfo.From.ToString());
                case ImapMessageComparisonMethod.OriginationDate:
                    // Dates are compared in universal time so messages from different time zones
                    // order by actual instant.
                    DateTime dateX = xInfo.Date.UniversalTime;
                    return dateX.CompareTo(yInfo.Date.UniversalTime);
                case ImapMessageComparisonMethod.MessageInboxIndex:
                    return xInfo.MessageInboxIndex.CompareTo(yInfo.MessageInboxIndex);
                case ImapMessageComparisonMethod.ReceivedDate:
                    return xInfo.ReceivedDate.UniversalTime.CompareTo(yInfo.ReceivedDate.UniversalTime);
                case ImapMessageComparisonMethod.Subject:
                    // A null Subject on the first message throws; a null on the second sorts it
                    // before any string.
                    return xInfo.Subject.CompareTo(yInfo.Subject);
                case ImapMessageComparisonMethod.To:
                    return xInfo.To.ToString().CompareTo(yInfo.To.ToString());
                default:
                    // Reached only for values outside the listed members, such as an integer cast
                    // to the enum.
                    throw new InvalidOperationException(string.Format("Unsupported ImapMessage comparison type '{0}'.", m_methodType));
            }
        }
        #endregion

        private readonly ImapMessageComparisonMethod m_methodType;

        private readonly bool m_ascending;
    }
}
