namespace ComponentPro.Net {
    /// <summary>
    /// The values are not contiguous: user and framework errors sit in a block starting at 6689,
    /// and system errors use separate ranges, 8192 for async, 16384 for operation state and 20480
    /// for DNS, with -1 as the general failure. Success must stay 0 so that a generic exception can
    /// be matched to this specific type. A new code belongs in its group's range, and no value may
    /// be reused, because callers may compare or store the numbers rather than the names.
    /// </summary>
    public enum EmailValidatorExceptionStatus {
        //Success status. Used to resolve generic exception assignment to the specific exception type.
        Success = 0,

        #region User & Framework errors and warnings
        //Invalid email addresses syntax.
        InvalidEmailSyntax = 6689,
        //The specified DataSet does not contain the specified table.
        DataSetDataTableNotFound = 6690,
        //The specified DataSet doesn't contain any tables.
        DataSetNoDataTable = 6691,
        //The specified DataTable does not contain the specified column.
        DataTableColumnNotFound = 6692,
        //The specified DataTable doesn't contain any columns.
        DataTableNoDataColumn = 6693,
        //The specified data reader does not contain the specified field.
        DataReaderFieldNotFound = 6694,
        //The specified data reader does not contain any fields.
        DataReaderNoFields = 6695,
        //The validation process is already started.
        AnotherValidationProcessIsAlreadyStarted = 6696,
        //Unsupported SMTP authentication method selected.
        UnsupportedAuthenticationMethod = 6697,
        //The server sent a bad digest response during DIGEST-MD5 authentication.
        BadDigestMd5Response = 6698,
        //Invalid SMTP response code.
        InvalidSmtpCode = 6699,
        //Invalid SMTP response.
        InvalidSmtpResponse = 6700,
        #endregion User & Framework errors and warnings

        #region System errors
        /// <summary>A general failure condition.</summary>
        GeneralFailure = -1,

        /// <summary>The event is unexpectedly raised asynchronously.</summary>
        AsyncError = 8192,

        /// <summary>The operation was unsuccessful because it was aborted.</summary>
        OperationAborted = 16384,

        /// <summary>The operation has timed out.</summary>
        OperationTimeout = 16385,

        /// <summary>An MX record contains an invalid pointer.</summary>
        DnsMxRecordContainsInvalidPointer = 20480,

        /// <summary>An MX record is in a bad format.</summary>
        DnsMxRecordIsInvalid = 20481,

        /// <summary>The attempt to query DNS has timed out.</summary>
        DnsMxTimeout = 20482,

        /// <summary>The answer received from DNS is invalid.</summary>
        DnsInvalidAnswer = 20483,

        /// <summary>Could not determine the DNS servers for your environment.</summary>
        DnsUnableToDetermineDnsServers = 20484,
        #endregion System errors
    }
}
