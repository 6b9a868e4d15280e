/*
 * Holds one mail exchanger entry, a host name with a numeric preference. Entries compare by
 * preference alone, so sorting a list of them puts the lowest preference first.
 */
namespace ComponentPro.Net.Mail
{
	using ComponentPro.IO;
	using ComponentPro.Net.Mail.Headers;
	using ComponentPro.Text;
	using System;
	
	
	internal class MxRecord : IComparable
	{
		private string m_dnsHost;
		private int m_preference;
		public MxRecord(int preference, string exchange)
		{
			if (exchange == null)
			{
				throw new ArgumentNullException("exchange");
			}
			this.m_preference = preference;
			this.m_dnsHost = exchange;
		}
		
		public int CompareTo(object obj)
		{
			MxRecord other = obj as MxRecord;
			// Null or any object that is not an MxRecord compares as greater, so this record sorts
			// ahead of it.
			if (other == null)
			{
				return -1;
			}
			return this.m_preference.CompareTo(other.Preference);
		}
		
		public override string ToString()
		{
			return string.Format("{0} ({1})", this.m_dnsHost, this.m_preference);
		}
		
		public string Exchange
		{
			get
			{
				return this.m_dnsHost;
			}
		}
		
		public int Preference
		{
			get
			{
				return this.m_preference;
			}
		}
	}
}
