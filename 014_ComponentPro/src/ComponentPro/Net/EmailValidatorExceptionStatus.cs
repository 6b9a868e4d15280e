namespace ComponentPro.Net
{
	/// <summary>
	/// Contains states for exceptions which thrown by EmailValidator object.
	/// </summary>
	public enum EmailValidatorExceptionStatus
	{
		/// <summary>
		/// Success
		/// </summary>
		Success = 0,

		// User errors (more than 6000)
		InvalidEmailSyntax = 6689,
		/// <summary>
		/// The user errors run without gaps from 6689 up to 6700.
		/// </summary>
		DataSetDataTableNotFound = 6690,
		DataSetNoDataTable = 6691,
		DataTableColumnNotFound = 6692,
		DataTableNoDataColumn = 6693,
		DataReaderFieldNotFound = 6694,
		DataReaderNoFields = 6695,
		AnotherValidationProcessIsAlreadyStarted = 6696,
		UnsupportedAuthenticationMethod = 6697,
        BadDigestMd5Response = 6698,
		InvalidSmtpCode = 6699,
		InvalidSmtpResponse = 6700,
        GeneralFailure = -1,

		// Internal
		AsyncError = 1 << 13,
		/// <summary>
		/// OperationAborted is 1 &lt;&lt; 14 = 16384, and OperationTimeout follows at 16385.
		/// </summary>
		OperationAborted = 1 << 14,
		OperationTimeout = (1 << 14) + 1,

		// Dns resolution exceptions
		DnsMxRecordContainsInvalidPointer = (1 << 14) + (1 << 12),
		/// <summary>
		/// The DNS codes start at (1 &lt;&lt; 14) + (1 &lt;&lt; 12) = 20480, so this value is
		/// 20481.
		/// </summary>
		DnsMxRecordIsInvalid = (1 << 14) + (1 << 12) + 1,
		DnsMxTimeout = (1 << 14) + (1 << 12) + 2,
		DnsInvalidAnswer = (1 << 14) + (1 << 12) + 3,

		DnsUnableToDetermineDnsServers = (1 << 14) + (1 << 12) + 4,
	}
}
