/*
 * Orders mail exchange records by Preference, lowest first, and keeps looked-up records per domain
 * in a list that is searched linearly.
 */
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net
{
	internal class MailExchangeRecordComparer : IComparer<MailExchangeRecord>
	{
		public int Compare(MailExchangeRecord record0, MailExchangeRecord record1)
		{
			return record0.Preference - record1.Preference;
		}
	}

	internal class MailExchangeCacheEntry
	{
		public MailExchangeRecord[] Records;
		public string Domain;
	}

	internal class MailExchangeCache : ArrayList
	{
		/// <summary>
		/// Matches the domain by exact, case-sensitive equality and returns null when no entry has
		/// it.
		/// </summary>
		public MailExchangeCacheEntry this[string domain]
		{
			get
			{
				foreach (MailExchangeCacheEntry entry in this)
				{
					if (entry.Domain == domain)
					{
						return entry;
					}
				}
				return null;
			}
		}
	}
}
