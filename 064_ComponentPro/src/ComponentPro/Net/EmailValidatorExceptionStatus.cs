namespace ComponentPro.Net {
	/// <summary>
	/// Describes the details of a EmailValidatorException exception.
	/// </summary>
	public enum EmailValidatorExceptionStatus {
		/// <summary>
		/// Operation completed successfully.
		/// </summary>
		Success = 0,
		/// <summary>
		/// Bad Email Address syntax.
		/// </summary>
		InvalidEmailSyntax = 0x1A21,
		/// <summary>
		/// The given DataTable name was not found.
		/// </summary>
		DataSetDataTableNotFound = 0x1A22,
		/// <summary>
		/// No DataTable was found in the given DataSet.
		/// </summary>
		DataSetNoDataTable = 0x1A23,
		/// <summary>
		/// The given Column name was not found.
		/// </summary>
		DataTableColumnNotFound = 0x1A24,
		/// <summary>
		/// No valid DataColumn was found in the given DataTable.
		/// </summary>
		DataTableNoDataColumn = 0x1A25,
		/// <summary>
		/// The given Field name was not found.
		/// </summary>
		DataReaderFieldNotFound = 0x1A26,
		/// <summary>
		/// No valid Field was found in the given DataReader.
		/// </summary>
		DataReaderNoFields = 0x1A27,
		/// <summary>
		/// Another validation process is already started.
		/// </summary>
		AnotherValidationProcessIsAlreadyStarted = 0x1A28,
		/// <summary>
		/// The chosen authentication method is unsupported.
		/// </summary>
		UnsupportedAuthenticationMethod = 0x1A29,
		/// <summary>
		/// The Digest-MD5 response is invalid.
		/// </summary>
		BadDigestMd5Response = 0x1A2A,
		/// <summary>
		/// The response code returned by the connection is invalid.
		/// </summary>
		InvalidSmtpCode = 0x1A2B,
		/// <summary>
		/// The response returned by the connection is invalid.
		/// </summary>
		InvalidSmtpResponse = 0x1A2C,
		/// <summary>
		/// A general failure has occurred.
		/// </summary>
		GeneralFailure = -1,
		/// <summary>
		/// An asynchronous call exception has occurred.
		/// </summary>
		AsyncError = 0x2000,
		/// <summary>
		/// The operation you were performing was canceled.
		/// </summary>
		OperationAborted = 0x4000,
		/// <summary>
		/// The operation has timed out.
		/// </summary>
		OperationTimeout = 0x4001,
		/// <summary>
		/// The DNS MX Record contains an invalid pointer.
		/// </summary>
		DnsMxRecordContainsInvalidPointer = 0x5000,
		/// <summary>
		/// The DNS MX Record is invalid.
		/// </summary>
		DnsMxRecordIsInvalid = 0x5001,
		/// <summary>
		/// DNS MX query timed out.
		/// </summary>
		DnsMxTimeout = 0x5002,
		/// <summary>
		/// Invalid answer for DNS MX query.
		/// </summary>
		DnsInvalidAnswer = 0x5003,
		/// <summary>
		/// Unable to determine the DNS servers.
		/// </summary>
		DnsUnableToDetermineDnsServers = 0x5004
	}
}
