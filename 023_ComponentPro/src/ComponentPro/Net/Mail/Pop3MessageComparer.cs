/*
 * Orders Pop3Message objects for ArrayList sorting by inbox index, origination date, From, To or
 * Subject, ascending or descending. Descending order is made by swapping the two operands before
 * the same ascending comparison. Non-message operands and unknown enum values raise exceptions.
 */
namespace ComponentPro.Net.Mail
{
	using ComponentPro;
	using ComponentPro.Net.Mail.Headers;
	using System;
	using System.Collections;
	
	
	public class Pop3MessageComparer : IComparer
	{
		private readonly Pop3MessageComparerType m_comparerType;
		private readonly SortingOrder m_sortingOrder;
		public Pop3MessageComparer() : 
				this(Pop3MessageComparerType.MessageInboxIndex)
		{
		}
		
		public Pop3MessageComparer(Pop3MessageComparerType comparerType) : 
				this(comparerType, SortingOrder.Ascending)
		{
		}
		
		public Pop3MessageComparer(Pop3MessageComparerType comparerType, SortingOrder sortOrder)
		{
			this.m_comparerType = comparerType;
			this.m_sortingOrder = sortOrder;
		}
		
		public int Compare(object x, object y)
		{
			Pop3Message message1;
			Pop3Message message2;
			// Swapping x and y for Descending reverses the result of every comparison type with a
			// single code path.
			switch (this.m_sortingOrder)
			{
				case ComponentPro.SortingOrder.Ascending:
					message1 = (x as Pop3Message);
					message2 = (y as Pop3Message);
					break;
				case ComponentPro.SortingOrder.Descending:
					message1 = (y as Pop3Message);
					message2 = (x as Pop3Message);
					break;
				default:
					throw new InvalidOperationException(string.Format("Unsupported SortOrder type '{0}'.", this.m_sortingOrder));
			}
			// Checked after the swap, so a null or non-message operand is rejected in either
			// order.
			if (message1 == null)
			{
				throw new ArgumentException("x is null or not an Pop3Message object.");
			}
			if (message2 == null)
			{
				throw new ArgumentException("y is null or not an Pop3Message object.");
			}
			switch (this.m_comparerType)
			{
				case Pop3MessageComparerType.MessageInboxIndex:
					return message1.MessageInboxIndex.CompareTo(message2.MessageInboxIndex);
				case Pop3MessageComparerType.OriginationDate:
					// Compares universal times so that dates with different offsets order by the
					// actual instant.
					return message1.Date.UniversalTime.CompareTo(message2.Date.UniversalTime);
				case Pop3MessageComparerType.From:
					// The address lists are compared as their string forms, using the current
					// culture's string comparison.
					return message1.From.ToString().CompareTo(message2.From.ToString());
				case Pop3MessageComparerType.To:
					return message1.To.ToString().CompareTo(message2.To.ToString());
				case Pop3MessageComparerType.Subject:
					return message1.Subject.CompareTo(message2.Subject);
				default:
					throw new InvalidOperationException(string.Format("Unsupported Pop3Message comparison type '{0}'.", this.m_comparerType));
			}
		}
	}
}
