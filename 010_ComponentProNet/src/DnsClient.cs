#region Using Directives

using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

#endregion

namespace ComponentPro.Net
{
	#region DnsClient
	#region Docs
	/// <summary>
	/// Performs DNS query operations.
	/// </summary>
	#endregion
	public class DnsClient : LookBusyComponent
	{
		#region Constructors

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class.
		/// </summary>
		#endregion
		public DnsClient()
		{
			ValidateLicense();
		}

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class.
		/// </summary>
		/// <param name="dnsServerAddress">The IPAddress of the DNS server.</param>
		#endregion
		public DnsClient(IPAddress dnsServerAddress) : this(new IPEndPoint(dnsServerAddress, DefaultPort))
		{ }

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsClient"/> class.
		/// </summary>
		/// <param name="dnsServerAddress">The IPEndPoint of the DNS server.</param>
		#endregion
		public DnsClient(IPEndPoint dnsServerAddress)
		{
			ValidateLicense();
			_dnsServer = dnsServerAddress;
		}
		#endregion
        #region Fields
        internal const int DefaultPort = 53;
        private List<string> _dnsServerList;
        private readonly IPEndPoint _dnsServer;

        // Call-backs helpers...
        private bool _invokeFromCurrentThreads;

        private int _timeout = 6000; // The DNS query receive timeout.
        private static readonly Hashtable _mailExchCache = new Hashtable();
        #endregion

        #region Methods

        private static void ValidateLicense()
        {
            ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Netkit");
        }

        #region Docs
        /// <summary>
        /// Gets the list of local Dns Servers.
        /// </summary>
        #endregion
        public static List<String> GetLocalDnsServers()
        {
            // The result holds only IPv4 servers, as strings, with each address once, in adapter
            // order. It is empty when no adapter reports one.
            List<String> serverList = new List<String>();
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                IPAddressCollection dnsServers = adapter.GetIPProperties().DnsAddresses;
                if (dnsServers.Count > 0)
                {
                    foreach (IPAddress dns in dnsServers)
                    {
                        // Non-IPv4 addresses are skipped, since the server strings are later sent
                        // to with port 53 over UdpClient.
                        if (dns.AddressFamily != AddressFamily.InterNetwork) continue;
                        string val = dns.ToString();
                        if (!serverList.Contains(val))
                        {
                            serverList.Add(val);
                        }
                    }
                }
            }
            return serverList;
        }

		#region Docs
		/// <summary>
		/// Performs a Dns query for a specified domain name.
		/// </summary>
		/// <param name="domainName">The domain to lookup.</param>
		/// <param name="type">The DnsRecordType to lookup.</param>
		/// <returns>The DnsQueryMessage object.</returns>
		#endregion
		public DnsQueryMessage Lookup(string domainName, DnsRecordType type)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}

			return Lookup(new DnsQueryMessage(domainName, type));
		}

		#region Docs
		/// <summary>
		/// Performs a Dns query.
		/// </summary>
		/// <param name="queryMessage">The DnsQueryMessage object.</param>
		/// <returns>A DnsQueryMessage object.</returns>
		#endregion
		public DnsQueryMessage Lookup(DnsQueryMessage queryMessage)
		{
			if (queryMessage == null)
			{
				throw new System.ArgumentNullException("queryMessage");
			}

			if (!queryMessage.HasQueries)
			{
				throw new System.ArgumentException("No available questions in the query message.");
			}

            return LookupInternal(queryMessage, null);
        }

        private DnsQueryMessage LookupInternal(DnsQueryMessage queryMessage, AsyncOperation asyncOp)
        {
            // Without a fixed endpoint, an empty or unset server list is filled from the device's
            // IPv4 DNS servers on first use. If there are none, the lookup fails before anything is sent.
            if (_dnsServer == null && (_dnsServerList == null || _dnsServerList.Count == 0))
            {
                _dnsServerList = GetLocalDnsServers();
                if (_dnsServerList.Count == 0)
                {
                    throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
                }
            }

            // Request message block...
            byte[] sendBuffer = queryMessage.ToBytes();
            DnsQueryMessage ret = null;

            // Without a fixed endpoint, the listed servers are tried in order. The first non-empty
            // reply wins and later servers are not contacted.
            if (_dnsServer == null)
            {
                Exception execption = null;
                for (int i = 0; i < _dnsServerList.Count; i++)
                {
                    string serverAddr = _dnsServerList[i];
                    try
                    {
                        byte[] receiveBuff = SendAndReceive(sendBuffer, serverAddr);
                        if ((receiveBuff != null) && (receiveBuff.Length > 0))
                        {
                            ret = DnsQueryMessage.Parse(receiveBuff, 0, receiveBuff.Length);
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the first failure is kept and rethrown, so the caller sees why the
                        // preferred server failed rather than the last one.
                        if (execption == null)
                        {
                            execption = e;
                        }
                    }
                }
                // If every server was silent without throwing, a generic no-servers error is
                // raised instead of returning null.
                if (ret == null)
                {
                    if (execption != null)
                    {
                        throw execption;
                    }

                    throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
                }
            }
            else
            {
                // With a fixed endpoint there is no fallback. An empty reply leaves ret null, and
                // null is returned.
                byte[] receiveBuff = SendAndReceive(sendBuffer, _dnsServer);
                if ((receiveBuff != null) && (receiveBuff.Length > 0))
                {
                    ret = DnsQueryMessage.Parse(receiveBuff, 0, receiveBuff.Length);
                }
            }

            return ret;
        }

		#region Docs
		/// <summary>
		/// Performs a reverse nslookup for an address.
		/// </summary>
		/// <param name="host">The address to reverse lookup.</param>
		/// <returns>The DnsQueryMessage object.</returns>
		#endregion
		public DnsQueryMessage ReverseLookup(IPAddress host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
            return ReverseLookupInternal(host, null);
		}

        private DnsQueryMessage ReverseLookupInternal(IPAddress host, AsyncOperation asyncOp)
        {
            StringBuilder sb = new StringBuilder(16 * 2);

            if (host.AddressFamily == AddressFamily.InterNetworkV6)
            {
                byte[] bytes = host.GetAddressBytes();
                for (int i = bytes.Length - 1; i >= 0; i--)
                {
                    sb.Append((bytes[i] & 0x0F).ToString("x"));
                    sb.Append(".");
                    sb.Append(((bytes[i] >> 4) & 0x0F).ToString("x"));
                    sb.Append(".");
                }
                sb.Append("IP6.ARPA");
            }
            else
            {
                string[] tokens = host.ToString().Split('.');

                if (tokens.Length != 0)
                {
                    for (int i = tokens.Length - 1; i >= 0; i--)
                    {
                        sb.Append(tokens[i]);
                        sb.Append(".");
                    }
                }
                sb.Append("IN-ADDR.ARPA");
            }
            DnsQueryMessage queryMessage = new DnsQueryMessage(sb.ToString(), DnsRecordType.PTR, DnsQueryClass.Internet);

            queryMessage.OptionCode = DnsOptionCode.Query;
            queryMessage.RecursionDesired = true;
            return Lookup(queryMessage);
        }

		#region Docs
		/// <summary>
		/// Performs a reverse nslookup for an address.
		/// </summary>
		/// <param name="ipAddress">The IP address to reverse lookup.</param>
		/// <returns>The DnsQueryMessage object.</returns>
		#endregion
		public DnsQueryMessage ReverseLookup(string ipAddress)
		{
			// The string may be a host name. It is resolved first, and only the first address is
			// reverse-looked-up. Null is returned when nothing resolves.
			IPAddress[] addresses = Dns.GetHostAddresses(ipAddress);
			if (addresses.Length != 0)
			{
				return ReverseLookupInternal(addresses[0], null);
			}
			return null;
		}

		#region Private Methods
		/// <summary>
		/// Opens a new socket per query, so no state is shared between servers and the socket is
		/// closed on every exit path.
		/// </summary>
		private byte[] SendAndReceive(byte[] sendBuff, string serverAddress)
		{
			using (var client = new UdpClient())
			{
				// setting the timeout.
				client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, _timeout);

				// send the request packet.
				IPEndPoint server = CreateEndPoint(serverAddress, DefaultPort);
				client.Send(sendBuff, sendBuff.Length, server);

				// start listen...
				return ReceiveResponse(client, server, sendBuff);
			}
		}

		private byte[] ReceiveResponse(UdpClient client, IPEndPoint server, byte[] sendBuff)
		{
			// The timeout covers the whole wait, not each datagram, so stray packets cannot extend
			// it.
			int start = Environment.TickCount;
			while (true)
			{
				// A timeout of 0 or less skips the deadline, leaving the socket's receive timeout
				// as it was set, so Receive can block without limit.
				if (_timeout > 0)
				{
					// unchecked keeps the elapsed time correct when TickCount wraps past
					// int.MaxValue. For example, with _timeout 6000 and 2500 ms elapsed, the next
					// Receive waits at most 3500 ms.
					int remaining = _timeout - unchecked(Environment.TickCount - start);
					if (remaining <= 0)
					{
						throw new SocketException((int)SocketError.TimedOut);
					}
					client.Client.ReceiveTimeout = remaining;
				}

				var endPoint = new IPEndPoint(IPAddress.Any, 0);
				// When the socket timeout expires, Receive throws a SocketException. That
				// exception ends the loop and reaches the caller.
				byte[] data = client.Receive(ref endPoint);
				// Only a datagram from the queried address and port whose first two bytes equal
				// the request ID is accepted. Anything else is dropped, and the loop waits again
				// within the remaining time.
				if (data != null && data.Length >= 2 && sendBuff.Length >= 2
					&& endPoint.Address.Equals(server.Address) && endPoint.Port == server.Port
					&& data[0] == sendBuff[0] && data[1] == sendBuff[1])
				{
					return data;
				}
			}
		}

		private byte[] SendAndReceive(byte[] sendBuff, IPEndPoint dnsServer)
		{
			using (var client = new UdpClient())
			{
				// setting the timeout.
				client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, _timeout);

				// send the request packet.
				client.Send(sendBuff, sendBuff.Length, dnsServer);

				// start listen...
				return ReceiveResponse(client, dnsServer, sendBuff);
			}
		}

		/// <summary>
		/// Accepts either a literal IP or a host name. A name resolves to its first address. If the
		/// name resolves to nothing, address stays null.
		/// </summary>
		private static IPEndPoint CreateEndPoint(string serverAddress, int serverPort)
		{
			IPAddress address = null;
			try
			{
				address = IPAddress.Parse(serverAddress);
			}
			catch (FormatException)
			{
				// maybe designated instead a domain name.
				var hostEntry = Dns.GetHostEntry(serverAddress); // resolves to IP address
				if (hostEntry.AddressList.Length != 0)
				{
					address = hostEntry.AddressList[0];
				}
			}

			return new IPEndPoint(address, serverPort);
		}
		#endregion

        #region Docs
        /// <summary>
        /// Get the Arecords of a specified domain name.
        /// </summary>
        /// <param name="domainName">A domain name.</param>
        /// <returns>An IDnsResourceRecord array of ARecord objects.</returns>
        #endregion
        public IDnsResourceRecord[] GetARecords(string domainName)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            var dnsQuestion = new Question(domainName, DnsRecordType.A, DnsQueryClass.Internet);
            var list = new List<IDnsResourceRecord>();
            DnsQueryMessage queryMessage = Lookup(new DnsQueryMessage(dnsQuestion));

            if (queryMessage != null)
            {
                for (int i = 0; i < queryMessage.Answers.Count; i++)
                {
                    IDnsResourceRecord rr = queryMessage.Answers[i];
                    // Only the exact ARecord type is kept. Subclasses and other record types in
                    // the answer section are dropped.
                    if (rr != null && rr.GetType() == typeof(ARecord))
                    {
                        list.Add(rr);
                    }
                }
            }
            return list.ToArray();
        }

		#region Docs
		/// <summary>
		/// Get the MX (Mail exchange) query results for a specified domain name.
		/// </summary>
		/// <param name="domainName">The mail domain name.</param>
		/// <returns>A MXRecord array.</returns>
		#endregion
		public MXRecord[] GetMxRecords(string domainName)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}
			// The records are collected from all three sections, because some servers put MX
			// records in authority or additional. The results are then ordered by
			// MXPreferenceComparer.
			var dnsQuestion = new Question(domainName, DnsRecordType.MX);
			var list = new List<MXRecord>();
			DnsQueryMessage queryMessage = Lookup(new DnsQueryMessage(dnsQuestion));
			if (queryMessage != null)
			{
				for (int i = 0; i < queryMessage.Answers.Count; i++)
				{
					MXRecord record = queryMessage.Answers[i] as MXRecord;
					if (record != null)
					{
						list.Add(record);
					}
				}
				for (int i = 0; i < queryMessage.Authorities.Count; i++)
				{
					MXRecord record = queryMessage.Authorities[i] as MXRecord;
					if (record != null)
					{
						list.Add(record);
					}
				}
				for (int i = 0; i < queryMessage.AdditionalRecords.Count; i++)
				{
					MXRecord record = queryMessage.AdditionalRecords[i] as MXRecord;
					if (record != null)
					{
						list.Add(record);
					}
				}
			}

			if (list.Count > 0)
			{
				list.Sort(new MXPreferenceComparer());
			}
			return list.ToArray();
		}

		#region Docs
		/// <summary>
		/// Looks up the mail exchange servers for a specified mail domain.
		/// </summary>
		/// <param name="mailDomain">The mail domain.</param>
		/// <returns>An array of mail exchange servers for a specified mail domain.</returns>
		#endregion
		public string[] LookupMailExchange(string mailDomain)
		{
			if (mailDomain == null)
			{
				throw new ArgumentNullException("mailDomain");
			}

			if (mailDomain.Length == 0)
			{
				throw new System.ArgumentException($"Parameter '{"mailDomain"}' cannot be empty.");
			}

			// Without a fixed endpoint, DnsServers creates an empty list when none exists, so this
			// throws unless servers were set or a prior lookup filled the list.
			if (_dnsServer == null && DnsServers.Count == 0)
			{
				throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
			}
			string[] mxList = null;

			// The cache is static and shared by all instances. The key is the domain string
			// exactly as given, so different spellings of the same domain get separate entries.
			if (_mailExchCache.Contains(mailDomain))
			{
				// The check is repeated under the lock because another thread may change the entry
				// between the two checks.
				lock (_mailExchCache.SyncRoot)
				{
					if (_mailExchCache.Contains(mailDomain))
					{
						mxList = (string[])_mailExchCache[mailDomain];
					}
				}
			}

			// An empty cached array counts as a miss and triggers a fresh lookup.
			if (mxList == null || mxList.Length == 0)
			{
				// On Windows NT the native resolver is tried first, and its result is cached and
				// returned. Only a Win32Exception falls through to the UDP query.
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					try
					{
						mxList = NativeDnsApi.GetServerNames(mailDomain);

						lock (_mailExchCache.SyncRoot)
						{
							_mailExchCache[mailDomain] = mxList;
						}

						return mxList;
					}
					catch (Win32Exception)
					{
						mxList = null;
					}
				}

				MXRecord[] mxRecs = GetMxRecords(mailDomain);

				// With no MX records, the method returns without caching: the result is null, or
				// the empty array found in the cache.
				if (mxRecs.Length == 0)
				{
					return mxList;
				}

				// Sorted by MXPreferenceComparer so the returned host names follow its order.
				Array.Sort(mxRecs, new MXPreferenceComparer());

				mxList = new string[mxRecs.Length];

				for (int i = 0; i < mxRecs.Length; i++)
				{
					MXRecord record = mxRecs[i];
					if (record != null)
					{
						mxList[i] = record.ExchangeName;
					}
				}

				lock (_mailExchCache.SyncRoot)
				{
					_mailExchCache[mailDomain] = mxList;
				}
			}

			return mxList;
		}

		#region Docs
		/// <summary>
		/// Looks up the mail exchange servers for a specified mail domain.
		/// </summary>
		/// <param name="mailDomain">The mail domain.</param>
		/// <param name="timeout">The query timeout in milliseconds.</param>
		/// <returns>An array of mail exchange servers for a specified mail domain.</returns>
		#endregion
		public string[] LookupMailExchange(string mailDomain, int timeout)
		{
			if (mailDomain == null)
			{
				throw new ArgumentNullException("mailDomain");
			}

			if (mailDomain.Length == 0)
			{
				throw new System.ArgumentException($"Parameter '{"mailDomain"}' cannot be empty.");
			}

			if (timeout < 0)
			{
				throw new ArgumentOutOfRangeException("timeout");
			}

			// The timeout is stored on the instance and stays in effect for later lookups. A value
			// of 0 means the receive has no deadline.
			Timeout = timeout;

			return LookupMailExchange(mailDomain);
		}

		#region Docs
		/// <summary>
		/// Looks up the mail exchange servers for a specified mail domain.
		/// </summary>
		/// <param name="dnsServers">The Dns servers to use in query.</param>
		/// <param name="mailDomain">The mail domain.</param>
		/// <param name="timeout">The query timeout in milliseconds.</param>
		/// <returns>An array of mail exchange servers for a specified mail domain.</returns>
		#endregion
		public string[] LookupMailExchange(List<string> dnsServers, string mailDomain, int timeout)
		{
			// A null or empty server list falls back to the instance's current servers.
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
				throw new System.ArgumentException($"Parameter '{"mailDomain"}' cannot be empty.");
			}

			if (timeout < 0)
			{
				throw new ArgumentOutOfRangeException("timeout");
			}

			// The caller's list becomes the instance's server list for this and all later lookups.
			SetDnsServers(dnsServers);

			Timeout = timeout;

			return LookupMailExchange(mailDomain);
		}

		#endregion

		#region ComponentModel

		// Identifies the async operations that LookBusyComponentStartupRoutine can run.
		private enum DnsClientAsyncOperationIDNumber
		{
			Lookup,
			ReverseLookup,
			ReverseLookupByString
		}

		// This delegate contains the application logic for the async LookBusyComponent.
		private static object LookBusyComponentStartupRoutine(object component, AsyncOperation asyncOp,
			int operationIDNumber, params object[] methodParams)
		{
            var dnsClient = (DnsClient)component;
			switch ((DnsClientAsyncOperationIDNumber)operationIDNumber)
			{
                case DnsClientAsyncOperationIDNumber.Lookup:
                    return dnsClient.LookupInternal((DnsQueryMessage)methodParams[0], asyncOp);

                case DnsClientAsyncOperationIDNumber.ReverseLookup:
                    return dnsClient.ReverseLookupInternal((IPAddress)methodParams[0], asyncOp);

                case DnsClientAsyncOperationIDNumber.ReverseLookupByString:
                    return dnsClient.ReverseLookup((string)methodParams[0]);

                default:
                    // Only the three IDs in DnsClientAsyncOperationIDNumber are valid.
                    throw new System.ArgumentException($"Unexpected async method id: {operationIDNumber} of {"DnsClient"}.");
			}
		}

		#region Properties

		/// <summary>
		/// Get or set the value specifies whether the thread that issued the async request be used to invoke completing event.<br/>
		/// If true, the thread that issued the async request will be used to invoke completing event;<br/>
		/// Otherwise a free thread from threads pool will be used to invoke the event and waits for completing event invoked completely or not.<br/>
		/// The default value is false.
		/// </summary>
        public bool InvokeFromCurrentThreads
		{
			get { return _invokeFromCurrentThreads; }
			set { _invokeFromCurrentThreads = value; }
		}

		/// <summary>
		/// Event occurs when an asynchronous lookup completes.
		/// </summary>
		[Description("Occurs when an asynchronous DNS lookup operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> LookupCompleted;

		/// <summary>
		/// Raises the <see cref="LookupCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{TResult}"/> that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
		{
			LookupCompleted?.Invoke(sender, e);
		}

		/// <summary>Begins an asynchronous look.</summary>
		/// <returns>To be added.</returns>
		/// <param name="domainName">To be added.</param>
		/// <param name="type">To be added.</param>
		/// <param name="callback">The method to invoke when the asynchronous lookup completes.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type,
			ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, object userToken = null)
		{
			return LookupAsync(new DnsQueryMessage(domainName, type), callback, userToken);
		}

		/// <summary>Begins an asynchronous look.</summary>
		/// <returns>To be added.</returns>
		/// <param name="domainName">To be added.</param>
		/// <param name="type">To be added.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type, object userToken = null)
		{
			return LookupAsync(domainName,
				type, OnLookupCompleted, userToken);
		}

		/// <summary>Begins an asynchronous look.</summary>
		/// <returns>To be added.</returns>
		/// <param name="queryMessage">To be added.</param>
		/// <param name="callback">The method to invoke when the asynchronous lookup completes.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback,
			object userToken = null)
		{
			if (queryMessage == null)
			{
				throw new ArgumentNullException("queryMessage");
			}

			if (!queryMessage.HasQueries)
			{
				throw new System.ArgumentException("No available questions in the query message.");
			}

			// The question check runs before RunAsync, so argument errors are thrown to the caller
			// instead of arriving through the completion callback.
			// A null callback, as in LookupAsync(name, type, null), raises the completed event.
			return AsyncHelper.RunAsync<DnsQueryMessage>(this, callback ?? OnLookupCompleted, userToken, LookBusyComponentStartupRoutine,
				(int)DnsClientAsyncOperationIDNumber.Lookup, new object[] { queryMessage });
		}

		/// <summary>Begins an asynchronous look.</summary>
		/// <returns>To be added.</returns>
		/// <param name="queryMessage">To be added.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, object userToken = null)
		{
			return LookupAsync(queryMessage, OnLookupCompleted, userToken);
		}

		/// <summary>
		/// Event occurs when an asynchronous reverse lookup completes.
		/// </summary>
		[Description("Occurs when an asynchronous host address reverse lookup operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> ReverseLookupCompleted;

		/// <summary>
		/// Raises the <see cref="ReverseLookupCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{DnsQueryMessage}"/> that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReverseLookupCompleted(object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
		{
			ReverseLookupCompleted?.Invoke(sender, e);
		}

		/// <summary>Begins an asynchronous reverse lookup.</summary>
		/// <returns>To be added.</returns>
		/// <param name="host">To be added.</param>
		/// <param name="callback">The method to invoke when the asynchronous lookup completes.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> ReverseLookupAsync(IPAddress host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback,
			object userToken = null)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			// A null callback, as in ReverseLookupAsync(host, null), raises the completed event.
			return AsyncHelper.RunAsync<DnsQueryMessage>(this, callback ?? OnReverseLookupCompleted, userToken, LookBusyComponentStartupRoutine,
				(int)DnsClientAsyncOperationIDNumber.ReverseLookup, new object[] { host });
		}

		/// <summary>Begins an asynchronous reverse lookup.</summary>
		/// <returns>To be added.</returns>
		/// <param name="host">To be added.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> ReverseLookupAsync(IPAddress host, object userToken = null)
		{
			return ReverseLookupAsync(host, OnReverseLookupCompleted,
				userToken);
		}

		/// <summary>Begins an asynchronous reverse lookup.</summary>
		/// <returns>To be added.</returns>
		/// <param name="host">To be added.</param>
		/// <param name="callback">The method to invoke when the asynchronous lookup completes.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> ReverseLookupAsync(string host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback,
			object userToken = null)
		{
			// No null or empty check happens here. A bad host string fails inside the async
			// operation.
			// A null callback, as in ReverseLookupAsync(host, null), raises the completed event.
			return AsyncHelper.RunAsync<DnsQueryMessage>(this, callback ?? OnReverseLookupCompleted, userToken, LookBusyComponentStartupRoutine,
				(int)DnsClientAsyncOperationIDNumber.ReverseLookupByString, new object[] { host });
		}

		/// <summary>Begins an asynchronous reverse lookup.</summary>
		/// <returns>To be added.</returns>
		/// <param name="host">To be added.</param>
		/// <param name="userToken">To be added.</param>
		public Task<DnsQueryMessage> ReverseLookupAsync(string host, object userToken = null)
		{
			return ReverseLookupAsync(host,
				OnReverseLookupCompleted, userToken);
		}

		#endregion

		#region Properties
		#region DnsServers
		#region Docs
		/// <summary>
		/// A list which contains all the Dns servers will be used when lookups.
		/// </summary>
		#endregion
		public List<String> DnsServers
		{
			get
			{
				// Created on first read so callers can add servers directly to the returned list.
				if (_dnsServerList == null)
				{
					_dnsServerList = new List<String>();
				}
				return _dnsServerList;
			}
		}

		#region Docs
		/// <summary>
		/// Setter method for <see cref="DnsServers"/> property.
		/// </summary>
		#endregion
		internal void SetDnsServers(List<String> value) { _dnsServerList = value; }
		#endregion

		#region Timeout
		#region Docs
		/// <summary>
		/// Get or set the time out value in milliseconds when receive DNS response.
		/// </summary>
		#endregion
		[Description("Specifies the receive timeout.")]
		[Category("Behavior")]
		[DefaultValue(6000)]
		public int Timeout
		{
			get { return _timeout; }
			set { _timeout = value; }
		}
		#endregion
		#endregion
		#endregion
	}

	#endregion

	#region Exceptions
	#region DnsException

	#region Docs
	/// <summary>
	/// The exception that is thrown when an error occurs while querying Dns.
	/// </summary>
	#endregion
	public class DnsException : Exception
	{
		private DnsExceptionStatus _status;

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		#endregion
		public DnsException()
			: this(DnsExceptionStatus.GeneralFailure)
		{ }

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		/// <param name="status">The DnsExceptionStatus.</param>
		/// <param name="parameters">The parameters to format the exception message.</param>
		#endregion
		public DnsException(DnsExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters))
		{
			_status = status;
		}

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		#endregion
		public DnsException(string message)
			: base(message)
		{ }

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		#endregion
		public DnsException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsException"/> class.
		/// </summary>
		/// <param name="innerException">The inner exception.</param>
		/// <param name="status">The DnsExceptionStatus.</param>
		/// <param name="parameters">The parameters to format the exception message.</param>
		#endregion
		public DnsException(Exception innerException, DnsExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters), innerException)
		{
			_status = status;
		}

		/// <summary>
		/// None of these texts has a placeholder, so parameters are ignored. An unknown status
		/// reports its numeric value instead.
		/// </summary>
		private static string GetMessage(DnsExceptionStatus status, params object[] parameters)
		{
			switch (status)
			{
				case DnsExceptionStatus.MsgBufferError:
					return string.Format(null, "Unexpected violent reading message buffer.", parameters);
				case DnsExceptionStatus.NoAvailableDnsServers:
					return string.Format(null, "No available Dns servers or no internet connection.", parameters);
				case DnsExceptionStatus.GeneralFailure:
					return string.Format(null, "General failure.", parameters);
				case DnsExceptionStatus.AsyncError:
					return string.Format(null, "An asynchronous error occurred.", parameters);
			}
			return string.Format(null, "Unrecognized Exception Status ('{0}').", (int)status);
		}

		/// <summary>
		/// Gets or sets the DnsExceptionStatus.
		/// </summary>
		public DnsExceptionStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}
	}
	#endregion
	#endregion
}
