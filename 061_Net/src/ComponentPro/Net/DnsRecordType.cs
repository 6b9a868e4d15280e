namespace ComponentPro.Net
{
	/// <summary>
	/// Values from this class are the possible record types that can be queried.
	/// </summary>
	public enum DnsRecordType : int
    {
		/// <summary>
		/// Host address record.
		/// </summary>
		A = 1,
		/// <summary>
		/// Name server record.
		/// </summary>
		NS = 2,
		/// <summary>
		/// Mail name server record (obsolete).
		/// </summary>
		MD = 3,
		/// <summary>
		/// Mail forwarder record (obsolete).
		/// </summary>
		MF = 4,
		/// <summary>
		/// Canonical name record.
		/// </summary>
		CNAME = 5,
		/// <summary>
		/// Start of authority record.
		/// </summary>
		SOA = 6,
		/// <summary>
		/// Mailbox record.
		/// </summary>
		MB = 7,
		/// <summary>
		/// Mail group member record (experimental).
		/// </summary>
		MG = 8,
		/// <summary>
		/// Mail rename record (experimental).
		/// </summary>
		MR = 9,
		/// <summary>
		/// Null record.
		/// </summary>
		NULL = 10,
		/// <summary>
		/// Well known services record.
		/// </summary>
		WKS = 11,
		/// <summary>
		/// Pointer record.
		/// </summary>
		PTR = 12,
		/// <summary>
		/// Host information record.
		/// </summary>
		HINFO = 13,
		/// <summary>
		/// Mailbox or mail list information record.
		/// </summary>
		MINFO = 14,
		/// <summary>
		/// Mail eXchange record.
		/// </summary>
		MX = 15,
		/// <summary>
		/// Text record.
		/// </summary>
		TXT = 16,
		/// <summary>
		/// Responsible person record.
		/// </summary>
		RP = 17,
		/// <summary>
		/// AFS Database record.
		/// </summary>
		AFSDB = 18,
		/// <summary>
		/// X.25 record.
		/// </summary>
		X25 = 19,
		/// <summary>
		/// ISDN record.
		/// </summary>
		ISDN = 20,
		/// <summary>
		/// Route through record.
		/// </summary>
		RT = 21,
		/// <summary>
		/// Network service access point record.
		/// </summary>
		NSAP = 22,
		/// <summary>
		/// NSAP pointer record.
		/// </summary>
		NSAPPTR = 23,
		/// <summary>
		/// Signature record.
		/// </summary>
		SIG = 24,
		/// <summary>
		/// Key record.
		/// </summary>
		KEY = 25,
		/// <summary>
		/// X.400 mail mapping record.
		/// </summary>
		PX = 26,
		/// <summary>
		/// Geographical position record.
		/// </summary>
		GPOS = 27,
		/// <summary>
		/// AAAA record.
		/// </summary>
		AAAA = 28,
		/// <summary>
		/// Location record.
		/// </summary>
		LOC = 29,
		/// <summary>
		/// Nxt record.
		/// </summary>
		NXT = 30,
		/// <summary>
		/// Server selection record.
		/// </summary>
		SRV = 33,
		/// <summary>
		/// A6 record.
		/// </summary>
		A6 = 38,
		/// <summary>
		/// Meta record specifying all record.
		/// </summary>
		ALL = 255,
		/// <summary>
		/// Unknown record.
		/// </summary>
		Unknown = 9999
	}

}
