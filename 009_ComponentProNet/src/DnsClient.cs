using System;
using System.Text;
using System.Collections;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;

using ComponentPro;
using ComponentPro.Licensing.Common;

namespace ComponentPro.Net
{
	/// <summary>
	/// A DNS (Domain Name Service) client that resolves a requested site.
	/// </summary>
	/// <example><code language="C#">
	/// <![CDATA[
	/// static void GetDnsClient()
	/// {
	///		// Create a Dns Client.
	///		DnsClient dnsClient = new DnsClient();
	///		
	///		// Get local Dns servers from adapter info
	///		List<string> dnsServers = DnsClient.GetLocalDnsServers();
	///		foreach(string ipString in dnsServers)
	///		{
	///			Console.WriteLine(ipString);
	///		}
	/// }
	/// ]]></code>
	/// </example>
	public class DnsClient : AsyncComponent
	{
		/// <summary>
		/// Runs from every constructor, so each instance checks the extension license before it can
		/// be used.
		/// </summary>
		static void CheckLicense() 
		{
			ComponentPro.Licensing.Common.LicenseManager.IsValidExtensionType("ComponentPro.Netkit");
		}
		
		internal const int DnsPort = 53;
		/// <summary>
		/// Null until DnsServers is first read or a query runs; a query that finds it null or empty
		/// replaces it with the system's servers.
		/// </summary>
		private List<string> _dnsServerList;
		private readonly IPEndPoint _customDnsServer;
		private bool invokeFromCurrentThreads;
		/// <summary>
		/// Shared by all instances. Maps a mail domain to the exchange names last found for it,
		/// keyed by the exact, case-sensitive string. Entries are never removed.
		/// </summary>
		private static readonly Hashtable dnsTable = new Hashtable();
		/// <summary>
		/// Occurs when a lookup operation has been completed.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> LookupCompleted;
		/// <summary>
		/// Occurs when a reverse lookup operation has been completed.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> ReverseLookupCompleted;

		/// <summary>
		/// Gets or sets a value indicating whether to invoke the 'completed' events on the current thread.
		/// </summary>
		public bool InvokeFromCurrentThreads
		{
			get { return this.invokeFromCurrentThreads; }
			set { this.invokeFromCurrentThreads = value; }
		}
		/// <summary>
		/// Gets a collection of strings that contains the IP addresses of DNS servers that will be used to resolve domain names.
		/// </summary>
		public List<string> DnsServers
		{
			get 
			{ 
				// Created on demand so callers can add servers before the first query; a list left
				// empty is filled from the system at query time.
				if (this._dnsServerList == null)
				{
					this._dnsServerList = new List<string>();
				}
				return this._dnsServerList; 
			}
		}
		/// <summary>
		/// Keeps the caller's list itself, not a copy, so later changes to that list affect queries
		/// made here.
		/// </summary>
		internal void SetDnsServers(List<string> dnsServers)
		{
			this._dnsServerList = dnsServers;
		}
		/// <summary>
		/// Gets or sets a time-out, in milliseconds, after which the operation times out if no response is received
		/// </summary>
		public int Timeout
		{
			get { return this._timeout; }
			set { this._timeout = value; }
		}
		/// <summary>
		/// Used as the receive timeout for each server tried, so a query over three silent servers
		/// can take about 3 × 6000 ms.
		/// </summary>
		private int _timeout = 6000;
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class.
		/// </summary>
		public DnsClient()
		{
			CheckLicense();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class with a specific DNS server address.
		/// </summary>
		/// <param name="dnsServerAddress">The <see cref="IPAddress"/> of the DNS server.</param>
		public DnsClient(IPAddress dnsServerAddress)
			: this(new IPEndPoint(dnsServerAddress, DnsPort))
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class with a specific DNS server address.
		/// </summary>
		/// <param name="dnsServerAddress">The <see cref="IPEndPoint"/> of the DNS server.</param>
		public DnsClient(IPEndPoint dnsServerAddress)
		{
			CheckLicense();
			// When this is set, only this endpoint is queried and the server list is never tried.
			this._customDnsServer = dnsServerAddress;
		}

		/// <summary>
		/// Retrieves the network parameters of the local computer via IPHLPAPI.dll.
		/// </summary>
		[DllImport("iphlpapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		static extern int GetNetworkParams(IntPtr pFixedInfo, ref int pOutBufLen);

		/// <summary>
		/// Gets the DNS servers in your system.
		/// </summary>
		/// <returns></returns>
		public static List<string> GetLocalDnsServers()
		{
			List<string> DnsServerIpList = new List<string>();
			int OutBufLen = 0;
			// This first call passes no buffer and only reports the size needed in OutBufLen. A
			// size of zero means the call failed outright.
			GetNetworkParams(IntPtr.Zero, ref OutBufLen);
			if (OutBufLen == 0)
				throw new Exception("Unable to determine DNS servers.");

			IntPtr pOutBuf = Marshal.AllocHGlobal(OutBufLen);
			
			try
			{

				if (GetNetworkParams(pOutBuf, ref OutBufLen) != 0)
					throw new Exception("Unable to determine DNS servers.");

				// Skip the host name, the domain name and the current DNS server pointer.
				IntPtr ptrCurrPos = new IntPtr(pOutBuf.ToInt64() + 128 
					+ 4
					+ 128
					+ 4
					+ IntPtr.Size);

				// Get the first DNS IP Address String.
				while (ptrCurrPos != IntPtr.Zero)
				{
					string IpString = MarshalHelperCf.PtrToStringAnsi(new IntPtr(ptrCurrPos.ToInt64() + IntPtr.Size));

					ptrCurrPos = MarshalHelperCf.ReadIntPtr(ptrCurrPos, 0);

					// For each Dns Server in the system.
					DnsServerIpList.Add(IpString);
				}
				return DnsServerIpList;
			}
			finally
			{
				Marshal.FreeHGlobal(pOutBuf);
			}
		}
		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="domainName">The domain name to query.</param>
		/// <param name="type">The record type.</param>
		/// <returns></returns>
		/// <seealso cref="GetMxRecords"/>
		public DnsQueryMessage Lookup(string domainName, DnsRecordType type)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}
			return Lookup(new DnsQueryMessage(domainName, type));
		}

		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="queryMessage">The query message.</param>
		/// <returns></returns>
		public DnsQueryMessage Lookup(DnsQueryMessage queryMessage)
		{
			if (queryMessage == null)
			{
				throw new ArgumentNullException("queryMessage");
			}
			if (!queryMessage.HasQueries)
			{
				throw new ArgumentException("No available questions in the query message.");
			}
			return Lookup(queryMessage, null);
		}

		private DnsQueryMessage Lookup(DnsQueryMessage queryMessage, AsyncOperation asyncOperation)
		{
			// Shared by the sync and async paths. This fill runs before the custom-server branch,
			// so it applies to both paths.
			if (this._dnsServerList == null || this._dnsServerList.Count == 0)
			{
				this._dnsServerList = GetLocalDnsServers();
				if (this._dnsServerList.Count == 0)
				{
					throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
				}
			}

			DnsQueryMessage response = null;
			// Serialized once and reused for every server tried.
			byte[] msgBytes = queryMessage.ToByteArray();

			if (this._customDnsServer == null)
			{
				Exception lastException = null;
				// Servers are tried in list order. The first non-empty reply wins and later
				// servers are not contacted; a null or empty reply moves on without recording an
				// error.
				for (int i = 0; i < this._dnsServerList.Count; i++)
				{
					string dns = this._dnsServerList[i];
					try
					{
						byte[] receivedValue = SendMessage(msgBytes, dns);
						if (receivedValue != null && receivedValue.Length > 0)
						{
							response = DnsQueryMessage.ConstructByReceivedValue(receivedValue, 0, receivedValue.Length);
							break;
						}
					}
					catch (System.Exception ex)
					{
						// Only the earliest failure is kept; later ones are dropped.
						if (lastException == null)
						{
							lastException = ex;
						}
					}
				}
				// Reached when every server failed or replied empty. The earliest failure is
				// rethrown, or no-servers is reported if none threw.
				if (response == null)
				{
					if (lastException != null)
					{
						throw lastException;
					}
					throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
				}
			}
			else
			{
				// This path has no fallback: a failure propagates, and an empty reply returns
				// null.
				byte[] receivedValue = SendMessage(msgBytes, this._customDnsServer);
				if (receivedValue != null && receivedValue.Length > 0)
				{
					response = DnsQueryMessage.ConstructByReceivedValue(receivedValue, 0, receivedValue.Length);
				}
			}
			return response;
		}

		/// <summary>
		/// Given an IP address, returns a DNS query with the fully qualified host name.
		/// </summary>
		/// <param name="host">The IP address.</param>
		/// <returns></returns>
		public DnsQueryMessage ReverseLookup(IPAddress host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			return ReverseLookup(host, null);
		}

		private DnsQueryMessage ReverseLookup(IPAddress host, AsyncOperation asyncOperation)
		{
			StringBuilder request = new StringBuilder(32);
			string ipString = host.ToString();
			string[] tokens = ipString.Split('.');

			if (tokens.Length > 0)
			{
				for (int i = tokens.Length - 1; i >= 0; i--)
				{
					request.Append(tokens[i]);
					request.Append(".");
				}
			}
			request.Append("IN-ADDR.ARPA");

			DnsQueryMessage query = new 
				DnsQueryMessage(request.ToString(), DnsRecordType.PTR, DnsQueryClass.Internet);

			query.OptionCode = DnsOptionCode.Query;
			query.RecursionDesired = true;
			return this.Lookup(query);
		}
		/// <summary>
		/// Given an IP address, returns a DNS query with the fully qualified host name.
		/// </summary>
		/// <param name="ipAddress">The IP address.</param>
		/// <returns></returns>
		public DnsQueryMessage ReverseLookup(string ipAddress)
		{
			// The string is resolved by the system resolver first. Only the first address found is
			// reversed, and null is returned when there is none.
			IPHostEntry he = System.Net.Dns.GetHostEntry(ipAddress);
			IPAddress[] addrs = he.AddressList;
			if (addrs.Length > 0)
				return this.ReverseLookup(addrs[0], null);
			return null;
		}
		
		/// <summary>
		/// Uses a fresh socket per attempt, so a late reply to an earlier server arrives at a
		/// closed port instead of being read here.
		/// </summary>
		private byte[] SendMessage(byte[] sendBytes, string dnsServer)
		{
			using (UdpClient row = new UdpClient())
			{
				row.Client.SetSocketOption(SocketOptionLevel.Socket, 
					SocketOptionName.ReceiveTimeout, 
					this._timeout);
				row.Send(sendBytes, sendBytes.Length, NewIPEndPoint(dnsServer, DnsPort));
				IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				// Blocks until a datagram arrives or the receive timeout passes. A timeout
				// surfaces as a SocketException, which the server loop treats as that server
				// failing.
				return row.Receive(ref remote);
			}
		}

		private byte[] SendMessage(byte[] sendBytes, IPEndPoint dnsEndPoint)
		{
			using (UdpClient row = new UdpClient())
			{
				row.Client.SetSocketOption(SocketOptionLevel.Socket, 
					SocketOptionName.ReceiveTimeout, 
					this._timeout);
				row.Send(sendBytes, sendBytes.Length, dnsEndPoint);
				IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				return row.Receive(ref remote);
			}
		}

		/// <summary>
		/// Accepts a literal address or a host name; for a name, only the first resolved address is
		/// used. If the name resolves to nothing, address stays null and the IPEndPoint constructor
		/// throws.
		/// </summary>
		private static IPEndPoint NewIPEndPoint(string dnsServer, int port)
		{
			IPAddress address = null;
			try
			{
				address = IPAddress.Parse(dnsServer);
			}
			catch (FormatException)
			{
				IPHostEntry he = System.Net.Dns.GetHostEntry(dnsServer);
				if (he.AddressList.Length > 0) address = he.AddressList[0];
			}
			return new IPEndPoint(address, port);
		}

		/// <summary>
		/// Gets the A records via DnsClient.
		/// </summary>
		/// <param name="domainName">The specified domain name.</param>
		/// <returns>
		/// An array contains the match <see cref="ARecord"/>.
		/// If no A record is found, an empty array is returned.
		/// </returns>
		public IDnsResourceRecord[] GetARecords(string domainName)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}
			DnsFunctionHelper his = new DnsFunctionHelper(domainName, DnsRecordType.A, DnsQueryClass.Internet);
			List<IDnsResourceRecord> aRecords = new List<IDnsResourceRecord>();
			DnsQueryMessage query = this.Lookup(new DnsQueryMessage(his));
			if (query != null)
			{
				for (int i = 0; i < query.Answers.Count; i++)
				{
					IDnsResourceRecord o = query.Answers[i];
					// Uses an exact type match, so subclasses of ARecord and all other record
					// types in the answer are left out.
					if (o != null && o.GetType() == typeof(ARecord))
					{
						aRecords.Add(o);
					}
				}
			}
			return aRecords.ToArray();
		}
		/// <summary>
		/// Gets the MX records via DnsClient.
		/// </summary>
		/// <param name="domainName">The specified domain name.</param>
		/// <returns>
		/// An array contains the match <see cref="MXRecord"/>.
		/// If no MX record is found, an empty array is returned.
		/// </returns>
		public MXRecord[] GetMxRecords(string domainName)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}
			DnsFunctionHelper his = new DnsFunctionHelper(domainName, DnsRecordType.MX);
			List<MXRecord> mxRecords = new List<MXRecord>();
			DnsQueryMessage query = this.Lookup(new DnsQueryMessage(his));			
			if (query != null)
			{
				for (int i = 0; i < query.Answers.Count; i++)
				{
					MXRecord answer = query.Answers[i] as MXRecord;
					if (answer != null)
					{
						mxRecords.Add(answer);
					}
				}
				// The authority and additional sections are scanned too, so an MX record appearing
				// in several sections is returned more than once.
				for (int i = 0; i < query.Authorities.Count; i++)
				{
					MXRecord record = query.Authorities[i] as MXRecord;
					if (record != null)
					{
						mxRecords.Add(record);
					}
				}
				for (int i = 0; i < query.AdditionalRecords.Count; i++)
				{
					MXRecord record = query.AdditionalRecords[i] as MXRecord;
					if (record != null)
					{
						mxRecords.Add(record);
					}
				}
			}
			if (mxRecords.Count > 0)
			{
				mxRecords.Sort(new IDnsResourceRecordComparer());
			}
			return mxRecords.ToArray();
		}
		/// <summary>
		/// Looks up the mail server name (in priority order).
		/// </summary>
		/// <param name="mailDomain">The mail domain.</param>
		/// <returns>
		/// An array of mail servers.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><slot>System.ArgumentNullException</slot>mailDomain is null.</exception>
		/// <exception cref="System.ArgumentException"><slot>System.ArgumentException</slot>mailDomain is empty.</exception>
		/// <exception cref="DnsException">
		/// <para>No available Dns servers or no internet connection.</para>
		/// </exception>
		public string[] LookupMailExchange(string mailDomain)
		{
			if (mailDomain == null)
			{
				throw new ArgumentNullException("mailDomain");
			}
			if (mailDomain.Length == 0)
			{
				throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "mailDomain"));
			}
			// An empty server list fails here, before the cache or the system resolver is
			// consulted. Unlike Lookup, this path does not fetch the system's servers.
			if (this.DnsServers.Count == 0)
			{
				throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
			}

			string[] mailExchangeArray = null;
			// The unlocked check skips the lock on a miss. The read is repeated under the lock,
			// which every writer also takes.
			if (dnsTable.Contains(mailDomain))
			{
				lock (dnsTable.SyncRoot)
				{
					if (dnsTable.Contains(mailDomain))
					{
						mailExchangeArray = (string[])dnsTable[mailDomain];
					}
				}
			}
			// A cached empty array counts as a miss and triggers a fresh query.
			if (mailExchangeArray == null || mailExchangeArray.Length == 0)
			{
				// On NT-family systems the system resolver is tried first, and a Win32Exception
				// from it falls back to the UDP query below. Other platforms go straight to UDP.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					try
					{
						mailExchangeArray = DnsFunctionHelperCf.GetMailExchange(mailDomain);
						lock (dnsTable.SyncRoot)
						{
							// Cached even when empty; such an entry is queried again on the next
							// call.
							dnsTable[mailDomain] = mailExchangeArray;
						}
						return mailExchangeArray;
					}
					catch (Win32Exception)
					{						
						mailExchangeArray = null;
					}
				}

				// Uses this instance's servers and Timeout. When no MX records come back, the
				// result is null rather than an empty array, and nothing is cached.
				MXRecord[] records = this.GetMxRecords(mailDomain);
				if (records.Length > 0)
				{
					Array.Sort(records, new IDnsResourceRecordComparer());
					mailExchangeArray = new string[records.Length];
					for (int i = 0; i < records.Length; i++)
					{
						MXRecord record = records[i];
						if (record != null)
						{
							mailExchangeArray[i] = record.ExchangeName;
						}
					}
					lock (dnsTable.SyncRoot)
					{
						dnsTable[mailDomain] = mailExchangeArray;
					}
				}
			}
			return mailExchangeArray;
		}
		/// <summary>
		/// Looks up the mail server name (in priority order).
		/// </summary>
		/// <param name="mailDomain">The mail domain.</param>
		/// <param name="timeout">The time-out value, in milliseconds.</param>
		/// <returns>
		/// An array of mail servers.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><slot>System.ArgumentNullException</slot>mailDomain is null.</exception>
		/// <exception cref="System.ArgumentException"><slot>System.ArgumentException</slot>mailDomain is empty.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">timeout is less than 0.</exception>
		/// <exception cref="DnsException">
		/// <para>No available Dns servers or no internet connection.</para>
		/// </exception>
		public string[] LookupMailExchange(string mailDomain, int timeout)
		{
			if (mailDomain == null)
			{
				throw new ArgumentNullException("mailDomain");
			}
			if (mailDomain.Length == 0)
			{
				throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "mailDomain"));
			}
			if (timeout < 0)
			{
				throw new ArgumentOutOfRangeException("timeout");
			}
			// Changes the instance's Timeout for all later queries, not only this call.
			this.Timeout = timeout;
			return this.LookupMailExchange(mailDomain);
		}
		/// <summary>
		/// Looks up the mail server name (in priority order).
		/// </summary>
		/// <param name="dnsServers">A collection of DNS server IP addresses to be used when component performs queries.</param>
		/// <param name="mailDomain">The mail domain.</param>
		/// <param name="timeout">The time-out value, in milliseconds.</param>
		/// <returns>
		/// An array of mail servers.
		/// </returns>
		/// <exception cref="System.ArgumentNullException"><slot>System.ArgumentNullException</slot>mailDomain is null.</exception>
		/// <exception cref="System.ArgumentException"><slot>System.ArgumentException</slot>mailDomain is empty.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">timeout is less than 0.</exception>
		/// <exception cref="DnsException">
		/// <para>No available Dns servers or no internet connection.</para>
		/// </exception>
		public string[] LookupMailExchange(List<string> dnsServers, string mailDomain, int timeout)
		{
			// A null or empty list falls back to the instance's current servers, and the argument
			// checks then happen in that overload.
			if (dnsServers == null || dnsServers.Count <= 0)
			{
				return LookupMailExchange(mailDomain, timeout);
			}
		
			if (mailDomain == null)
			{
				throw new ArgumentNullException("mailDomain");
			}
			if (mailDomain.Length == 0)
			{
				throw new ArgumentException(string.Format("Parameter '{0}' cannot be empty.", "mailDomain"));
			}
			if (timeout < 0)
			{
				throw new ArgumentOutOfRangeException("timeout");
			}
			// Replaces the instance's server list with the caller's list for all later queries.
			SetDnsServers(dnsServers); 
			this.Timeout = timeout;
			return this.LookupMailExchange(mailDomain);
		}
		
		/// <summary>
		/// These values cross the async invoker as ints and are decoded by OnAsyncMethodCalled, so
		/// this enum and that switch must stay in step.
		/// </summary>
		private enum DnsAsyncMethodID
		{
			lookup,
			reverseLookupHost,
			reverseLookupIP
		}

		/// <summary>
		/// Maps the id back to the matching synchronous method; an unknown id throws
		/// ArgumentException.
		/// </summary>
		static object OnAsyncMethodCalled(object instance, AsyncOperation asyncOperation, int id, params object[] parameters)
		{
			DnsClient self = (DnsClient)instance;
			switch ((DnsAsyncMethodID)id)
			{
				case DnsAsyncMethodID.lookup:
					return self.Lookup((DnsQueryMessage)parameters[0], asyncOperation);
				case DnsAsyncMethodID.reverseLookupHost:
					return self.ReverseLookup((IPAddress)parameters[0], asyncOperation);
				case DnsAsyncMethodID.reverseLookupIP:
					return self.ReverseLookup((string)parameters[0]);
				default:
					throw new System.ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", id, "DnsClient"));
			}
		}

		/// <summary>
		/// Raises the <see cref="LookupCompleted"/> event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
		{
			// Copied to a local so an unsubscribe between the null check and the call cannot leave
			// a null handler.
			ExtendedAsyncCompletedEventHandler<DnsQueryMessage> handler = this.LookupCompleted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="domainName">The domain name to query.</param>
		/// <param name="type">The record type.</param>
		/// <param name="callback">The callback method to be called when querying has finished.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, object userToken)
		{
			return LookupAsync(new DnsQueryMessage(domainName, type), callback, userToken);
		}

		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="domainName">The domain name to query.</param>
		/// <param name="type">The record type.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type, object userToken)
		{
			// With no callback given, completion is reported through the LookupCompleted event.
			return LookupAsync(domainName, type, OnLookupCompleted, userToken);
		}

		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="domainName">The domain name to query.</param>
		/// <param name="type">The record type.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type)
		{
			return LookupAsync(domainName, type, OnLookupCompleted, null);
		}

		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="queryMessage">The query message.</param>
		/// <param name="callback">The callback method to be called when querying has finished.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, object userToken)
		{
			if (queryMessage == null)
			{
				throw new ArgumentNullException("queryMessage");
			}
			if (!queryMessage.HasQueries)
			{
				throw new ArgumentException("No available questions in the query message.");
			}
			// Validation happens before the invoker is called, so bad arguments throw from this
			// call rather than being reported at completion.
			return AsyncMethodInvoker.InvokeMethod<DnsQueryMessage>(this, callback, userToken, OnAsyncMethodCalled, (int)DnsAsyncMethodID.lookup, new object[] { queryMessage });
		}
		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="queryMessage">The query message.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, object userToken)
		{
			return LookupAsync(queryMessage, OnLookupCompleted, userToken);
		}
		/// <summary>
		/// Initiates a DNS query.
		/// </summary>
		/// <param name="queryMessage">The query message.</param>
		public ExtendedAsyncResult<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage)
		{
			return LookupAsync(queryMessage, OnLookupCompleted, null);
		}

		/// <summary>
		/// Raises the <see cref="ReverseLookupCompleted"/> event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnReverseLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
		{
			ExtendedAsyncCompletedEventHandler<DnsQueryMessage> handler = this.ReverseLookupCompleted;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Given an IP address, returns a DNS query asynchronously with the fully qualified host name.
		/// </summary>
		/// <param name="host">The IP address.</param>
		/// <param name="callback">The callback method to be called when querying has finished.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(IPAddress host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, object userToken)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			return AsyncMethodInvoker.InvokeMethod<DnsQueryMessage>(this, callback, userToken, OnAsyncMethodCalled, (int)DnsAsyncMethodID.reverseLookupHost, new object[] { host });
		}

		/// <summary>
		/// Given an IP address, returns a DNS query asynchronously with the fully qualified host name.
		/// </summary>
		/// <param name="host">The IP address.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(IPAddress host, object userToken)
		{
			return ReverseLookupAsync(host, OnReverseLookupCompleted, userToken);
		}
		
		/// <summary>
		/// Given an IP address, returns a DNS query asynchronously with the fully qualified host name.
		/// </summary>
		/// <param name="host">The IP address.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(IPAddress host)
		{
			return ReverseLookupAsync(host, OnReverseLookupCompleted, null);
		}

		/// <summary>
		/// Gets the host name asynchronously.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="callback">The callback method to be called when querying has finished.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(string host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, object userToken)
		{
			return AsyncMethodInvoker.InvokeMethod<DnsQueryMessage>(this, callback, userToken, OnAsyncMethodCalled, (int)DnsAsyncMethodID.reverseLookupIP, new object[] { host });
		}
		/// <summary>
		/// Gets the host name asynchronously.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="userToken">The token to be passed to callback method.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(string host, object userToken)
		{
			return ReverseLookupAsync(host, OnReverseLookupCompleted, userToken);
		}
		/// <summary>
		/// Gets the host name asynchronously.
		/// </summary>
		/// <param name="host">The host.</param>
		public ExtendedAsyncResult<DnsQueryMessage> ReverseLookupAsync(string host)
		{
			return ReverseLookupAsync(host, OnReverseLookupCompleted, null);
		}
	}
}
