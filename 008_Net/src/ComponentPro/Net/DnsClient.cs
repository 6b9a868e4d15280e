using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
    /// <summary>
    /// Implements the DNS client.
    /// </summary>
    /// <remarks>
    /// Use this class to look up IP addresses and other information about a host from a DNS server, and reverse lookup host information from an IP address. 
    /// Lookups are by default sent to DNS server which returned by localhost, unless you assign <see cref="DnsClient.DnsServers"/> with other DNS server addresses.
    /// </remarks>
    public class DnsClient : c_DM
    {
        /// <summary>
        /// Specifies the port of DNS server.
        /// </summary>
        internal const int DNS_PORT = 53;

        private List<String> dnsServers;
        private readonly IPEndPoint dnsServerAddress;
        private bool invokeFromCurrentThreads;
        private ExtendedAsyncCompletedEventHandler<DnsQueryMessage> lookupCompleted;
        private ExtendedAsyncCompletedEventHandler<DnsQueryMessage> reverseLookupCompleted;
        private int timeout = 6000;

        private static readonly Hashtable CachedMailExchange = new Hashtable();

        private enum AsyncMethod
        {
            Lookup = 0,
            ReverseLookupAddress = 1,
            ReverseLookupHost = 2,
        }

        private static void VerifyLicense()
        {
            ComponentPro.Licensing.Common.LicenseManager.c_K5("ComponentPro.Netkit");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsClient"/> class.
        /// </summary>
        public DnsClient()
        {
            VerifyLicense();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsClient"/> class with specified DNS server address.
        /// </summary>
        /// <param name="dnsServerAddress">The address of DNS server.</param>
        public DnsClient(IPAddress dnsServerAddress)
            : this(new IPEndPoint(dnsServerAddress, DNS_PORT))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsClient"/> class with specified DNS server address.
        /// </summary>
        /// <param name="dnsServerAddress">The address of DNS server. If null, asks for available DNS server from local operation system.</param>
        public DnsClient(IPEndPoint dnsServerAddress)
        {
            VerifyLicense();
            this.dnsServerAddress = dnsServerAddress;
        }

        /// <summary>
        /// Whether invokes delegates (e.g. <see cref="DnsClient.LookupCompleted" />) from current threads when executing <see cref="DnsClient.LookupAsync"/>
        /// </summary>
        public bool InvokeFromCurrentThreads
        {
            get
            {
                return invokeFromCurrentThreads;
            }
            set
            {
                invokeFromCurrentThreads = value;
            }
        }

        /// <summary>
        /// Gets local DNS server addresses.
        /// </summary>
        public static List<string> GetLocalDnsServers()
        {
            List<string> localDnsServers = new List<string>();
            NetworkInterface[] devices = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface device in devices)
            {
                IPInterfaceProperties prop = device.GetIPProperties();
                IPAddressCollection dnsAddresses = prop.DnsAddresses;
                if (dnsAddresses.Count > 0)
                {
                    foreach (IPAddress dns in dnsAddresses)
                    {
                        if (dns.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string dnsAddress = dns.ToString();
                            if (!localDnsServers.Contains(dnsAddress))
                            {
                                localDnsServers.Add(dnsAddress);
                            }
                        }
                    }
                }
            }
            return localDnsServers;
        }

        /// <summary>
        /// Looks up specified host from appropriate name servers.
        /// </summary>
        /// <param name="domainName">The name of host (generally a domain name) to lookup.</param>
        /// <param name="type">The <see cref="DnsRecordType">record type</see> you want to lookup.</param>
        /// <returns>A <see cref="DnsQueryMessage"/> instance contains lookup result, or null if not found anything.</returns>
        public DnsQueryMessage Lookup(string domainName, DnsRecordType type)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            return Lookup(new DnsQueryMessage(domainName, type));
        }

        /// <summary>
        /// Looks up specified host from appropriate name servers.
        /// </summary>
        /// <param name="queryMessage">The query message to send.</param>
        /// <returns>A <see cref="DnsQueryMessage"/> instance contains lookup result, or null if not found anything.</returns>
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
            return this.LookupCore(queryMessage, null);
        }

        private DnsQueryMessage LookupCore(DnsQueryMessage queryMessage, AsyncOperation operation)
        {
            byte[] requestPackage;

            if (dnsServers == null || dnsServers.Count == 0)
            {
                dnsServers = GetLocalDnsServers();
                if (dnsServers.Count == 0)
                {
                    throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
                }
            }

            //create raw package
            requestPackage = queryMessage.c_OFH();

            //get server response
            DnsQueryMessage result = null;
            if (dnsServerAddress == null)
            {
                Exception lastEx = null;
                for (int i = 0; i < dnsServers.Count; i++)
                {
                    string server = dnsServers[i];
                    try
                    {
                        byte[] buffer = GetResponse(requestPackage, server);

                        //decode
                        if (buffer != null && buffer.Length > 0)
                        {
                            result = DnsQueryMessage.c_QFH(buffer, 0, buffer.Length);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (lastEx == null)
                        {
                            lastEx = ex;
                        }
                    }
                }
                if (result == null)
                {
                    //no response
                    if (lastEx != null)
                    {
                        throw lastEx;
                    }
                    else
                    {
                        throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
                    }
                }
            }
            else
            {
                byte[] buffer = GetResponse(requestPackage, dnsServerAddress);

                //decode
                if (buffer != null && buffer.Length > 0)
                {
                    result = DnsQueryMessage.c_QFH(buffer, 0, buffer.Length);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the host name of specified IP address.
        /// </summary>
        /// <param name="host">The IP address to lookup</param>
        /// <returns>A <see cref="DnsQueryMessage"/> instance contains lookup result, or null if not found anything.</returns>
        public DnsQueryMessage ReverseLookup(IPAddress host)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }
            return this.ReverseLookupCore(host, null);
        }

        private DnsQueryMessage ReverseLookupCore(IPAddress address, AsyncOperation operation)
        {
            StringBuilder builder = new StringBuilder(32);

            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                byte[] bytes = address.GetAddressBytes();
                for (int i = bytes.Length - 1; i >= 0; i--)
                {
                    builder.Append((bytes[i] & 0x0F).ToString("x"));
                    builder.Append(".");
                    builder.Append(((bytes[i] >> 4) & 0x0F).ToString("x"));
                    builder.Append(".");
                }
                builder.Append("IP6.ARPA");
            }
            else
            {
                string[] tmp = address.ToString().Split('.');
                if (tmp.Length > 0)
                {
                    for (int i = tmp.Length - 1; i >= 0; i--)
                    {
                        builder.Append(tmp[i]);
                        builder.Append(".");
                    }
                }
                builder.Append("IN-ADDR.ARPA");
            }
            DnsQueryMessage query = new DnsQueryMessage(builder.ToString(), DnsRecordType.PTR, DnsQueryClass.Internet);

            query.OptionCode = DnsOptionCode.Query;

            query.RecursionDesired = true;

            return Lookup(query);
        }

        /// <summary>
        /// Looks up the host name of specified IP address.
        /// </summary>
        /// <param name="ipAddress">The IP address to lookup, expressed in a string. It should be a text-like address such as "203.0.113.23".</param>
        /// <returns>A <see cref="DnsQueryMessage"/> instance contains lookup result, or null if the address could not be resolved.</returns>
        /// <exception cref="SocketException">An error is encountered while resolving the host name.</exception>
        public DnsQueryMessage ReverseLookup(string ipAddress)
        {
            IPAddress[] a = System.Net.Dns.GetHostAddresses(ipAddress);
            if (a.Length > 0)
            {
                return this.ReverseLookupCore(a[0], null);
            }
            return null;
        }

        #region Network methods

        private byte[] GetResponse(byte[] requestPackage, string server)
        {
            using (UdpClient client = new UdpClient())
            {
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Timeout);

                // Sends the request to the name server
                client.Send(requestPackage, requestPackage.Length, CreateEndPoint(server, DNS_PORT));

                // Wait for the response
                IPEndPoint responseEndPoint = new IPEndPoint(IPAddress.Any, 0);
                return client.Receive(ref responseEndPoint);
            }
        }

        private byte[] GetResponse(byte[] requestPackage, IPEndPoint serverEndPoint)
        {
            using (UdpClient client = new UdpClient())
            {
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, Timeout);

                // Sends the request to the name server
                client.Send(requestPackage, requestPackage.Length, serverEndPoint);

                // Wait for the response
                IPEndPoint responseEndPoint = new IPEndPoint(IPAddress.Any, 0);
                return client.Receive(ref responseEndPoint);
            }
        }

        #endregion

        #region Record queries

        private static IPEndPoint CreateEndPoint(string server, int port)
        {
            IPAddress address = null;
            try
            {
                address = IPAddress.Parse(server);
            }
            catch (FormatException)
            {
                IPHostEntry ipe = System.Net.Dns.GetHostEntry(server);
                if (ipe.AddressList.Length > 0)
                {
                    address = ipe.AddressList[0];
                }
            }
            return new IPEndPoint(address, port);
        }


        /// <summary>
        /// Queries IPV4 address(A query) of a host specified by domain name.
        /// </summary>
        /// <param name="domainName">The domain name of a host to query.</param>
        /// <returns><see cref="IDnsResourceRecord"/> object array of A record. If no result, returns empty array.</returns>
        public IDnsResourceRecord[] GetARecords(string domainName)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            c_TFH question = new c_TFH(domainName, DnsRecordType.A, DnsQueryClass.Internet);
            List<IDnsResourceRecord> records = new List<IDnsResourceRecord>();
            DnsQueryMessage msg = Lookup(new DnsQueryMessage(question));
            if (msg != null)
                for (int i = 0; i < msg.Answers.Count; i++)
                {
                    IDnsResourceRecord r = msg.Answers[i];
                    if (r != null && r.GetType() == typeof(ARecord))
                    {
                        records.Add(r as IDnsResourceRecord);
                    }
                }
            return (records.ToArray());
        }

        /// <summary>
        /// Queries mail exchange addresses(MX query) of a domain specified by domain name.
        /// </summary>
        /// <param name="domainName">The domain name of a host to query.</param>
        /// <returns><see cref="MXRecord"/> object array sorted by priority. If no result, returns empty array.</returns>
        public MXRecord[] GetMxRecords(string domainName)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            c_TFH question = new c_TFH(domainName, DnsRecordType.MX);
            List<MXRecord> records = new List<MXRecord>();
            DnsQueryMessage msg = Lookup(new DnsQueryMessage(question));
            if (msg != null)
            {
                for (int i = 0; i < msg.Answers.Count; i++)
                {
                    MXRecord r = msg.Answers[i] as MXRecord;
                    if (r != null)
                    {
                        records.Add(r);
                    }
                }
                for (int i = 0; i < msg.Authorities.Count; i++)
                {
                    MXRecord r = msg.Authorities[i] as MXRecord;
                    if (r != null)
                    {
                        records.Add(r);
                    }
                }
                for (int i = 0; i < msg.AdditionalRecords.Count; i++)
                {
                    MXRecord r = msg.AdditionalRecords[i] as MXRecord;
                    if (r != null)
                    {
                        records.Add(r);
                    }
                }
            }
            if (records.Count > 0)
            {
                records.Sort(new c_UFH());
            }
            return (records.ToArray());
        }
        #endregion

        #region MX Queries

        /// <summary>
        /// Query MX Record.
        /// </summary>
        /// <param name="mailDomain">The mail domain.</param>
        /// <returns>Mail exchange address string array.</returns>
        /// <exception cref="SocketException">Error is encountered while resolving host name</exception>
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
            if (DnsServers.Count == 0 && GetLocalDnsServers().Count == 0)
            {
                throw new DnsException(DnsExceptionStatus.NoAvailableDnsServers);
            }
            string[] records = null;
            //check cache
            if (CachedMailExchange.Contains(mailDomain))
            {
                lock (CachedMailExchange.SyncRoot)
                {
                    if (CachedMailExchange.Contains(mailDomain))
                    {
                        records = (string[])CachedMailExchange[mailDomain];
                    }
                }
            }
            if (records == null || records.Length == 0)
            {
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    try
                    {
                        records = c_VFH.c_WFH(mailDomain);
                        lock (CachedMailExchange.SyncRoot)
                        {
                            CachedMailExchange[mailDomain] = records;
                        }
                        return records;
                    }
                    catch (Win32Exception)
                    {
                        records = null;
                    }
                }

                MXRecord[] mx = GetMxRecords(mailDomain);
                if (mx.Length > 0)
                {
                    Array.Sort(mx, new c_UFH());

                    records = new string[mx.Length];
                    for (int i = 0; i < mx.Length; i++)
                    {
                        MXRecord mxRecord = mx[i];
                        if (mxRecord != null)
                        {
                            records[i] = mxRecord.ExchangeName;
                        }
                    }
                    //cache
                    lock (CachedMailExchange.SyncRoot)
                    {
                        CachedMailExchange[mailDomain] = records;
                    }
                    return records;
                }
            }
            return records;
        }

        /// <summary>
        /// Query MX Record.
        /// </summary>
        /// <param name="mailDomain">The mail domain.</param>
        /// <param name="timeout">The time-out interval, in milliseconds.</param>
        /// <returns>Mail exchange address string array.</returns>
        /// <exception cref="SocketException">Error is encountered while resolving host name</exception>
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
            Timeout = timeout;
            return LookupMailExchange(mailDomain);
        }

        /// <summary>
        /// Query MX Record.
        /// </summary>
        /// <param name="dnsServers">The DNS servers to use.</param>
        /// <param name="mailDomain">The mail domain.</param>
        /// <param name="timeout">The time-out interval, in milliseconds.</param>
        /// <returns>Mail exchange address string array.</returns>
        /// <exception cref="SocketException">Error is encountered while resolving host name</exception>
        public string[] LookupMailExchange(List<string> dnsServers, string mailDomain, int timeout)
        {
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

            SetDnsServers(dnsServers);

            Timeout = timeout;
            return LookupMailExchange(mailDomain);
        }
        #endregion

        private static object ExecuteAsyncMethod(Object state, AsyncOperation operation, int methodId, params object[] parameter)
        {
            DnsClient dnsClient = (DnsClient)state;
            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.Lookup: return dnsClient.LookupCore((DnsQueryMessage)parameter[0], operation);
                case AsyncMethod.ReverseLookupAddress: return dnsClient.ReverseLookupCore((IPAddress)parameter[0], operation);
                case AsyncMethod.ReverseLookupHost: return dnsClient.ReverseLookup((String)parameter[0]);
                default: throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "DnsClient"));
            }
        }

        #region LookupAsync+OnLookupCompleted

        /// <summary>
        /// Occurs when an asynchronous DNS lookup operation completes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous DNS lookup operation completes.")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> LookupCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> current = lookupCompleted;
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> original;
                do
                {
                    original = current;
                    ExtendedAsyncCompletedEventHandler<DnsQueryMessage> combined = (ExtendedAsyncCompletedEventHandler<DnsQueryMessage>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref lookupCompleted, combined, original);
                } while (current != original);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> current = lookupCompleted;
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> original;
                do
                {
                    original = current;
                    ExtendedAsyncCompletedEventHandler<DnsQueryMessage> removed = (ExtendedAsyncCompletedEventHandler<DnsQueryMessage>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref lookupCompleted, removed, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// Raises the <see cref="LookupCompleted" /> event.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected virtual void OnLookupCompleted(Object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<DnsQueryMessage> handler = lookupCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 异步查询域名记录。
        /// </summary>
        /// <param name="domainName">要查询的域名。</param>
        /// <param name="type">查询类型，可组合使用。</param>
        /// <param name="callback">查询结束后，由异步回调方法接收结果。</param>
        /// <param name="userToken">一个用户定义的对象，将传递给回调函数</param>
        public Task<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, Object userToken = null)
        {
            return LookupAsync(new DnsQueryMessage(domainName, type), callback, userToken);
        }

        /// <summary>
        /// 异步查询域名记录。
        /// </summary>
        /// <param name="domainName">要查询的域名。</param>
        /// <param name="type">查询类型，可组合使用。</param>
        /// <param name="userToken">一个用户定义的对象，将传递给回调函数</param>
        public Task<DnsQueryMessage> LookupAsync(string domainName, DnsRecordType type, Object userToken = null)
        {
            return LookupAsync(domainName, type, OnLookupCompleted, userToken);
        }

        /// <summary>
        /// 异步查询域名记录。
        /// </summary>
        /// <param name="queryMessage">DNS查询消息</param>
        /// <param name="callback">查询结束后，由异步回调方法接收结果。</param>
        /// <param name="userToken">一个用户定义的对象，将传递给回调函数</param>
        public Task<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, Object userToken = null)
        {
            if (queryMessage == null)
            {
                throw new ArgumentNullException("queryMessage");
            }
            if (!queryMessage.HasQueries)
            {
                throw new ArgumentException("No available questions in the query message.");
            }

            return c_EM.c_HM<DnsQueryMessage>(this, callback, userToken, new c_QYH(ExecuteAsyncMethod), (int)AsyncMethod.Lookup, new object[] { queryMessage });
        }

        /// <summary>
        /// 异步查询域名记录。
        /// </summary>
        /// <param name="queryMessage">DNS查询消息</param>
        /// <param name="userToken">一个用户定义的对象，将传递给回调函数</param>
        public Task<DnsQueryMessage> LookupAsync(DnsQueryMessage queryMessage, Object userToken = null)
        {
            return LookupAsync(queryMessage, OnLookupCompleted, userToken);
        }

        #endregion

        #region ReverseLookupAsync+OnReverseLookupCompleted

        /// <summary>
        /// Occurs when an asynchronous host address reverse lookup operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous host address reverse lookup operation completes.")]
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<DnsQueryMessage> ReverseLookupCompleted
        {
            add
            {
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> current = reverseLookupCompleted;
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> original;
                do
                {
                    original = current;
                    ExtendedAsyncCompletedEventHandler<DnsQueryMessage> combined = (ExtendedAsyncCompletedEventHandler<DnsQueryMessage>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref reverseLookupCompleted, combined, original);
                } while (current != original);
            }
            remove
            {
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> current = reverseLookupCompleted;
                ExtendedAsyncCompletedEventHandler<DnsQueryMessage> original;
                do
                {
                    original = current;
                    ExtendedAsyncCompletedEventHandler<DnsQueryMessage> removed = (ExtendedAsyncCompletedEventHandler<DnsQueryMessage>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref reverseLookupCompleted, removed, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// Raises the <see cref="ReverseLookupCompleted" /> event.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        protected virtual void OnReverseLookupCompleted(Object sender, ExtendedAsyncCompletedEventArgs<DnsQueryMessage> e)
        {
            ExtendedAsyncCompletedEventHandler<DnsQueryMessage> handler = reverseLookupCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Reverse lookup host information from an IP address.
        /// </summary>
        /// <param name="host">
        /// The IP Address of the host to reverse resolve.
        /// </param>
        /// <param name="callback">
        /// The method to invoke when the asynchronous operation is finished.
        /// </param>
        /// <param name="userToken">
        /// A unique Object passed to the callback(<see cref="ReverseLookupCompleted"/>) delegate.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="host"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public Task<DnsQueryMessage> ReverseLookupAsync(IPAddress host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, Object userToken = null)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }

            return c_EM.c_HM<DnsQueryMessage>(this, callback, userToken, new c_QYH(ExecuteAsyncMethod), (int)AsyncMethod.ReverseLookupAddress, new object[] { host });
        }

        /// <summary>
        /// Reverse lookup host information from an IP address.
        /// </summary>
        /// <param name="host">
        /// The IP Address of the host to reverse resolve.
        /// </param>
        /// <param name="userToken">
        /// A unique Object passed to the callback(<see cref="ReverseLookupCompleted"/>) delegate.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="host"/> is a null reference (Nothing in Visual Basic).
        /// </exception>
        public Task<DnsQueryMessage> ReverseLookupAsync(IPAddress host, Object userToken = null)
        {
            return ReverseLookupAsync(host, OnReverseLookupCompleted, userToken);
        }

        /// <summary>
        /// Reverse lookup host information from an IP address.
        /// </summary>
        /// <param name="host">
        /// The IP Address of the host to reverse resolve.
        /// </param>
        /// <param name="callback">
        /// The method to invoke when the asynchronous operation is finished.
        /// </param>
        /// <param name="userToken">
        /// A unique Object passed to the callback(<see cref="ReverseLookupCompleted"/>) delegate.
        /// </param>
        public Task<DnsQueryMessage> ReverseLookupAsync(string host, ExtendedAsyncCompletedEventHandler<DnsQueryMessage> callback, Object userToken = null)
        {//do not need to perform invalid args check
            return c_EM.c_HM<DnsQueryMessage>(this, callback, userToken, new c_QYH(ExecuteAsyncMethod), (int)AsyncMethod.ReverseLookupHost, new object[] { host });
        }

        /// <summary>
        /// Reverse lookup host information from an IP address.
        /// </summary>
        /// <param name="host">
        /// The IP Address of the host to reverse resolve.
        /// </param>
        /// <param name="userToken">
        /// A unique Object passed to the callback(<see cref="ReverseLookupCompleted"/>) delegate.
        /// </param>
        public Task<DnsQueryMessage> ReverseLookupAsync(string host, Object userToken = null)
        {
            return ReverseLookupAsync(host, OnReverseLookupCompleted, userToken);
        }

        #endregion

        /// <summary>
        /// Gets available DNS server addresses.
        /// </summary>
        public List<string> DnsServers
        {
            get
            {
                if (dnsServers == null)
                {
                    dnsServers = new List<string>();
                }
                return dnsServers;
            }
        }
        internal void SetDnsServers(List<string> dnsServers)
        {
            this.dnsServers = dnsServers;
        }
        /// <summary>
        /// Gets and sets the number of milliseconds a receive call waits for the DNS server response.
        /// </summary>
        [DefaultValue(6000)]
        [Category("Behavior"), Description("Specifies the receive timeout.")]
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }
    }
}
