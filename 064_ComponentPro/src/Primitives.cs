/*
 * Pairs each domain name with its array of MX records, and keeps these pairs in an ArrayList that
 * can be searched by domain.
 */
using System.Collections;

internal class MailExchangeDomainEntry
{
	// Fields
	public ComponentPro.Net.MailExchangeRecord[] Records;

	public string Domain;
}

internal class MailExchangeDomainEntryList : ArrayList
{
	// Properties
	public MailExchangeDomainEntry this[string domain]
	{
		// Scans linearly with ordinal, case-sensitive string equality, and the first entry whose
		// Domain equals the key wins. When nothing matches, including on an empty list, the result
		// is null.
		get
		{
			foreach (MailExchangeDomainEntry item in this)
			{
				if (item.Domain == domain)
				{
					return item;
				}
			}
			return null;
		}
	}
}
