/*
 * Orders MX records by ascending Preference by returning the difference of the two values, so 10
 * sorts before 20.
 */
using System.Collections;
using System.Collections.Generic;

internal class MailExchangeRecordSortingComparer : IComparer<ComponentPro.Net.MailExchangeRecord>
{
	// Methods
	public int Compare(ComponentPro.Net.MailExchangeRecord x, ComponentPro.Net.MailExchangeRecord y)
	{
		return x.Preference - y.Preference;
	}
}
