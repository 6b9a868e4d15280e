/*
 * Orders Pop3Message objects for ArrayList sorting by a chosen field, defaulting to inbox index
 * ascending. Descending order comes from swapping the two operands before comparing, not from
 * negating the result.
 */
using System;
using System.Collections;


namespace ComponentPro.Net.Mail {
	public class Pop3MessageComparer : IComparer {
		private readonly Pop3MessageComparisonMethod comparison;
		private readonly bool ascending;
		public Pop3MessageComparer() : this(Pop3MessageComparisonMethod.MessageInboxIndex) { }
		public Pop3MessageComparer(Pop3MessageComparisonMethod comparerType) : this(comparerType, true) { }
		public Pop3MessageComparer(Pop3MessageComparisonMethod comparerType, bool ascending) {
			comparison = comparerType;
			this.ascending = ascending;
		}
		/// <summary>
		/// Both arguments must be Pop3Message instances, otherwise ArgumentException is thrown.
		/// From and To compare their string forms, and the date compares universal times so that
		/// differing time zones sort correctly. An unsupported method throws
		/// InvalidOperationException. For example, index 2 against 5 gives a negative result
		/// ascending and a positive one descending.
		/// </summary>
		public int Compare(object x, object y) {
			Pop3Message p, p2;
			if (ascending) {
				p = x as Pop3Message;
				p2 = y as Pop3Message;
			} else {
				p = y as Pop3Message;
				p2 = x as Pop3Message;
			}
			if (p == null) {
				throw new ArgumentException("x is null or not an Pop3MessageInfo object.");
			}
			if (p2 == null) {
				throw new ArgumentException("y is null or not an Pop3MessageInfo object.");
			}
			switch (comparison) {
			case Pop3MessageComparisonMethod.From:
				return p.From.ToString().CompareTo(p2.From.ToString());

			case Pop3MessageComparisonMethod.OriginationDate:
				return p.Date.UniversalTime.CompareTo(p2.Date.UniversalTime);

			case Pop3MessageComparisonMethod.MessageInboxIndex:
				return p.MessageInboxIndex.CompareTo(p2.MessageInboxIndex);

			case Pop3MessageComparisonMethod.Subject:
				return p.Subject.CompareTo(p2.Subject);

			case Pop3MessageComparisonMethod.To:
				return p.To.ToString().CompareTo(p2.To.ToString());

			default:
				throw new InvalidOperationException(string.Format("Unsupported Pop3MessageInfo comparison type '{0}'.", comparison));
			}
		}
	}
}
