/*
 * Orders MX records by ascending Preference; both values come from 16-bit fields, so the
 * subtraction cannot overflow.
 */
using System.Collections.Generic;

namespace ComponentPro.Net
{
    class MailExchangeRecordComparer : IComparer<MailExchangeRecord> {
		public int Compare (MailExchangeRecord x, MailExchangeRecord y)
		{
			return x.Preference - y.Preference;
		}
    }
}
