/*
 * Keeps looked-up MX records per domain in an untyped list; the string indexer scans it linearly.
 */
using ComponentPro.Net;
using ComponentPro.Net.Dns;

namespace ComponentPro.Net {
	class DnsCacheEntry {
		public MailExchangeRecord[] Records;
		public string Domain;
	}

	class DnsCache : System.Collections.ArrayList {

		/// <summary>
		/// Matches the domain with exact, case-sensitive string equality and returns null when no
		/// entry matches.
		/// </summary>
		public DnsCacheEntry this[string domain] {
			get {
				foreach (DnsCacheEntry entry in this) {
					if (entry.Domain == domain) {
						return entry;
					}
				}

				return null;
			}
		}
	}
}
