namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the status of an EmailValidatorException.
	/// </summary>
	public enum EmailValidatorExceptionStatus : int
	{
		/// <summary>
		/// No error.
		/// </summary>
		Success = 0,
		/// <summary>
		/// The email address syntax is invalid.
		/// </summary>
		InvalidEmailSyntax = 6689,
		/// <summary>
		/// The DataTable was not found in the DataSet.
		/// </summary>
		DataSetDataTableNotFound = 6690,
		/// <summary>
		/// The DataSet does not contain any table.
		/// </summary>
		DataSetNoDataTable = 6691,
		/// <summary>
		/// The column was not found in the DataTable.
		/// </summary>
		DataTableColumnNotFound = 6692,
		/// <summary>
		/// The DataTable does not contain any column.
		/// </summary>
		DataTableNoDataColumn = 6693,
		/// <summary>
		/// The field was not found in the data reader.
		/// </summary>
		DataReaderFieldNotFound = 6694,
		/// <summary>
		/// The data reader does not contain any field.
		/// </summary>
		DataReaderNoFields = 6695,
		/// <summary>
		/// Another validation process is already started.
		/// </summary>
		AnotherValidationProcessIsAlreadyStarted = 6696,
		/// <summary>
		/// The Smtp authentication method is not supported.
		/// </summary>
		UnsupportedAuthenticationMethod = 6697,
		/// <summary>
		/// Bad Digest-MD5 response.
		/// </summary>
		BadDigestMd5Response = 6698,
		/// <summary>
		/// The Smtp code is invalid.
		/// </summary>
		InvalidSmtpCode = 6699,
		/// <summary>
		/// The Smtp response is invalid.
		/// </summary>
		InvalidSmtpResponse = 6700,
		/// <summary>
		/// General failure.
		/// </summary>
		GeneralFailure = -1,
		/// <summary>
		/// Asynchronous call exception.
		/// </summary>
		AsyncError = 8192,
		/// <summary>
		/// The operation was aborted.
		/// </summary>
		OperationAborted = 16384,
		/// <summary>
		/// The operation has timed out.
		/// </summary>
		OperationTimeout = 16385,
		/// <summary>
		/// The DNS MX record contains an invalid pointer.
		/// </summary>
		DnsMxRecordContainsInvalidPointer = 20480,
		/// <summary>
		/// The DNS MX record ends prematurely.
		/// </summary>
		DnsMxRecordIsInvalid = 20481,
		/// <summary>
		/// The DNS MX query timed out.
		/// </summary>
		DnsMxTimeout = 20482,
		/// <summary>
		/// The answer for the DNS MX query is invalid.
		/// </summary>
		DnsInvalidAnswer = 20483,
		/// <summary>
		/// Unable to determine DNS servers.
		/// </summary>
		DnsUnableToDetermineDnsServers = 20484
	}
}
