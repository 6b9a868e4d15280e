namespace ComponentPro.Net
{
	/// <summary>
	/// An enumeration of Dns response codes.
	/// </summary>
	public enum DnsResponseCode
	{
		/// <summary>
		/// Ready response
		/// </summary>
		Ready = 0,
		/// <summary>
		/// format error response
		/// </summary>
		FormatError = 1,
		/// <summary>
		/// Server failure response
		/// </summary>
		ServerFailure = 2,
		/// <summary>
		/// Name error response.
		/// </summary>
		NameError = 3,
		/// <summary>
		/// Not implemented response.
		/// </summary>
		NotImplemented = 4,
		/// <summary>
		/// Refused response.
		/// </summary>
		Refused = 5,
		/// <summary>
		/// Unexpected name error response.
		/// </summary>
		UnexpectedName = 6,
		/// <summary>
		/// Unexpected record set error response.
		/// </summary>
		UnexpectedRecordSet = 7,
		/// <summary>
		/// Record set not found response.
		/// </summary>
		RecordSetNotFound = 8,
		/// <summary>
		/// The server is not authoritative for the zone response.
		/// </summary>
		ServerNotAuthoritativeForZone = 9,
		/// <summary>
		/// Name not contained in the specified zone response.
		/// </summary>
		NameNotContainedInZone = 10,
		/// <summary>
		/// Bad signature response.
		/// </summary>
		BadSignature = 16,
		/// <summary>
		/// Bad key response.
		/// </summary>
		BadKey = 17,
		/// <summary>
		/// Bad timestamp response.
		/// </summary>
		BadTimestamp = 18,
		/// <summary>
		/// Bad mode response.
		/// </summary>
		BadMode = 19,
		/// <summary>
		/// Bad name response.
		/// </summary>
		BadName = 20,
		/// <summary>
		/// Bad associated algorithm response.
		/// </summary>
		BadAlg = 21,
		/// <summary>
		/// Bad truncation response.
		/// </summary>
		BadTruncation = 22
	}

}
