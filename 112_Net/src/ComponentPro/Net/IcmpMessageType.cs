namespace ComponentPro.Net {
	/// <summary>
	/// Specifies the types of ICMP messages.
	/// </summary>
	public enum IcmpMessageType {
		/// <summary>
		/// Echo Reply message.
		/// </summary>
		EchoReply = 0,

		/// <summary>
		/// Destination Unreachable message.
		/// </summary>
		DestinationUnreachable = 3,

		/// <summary>
		/// Source Quench message.
		/// </summary>
		SourceQuench = 4,

		/// <summary>
		/// Redirect message.
		/// </summary>
		Redirect = 5,

		/// <summary>
		/// Echo message.
		/// </summary>
		Echo = 8,

		/// <summary>
		/// Time Exceeded message.
		/// </summary>
		TimeExceeded = 11,

		/// <summary>
		/// Parameter Problem message.
		/// </summary>
		ParameterProblem = 12,

		/// <summary>
		/// Timestamp message.
		/// </summary>
		Timestamp = 13,

		/// <summary>
		/// Timestamp Reply message.
		/// </summary>
		TimestampReply = 14,

		/// <summary>
		/// Information Request message.
		/// </summary>
		InformationRequest = 15,

		/// <summary>
		/// Information Reply message.
		/// </summary>
		InformationReply = 16
	}
}
