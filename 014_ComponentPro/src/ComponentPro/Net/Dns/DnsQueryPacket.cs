namespace ComponentPro.Net.Dns
{
	using System;
	using ComponentPro;
	using ComponentPro.Net;
	using ComponentPro.Net.Dns;
	using System.Collections.Generic;
	using System.Collections;
	using System.Net.NetworkInformation;
	using System.Net;
	using System.Net.Sockets;
	/// <summary>
	/// Provides functionality to perform DNS queries against DNS servers.
	/// </summary>
	/// <remarks>
	/// <para><b>DnsQueryPacket</b> allows to perform DNS queries against an explicitly specified DNS server or a list of DNS servers
	/// specified by IP Addresses or host names. It can automatically discover DNS servers configured for the network adapters
	/// on the system and perform DNS queries against them. DNS query is performed against the first available DNS server and the 
	/// result is returned. If the DNS server that was available fails to respond, DnsQueryPacket attempts to perform DNS query 
	/// against the next available DNS server. <b>DnsQueryPacket</b> raises an exception only if it fails to resolve the DNS 
	/// query using any of the available DNS servers.</para>
	/// <para>When a list of DNS servers is available, <b>DnsQueryPacket</b> can distribute DNS requests
	/// across these servers in a randomized fashion instead of using them sequentially.</para>
	/// </remarks>
	/// <seealso cref="MailExchangeRecord"/>
	internal class DnsQueryPacket
	{
		/// <summary>
		/// Port on which DNS servers listen for UDP queries.
		/// </summary>
		internal const int DnsServerPort = 53;

		DnsMessage _ResponsePacket;

		/// <summary>
		/// Defines whether multiple DNS servers are used randomly (true) or sequentially (false).
		/// </summary>
		public bool UseRandomizedDNSQuery;

		int _Timeout;
		// exposing only the IPAddress version of the dns server is probably ok
		// but for now I'll expose the IPEndPoint version to give complete control.
		/// <summary>
		/// Creates a new instance of DnsQueryPacket.
		/// </summary>
		public DnsQueryPacket()
		{
			_Timeout = 6000;
		}

		/// <summary>
		/// Initializes a new instance of the <b>DnsQueryPacket</b> class with the specified Dns server IP Address.
		/// </summary>
		/// <param name="dnsServerIP">IP Address of the DNS server.</param>
		public DnsQueryPacket(IPAddress dnsServerIP) : this(new IPEndPoint(dnsServerIP, DnsServerPort))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <b>DnsQueryPacket</b> class with a specified dns 
		/// </summary>
		/// <param name="remoteEP">DNS server identified by IP Address and port.</param>
		public DnsQueryPacket(IPEndPoint remoteEP)
		{
			_Timeout = 6000;
			_DNSServerEP = remoteEP;
		}

		/// <summary>
		/// Gets the list of DNS servers configured for the network adapters of the machine.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// DNS Servers are returned even if the network interface status is Down. If the network is unplugged, the 
		/// list of the DNS servers is returned and no exceptions are raised.
		/// </remarks>
		/// <exception cref="NetworkInformationException">Information about the network interface could not be obtained.</exception>
		public static List<string> GetDnsServers()
		{
			List<string> dnsServers = new List<string>();

			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
			{
				IPInterfaceProperties properties = adapter.GetIPProperties();
				IPAddressCollection dnServerIPAddresses = properties.DnsAddresses;
				if (dnServerIPAddresses.Count > 0)
				{
					foreach (IPAddress address in dnServerIPAddresses)
					{
						// get ipv4 addresses
						if (address.AddressFamily != AddressFamily.InterNetwork)
							continue;
						string NAMESERVER = address.ToString();
						if (!dnsServers.Contains(NAMESERVER))
							dnsServers.Add(NAMESERVER);
					}
				}
			}

			return dnsServers;
		}

		/// <summary>
		/// This method performs DNS query with default query class (Internet) for the specified domain , for the specified type of records.
		/// </summary>
		/// <param name="domainName">Domain name for which records are to be queried.</param>
		/// <param name="recordType">The type of record requested</param>
		/// <remarks>
		/// The query class is Internet (IN).
		/// </remarks>
		public bool PerformDnsQuery(string domainName, DnsRecordType recordType)
		{
			if (domainName == null)
				throw new ArgumentNullException("domainName");
			return PerformDnsQuery(new DnsMessage(domainName, recordType));
		}

		/// <summary>
		/// This method performs DNS query with the provided DNS query message.
		/// </summary>
		/// <param name="queryMessage">DnsMessage instance containing parameters for the DNS query.</param>
		/// <returns>True if answer records were received from the DNS server.</returns>
		/// <remarks>
		/// Properties of the DnsMessage instance supplied as the parameter are used to
		/// query the DNS server.  Typically, questions, authoritative, recursion and opcode 
		/// properties are the most important properties.
		/// </remarks>
		/// <seealso cref="DnsMessage"/>
		public bool PerformDnsQuery(DnsMessage queryMessage)
		{
			if (queryMessage == null)
				throw new ArgumentNullException("queryMessage");
			if (!queryMessage.HasQuestions)
				throw new ArgumentException("No AvailableQuestions");

			if ((_DNSServers == null) || (_DNSServers.Count == 0))
			{
				_DNSServers = GetDnsServers();
				if (_DNSServers.Count == 0)
					throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
			}

			byte[] request = queryMessage.ToArray();

			// query any one of the DNS servers
			if (_DNSServerEP == null)
			{
				// currentServerIndex is -1 because we change it before using it
				int currentServerIndex = -1;

				// create Random number generator
				Random rand = new Random(System.Environment.TickCount);
				bool[] dnsSelected = new bool[_DNSServers.Count];

				int dnsServersCount = 0;

				// exception thrown while performing query
				Exception cachedException = null;

				// true once any DNS server has answered without an error code
				bool responseReceived = false;

				// repeat until successfully query from a DNS servers OR
				// repeat until all the DNS Servers are exhausted
				while (dnsServersCount < _DNSServers.Count)
				{
					if (UseRandomizedDNSQuery)
					{
						// pick a random index
						currentServerIndex = rand.Next(_DNSServers.Count);
					}
					else
					{
						currentServerIndex++;
					}

					// try to use this server if it has not been used yet
					if (!dnsSelected[currentServerIndex])
					{
						// mark dnsServers[index] as used
						dnsSelected[currentServerIndex] = true;

						// increment dnsServerCount as we use new DNS server for a new query
						dnsServersCount++;

						string server = _DNSServers[currentServerIndex].ToString();
						// query the server (but don't throw exception in case of error)
						// this prevents "unknown exception error" or "offline" servers from
						// affecting the resolution.
						// actual exception is thrown if all the servers fail to assist the query
						try
						{
							byte[] packetFromServer = QueryDnsServer(request, server);

							if (packetFromServer != null && packetFromServer.Length > 0)
							{

								// parse response obtained from this DNS server
								_ResponsePacket = DnsMessage.Parse(packetFromServer, 0, packetFromServer.Length);
								if (_ResponsePacket.ResponseCode == DnsResponseCode.NoError)
									responseReceived = true;

								// break out of the loop if query was successful
								if (_ResponsePacket.HasRecord)
									return true;
							}
						}
						catch (Exception ex)
						{
							if (cachedException == null)
							{
								cachedException = ex;
							}
						}
					} // end if( !dnsSelected[currentServerIndex] )
				} // end while

				// a server answered that the name exists, but has no records of the requested type
				if (responseReceived)
					return false;

				if (cachedException != null)
				{
					throw cachedException;
				}

				// if we reached here, it means some problem connecting to DNS servers
				throw new DnsException(DnsExceptionStatus.UnableToConnectToDnsServers);
			}
			else // if( _DNSServerEP == null )
			{
				// query a single DNS servers

				byte[] packetFromServer = QueryDnsServer(request, _DNSServerEP);

				if (packetFromServer != null && packetFromServer.Length > 0)
				{
					// parse response from the DNS server
					_ResponsePacket = DnsMessage.Parse(packetFromServer, 0, packetFromServer.Length);

					// check if query was successful and return that as status
					if (_ResponsePacket.HasRecord)
						return true;
				}
				// return false (ie. query was not successful)
				return false;
			} // end if( _DNSServerEP == null )
		}


		private byte[] QueryDnsServer(byte[] message, string server)
		{
			using (TimeoutUdpClient sender = new TimeoutUdpClient())
			{
				sender.SetReceiveTimeout(_Timeout);
				sender.Send(message, message.Length, GetEndPoint(server, DnsServerPort));
				IPEndPoint remotePoint = new IPEndPoint(IPAddress.Any, 0);
				return sender.Receive(ref remotePoint);
			}
		}
		private byte[] QueryDnsServer(byte[] message, IPEndPoint dnsServerIpEndPoint)
		{
			using (TimeoutUdpClient sender = new TimeoutUdpClient())
			{
				sender.SetReceiveTimeout(_Timeout);
				sender.Send(message, message.Length, dnsServerIpEndPoint);
				IPEndPoint remotePoint = new IPEndPoint(IPAddress.Any, 0);
				return sender.Receive(ref remotePoint);
			}
		}

		private static IPEndPoint GetEndPoint(string server, int port)
		{
			// A server given as "address:port" (or "[v6 address]:port") is asked on that port.
			int colon = server.LastIndexOf(':');
			if (colon > 0 && (server.IndexOf(':') == colon || server[colon - 1] == ']'))
			{
				port = int.Parse(server.Substring(colon + 1), System.Globalization.CultureInfo.InvariantCulture);
				server = server.Substring(0, colon).Trim('[', ']');
			}
			IPAddress targetIP = null;
			try
			{
				targetIP = IPAddress.Parse(server);
			}
			// parsing failed since server is a host name 
			// not an IP Address
			catch (FormatException)
			{
				IPHostEntry entry = System.Net.Dns.GetHostEntry(server);
				if (entry.AddressList.Length > 0)
				{
					targetIP = entry.AddressList[0];
				}
			}
			return new IPEndPoint(targetIP, port);
		}


		/// <summary>
		/// Gets array of mail exchange (MX) records for the specified domain name by querying DNS.
		/// </summary>
		/// <param name="domainName">Domain name for which mail exchange records are returned.</param>
		/// <returns>List of MailExchangeRecord specifying mail server IP Address and preference value.</returns>
		/// <remarks>Mail Exchange records are returned sorted; an empty array is returned if none were found.</remarks>
		public MailExchangeRecord[] GetMailExchangeRecords(string domainName)
		{
			if (domainName == null)
				throw new ArgumentNullException("domainName");

			DnsQuestion question = new DnsQuestion(domainName, DnsRecordType.MX);
			List<MailExchangeRecord> mxRecords = new List<MailExchangeRecord>();

			if (PerformDnsQuery(new DnsMessage(question)))
			{
				foreach (c_DF record in ResponsePacket.AnswerRecords)
				{
					MailExchangeRecord mxRecord = record as MailExchangeRecord;
					if (mxRecord != null)
					{
						mxRecords.Add(mxRecord);
					}
				}
				foreach (c_DF record in ResponsePacket.AuthorityRecords)
				{
					MailExchangeRecord mxRecord = record as MailExchangeRecord;
					if (mxRecord != null)
					{
						mxRecords.Add(mxRecord);
					}
				}
				foreach (c_DF record in ResponsePacket.AdditionalRecords)
				{
					MailExchangeRecord mxRecord = record as MailExchangeRecord;
					if (mxRecord != null)
					{
						mxRecords.Add(mxRecord);
					}
				}
			}
			if (mxRecords.Count > 0)
			{
				// sort these records
				mxRecords.Sort(new ComponentPro.Net.MailExchangeRecordComparer());
			}
			return mxRecords.ToArray();
		}

		/// <value>
		/// <para>Gets the list of DNS servers as IP Address. An empty list is created if none is set.</para>
		/// </value>
		/// <remarks>
		/// <para><b>DnsQueryPacket</b> tries the servers in this list sequentially or randomly (based on the configuration) 
		/// until a server responds to the DNS Query. Incase of failure on one DNS server 
		/// the query is performed against the 
		/// next available DNS server in this list.</para>
		/// </remarks>
		public List<string> DnsServers
		{
			get
			{
				if (_DNSServers == null)
				{
					_DNSServers = new List<string>();
				}
				return _DNSServers;
			}
		}


		/// <value>
		/// List of DNS Servers configured on the machine.
		/// </value>
		/// <remarks>
		/// List of DNS servers is a merge of list of the DNS servers configured on the network adapters.
		/// </remarks>
		private List<string> _DNSServers;

		internal void SetDnsServers(List<string> dnsServers)
		{
			_DNSServers = dnsServers;
		}

		internal void SetDnsServers(ICollection dnsServers)
		{
			_DNSServers = new List<string>();
			foreach (string dnsServer in dnsServers)
			{
				_DNSServers.Add(dnsServer);
			}
		}


		/// <value>
		/// Response to the last DNS query.
		/// </value>
		public DnsMessage ResponsePacket
		{
			get { return _ResponsePacket; }
		}

		private readonly IPEndPoint _DNSServerEP;

		/// <value>
		/// Gets or sets the time in milliseconds to wait for a response from a DNS server.
		/// </value>
		public int Timeout
		{
			get { return _Timeout; }
			set { _Timeout = value; }
		}
	} // end of the class
} // end of namespace
