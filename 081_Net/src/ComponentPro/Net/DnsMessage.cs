using System;

namespace ComponentPro.Net {
	/// <summary>
	/// Specifies the Domain Name System (DNS) query type.
	/// </summary>
	public enum DnsMessageType {
		/// <summary>
		/// Specifies that a DNS query is sent to a remote DNS server.
		/// </summary>
		Query=0,
		/// <summary>
		/// Specifies that a DNS response is read from a remote DNS server.
		/// </summary>
		Response=1,
	}

	/// <summary>
	/// Specifies the type of DNS query to perform.
	/// </summary>
	public enum DnsOptionCode {
		/// <summary>
		/// a standard query
		/// </summary>
		Query=0,
		/// <summary>
		/// an inverse query
		/// </summary>
		IQuery=1,
		/// <summary>
		/// a server status request
		/// </summary>
		ServerStatus=2,
		/// <summary>
		/// a zone change notification
		/// </summary>
		Notify=4,
		/// <summary>
		/// a dynamic update
		/// </summary>
		Update=5,
	}
	/// <summary>
	/// Specifies Domain Name System (DNS) category classes of host information.
	/// </summary>
	public enum DnsQueryClass {
		/// <summary>
		/// the Internet
		/// </summary>
		Internet=1,
		/// <summary>
		/// the CSNET class (Obsolete - used only for examples in some obsolete RFCs)
		/// </summary>
		Csnet=2,
		/// <summary>
		/// the CHAOS class
		/// </summary>
		Chaos=3,
		/// <summary>
		/// the Hesiod class
		/// </summary>
		Hesiod=4,
	}

	/// <summary>
	/// Provide user the DNS record types.
	/// </summary>
	public enum DnsRecordType {
		/// <summary>
		/// a host address
		/// </summary>
		A=1,
		/// <summary>
		/// an authoritative name server
		/// </summary>
		NS=2,
		/// <summary>
		/// a mail destination (Obsolete - use MX)
		/// </summary>
		MD=3,
		/// <summary>
		/// a mail forwarder (Obsolete - use MX)
		/// </summary>
		MF=4,
		/// <summary>
		/// the canonical name for an alias
		/// </summary>
		CNAME=5,
		/// <summary>
		/// marks the start of a zone of authority
		/// </summary>
		SOA=6,
		/// <summary>
		/// a mailbox domain name (EXPERIMENTAL)
		/// </summary>
		MB=7,
		/// <summary>
		/// a mail group member (EXPERIMENTAL)
		/// </summary>
		MG=8,
		/// <summary>
		/// 	a mail rename domain name (EXPERIMENTAL)
		/// </summary>
		MR=9,
		/// <summary>
		/// a null RR (EXPERIMENTAL)
		/// </summary>
		NULL=10,
		/// <summary>
		/// a well known service description
		/// </summary>
		WKS=11,
		/// <summary>
		/// a domain name pointer
		/// </summary>
		PTR=12,
		/// <summary>
		/// host information
		/// </summary>
		HINFO=13,
		/// <summary>
		/// mailbox or mail list information
		/// </summary>
		MINFO=14,
		/// <summary>
		/// mail extension
		/// </summary>
		MX=15,
		/// <summary>
		/// 	text strings
		/// </summary>
		TXT=16,
		/// <summary>
		/// for Responsible Person [RFC1183]
		/// </summary>
		RP=17,
		/// <summary>
		/// for AFS Data Base location [RFC1183]
		/// </summary>
		AFSDB=18,
		/// <summary>
		/// for X.25 PSDN address [RFC1183]
		/// </summary>
		X25=19,
		/// <summary>
		/// for ISDN address [RFC1183]
		/// </summary>
		ISDN=20,
		/// <summary>
		/// for Route Through [RFC1183]
		/// </summary>
		RT=21,
		/// <summary>
		/// for NSAP address, NSAP style A record [RFC1706]
		/// </summary>
		NSAP=22,
		/// <summary>
		/// for domain name pointer, NSAP style [RFC1706]
		/// </summary>
		NSAPPTR=23,
		/// <summary>
		/// for security signature [RFC2065][RFC2535]
		/// </summary>
		SIG=24,
		/// <summary>
		/// for security key [RFC2065][RFC2535]
		/// </summary>
		KEY=25,
		/// <summary>
		/// for X.400 mail mapping information [RFC2163]
		/// </summary>
		PX=26,
		/// <summary>
		/// Geographical Position
		/// </summary>
		GPOS=27,
		/// <summary>
		/// IP6 Address
		/// </summary>
		AAAA=28,
		/// <summary>
		/// 	Location Information
		/// </summary>
		LOC=29,
		/// <summary>
		/// Next Domain (OBSOLETE) [RFC2535]
		/// </summary>
		NXT=30,
		/// <summary>
		/// Services location
		/// </summary>
		SRV=33,
		/// <summary>
		/// IPv6 address (A6)
		/// </summary>
		A6=38,
		/// <summary>
		/// A request for all records
		/// </summary>
		ALL=255,
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown=9999,

	}

	/// <summary>
	/// Specifies Domain Name System (DNS) response code definition.
	/// </summary>
	public enum DnsResponseCode {
		/// <summary>
		/// No error condition
		/// </summary>
		Ready = 0,
		/// <summary>
		/// Format error - The name server was unable to interpret the query.
		/// </summary>
		FormatError = 1,
		/// <summary>
		/// Server failure-The name server was unable to process this query due to a problem with the name server.
		/// </summary>
		ServerFailure = 2,
		/// <summary>
		/// Name Error-Meaningful only for responses from an authoritative name server, this code signifies that the
		///domain name referenced in the query does not exist.
		/// </summary>
		NameError = 3,
		/// <summary>
		/// Not Implemented-The name server does not support the requested kind of query.
		/// </summary>
		NotImplemented = 4,
		/// <summary>
		/// Refused,The name server refuses to perform the specified operation for policy reasons.
		///     For example, a name server may not wish to provide the information to the particular requester, or a name server may not wish to perform a particular operation (e.g., zone transfer) for particular data.
		/// </summary>
		Refused = 5,
		/// <summary>
		/// Unexpected name
		/// </summary>
		UnexpectedName = 6,
		/// <summary>
		/// Unexpected RRset
		/// </summary>
		UnexpectedRecordSet = 7,
		/// <summary>
		/// RRset not found
		/// </summary>
		RecordSetNotFound = 8,
		/// <summary>
		/// Server not Authoritative for zone
        /// </summary>
        ServerNotAuthoritativeForZone = 9,
        /// <summary>
        /// Name not contained in zone
        /// </summary>
        NameNotContainedInZone = 10,
        /// <summary>
        /// Bad signature.
        /// </summary>
        BadSignature = 16,
        /// <summary>
        /// Bad key.
        /// </summary>
        BadKey = 17,
        /// <summary>
        /// Bad timestamp.
        /// </summary>
        BadTimestamp = 18,
        /// <summary>
        /// Bad mode.
        /// </summary>
        BadMode = 19,
        /// <summary>
        /// Bad name.
        /// </summary>
        BadName = 20,
        /// <summary>
        /// Bad algorithm.
        /// </summary>
        BadAlg = 21,
        /// <summary>
        /// Bad truncation.
        /// </summary>
        BadTruncation = 22,
	}


    /// <summary>
    /// Represents a DNS resource.
    /// </summary>
	public interface IDnsResourceRecord {
		/// <summary>
		/// Returns the QClass of the response.
		/// </summary>
		DnsQueryClass Class{get;}

		/// <summary>
		/// Returns the raw data part of the resource.
		/// </summary>
		byte[] RawData{get;}

		/// <summary>
		/// Returns the name of the response.
		/// </summary>
		string Name{get;}
	
		/// <summary>
		/// Returns the TTL of the response.
		/// </summary>
		int TTL{get;}


		/// <summary>
		/// Returns the type of the response.
		/// </summary>
		DnsRecordType Type{get;}

		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		/// <returns>A string representation of the object.</returns>
		string ToString();
	}
}
