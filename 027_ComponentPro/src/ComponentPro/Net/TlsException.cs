/*
 * Builds TLS-specific network exceptions that carry an alert (level and description), whether the
 * failure came from the remote end, and extra data, all stored in the exception's Data dictionary.
 * Setting Alert also fills the base ProtocolCode and ProtocolMessage, and setting IsRemote also
 * picks the base Status. Every constructor ends by running the Alert and IsRemote setters, so
 * Status and protocol fields are always set. Wrapping another TlsException copies its alert,
 * remote flag and extra data into the new one.
 */
using System;
using System.Globalization;
namespace ComponentPro.Net
{
    internal class TlsException : NetworkException
    {
        /// <summary>
        /// Keys into Exception.Data; the values live there rather than in fields, so they travel
        /// with the Data dictionary.
        /// </summary>
        private const string AlertKey = "TlsAlert";
        private const string IsRemoteKey = "TlsIsRemote";
        private const string IsFatalKey = "TlsIsFatal";
        private const string DataKey = "TlsData";
        /// <summary>
        /// Reads back through "as", so a missing entry yields null rather than throwing.
        /// </summary>
        internal TlsAlert Alert
        {
            get
            {
                return Data[AlertKey] as TlsAlert;
            }
            set
            {
                // A non-null alert also records its fatal flag and sets ProtocolCode to the
                // invariant-culture text of the description and ProtocolMessage to its name from
                // GetAlertName.
                if (value != null)
                {
                    Data[AlertKey] = value;
                    Data[IsFatalKey] = value.IsFatal;
                    ProtocolCode = value.Description.ToString(CultureInfo.InvariantCulture);
                    ProtocolMessage = GetAlertName((AlertDescription) value.Description);
                }
                else
                {
                    // Null clears only the protocol fields; any alert already stored under
                    // AlertKey stays in Data.
                    ProtocolCode = null;
                    ProtocolMessage = null;
                }
            }
        }

        /// <summary>
        /// Anything other than a stored bool, including a missing entry, reads as false.
        /// </summary>
        internal bool IsRemote
        {
            get
            {
                var value = Data[IsRemoteKey];
                return value is bool &&
                       (bool) value;
            }
            set
            {
                Data[IsRemoteKey] = value;
                // Overwrites Status each time, so a status given earlier through SetStatus is lost
                // if IsRemote is set again afterwards.
                if (value)
                    Status = NetworkExceptionStatus.ProtocolError;
                else
                    Status = NetworkExceptionStatus.OperationFailed;
            }
        }

        /// <summary>
        /// Maps an alert description to the text used in ProtocolMessage and in local error
        /// messages. Values without a case get "UnknownError". Some names end in a space, and that
        /// space is part of the returned text.
        /// </summary>
        private static string GetAlertName(AlertDescription description)
        {
            string name;
            switch (description)
            {
                    case AlertDescription.CloseNotify:
                    name = "CloseNotify";
                    break;
                    case AlertDescription.UnexpectedMessage:
                    name = "UnexpectedMessage";
                    break;
                    case AlertDescription.BadRecordMac:
                    name = "BadRecordMac ";
                    break;
                    case AlertDescription.DecryptionFailed:
                    name = "DecryptionFailed ";
                    break;
                    case AlertDescription.RecordOverflow:
                    name = "RecordOverflow ";
                    break;
                    case AlertDescription.DecompressionFailure:
                    name = "DecompressionFailure ";
                    break;
                    case AlertDescription.HandshakeFailure:
                    name = "HandshakeFailure ";
                    break;
                    case AlertDescription.NoCertificate:
                    name = "NoCertificate";
                    break;
                    case AlertDescription.BadCertificate:
                    name = "BadCertificate ";
                    break;
                    case AlertDescription.UnsupportedCertificate:
                    name = "UnsupportedCertificate ";
                    break;
                    case AlertDescription.CertificateRevoked:
                    name = "CertificateRevoked ";
                    break;
                    case AlertDescription.CertificateExpired:
                    name = "CertificateExpired ";
                    break;
                    case AlertDescription.CertificateUnknown:
                    name = "CertificateUnknown ";
                    break;
                    case AlertDescription.IllegalParameter:
                    name = "IllegalParameter ";
                    break;
                    case AlertDescription.UnknownCa:
                    name = "UnknownCa";
                    break;
                    case AlertDescription.AccessDenied:
                    name = "AccessDenied ";
                    break;
                    case AlertDescription.DecodeError:
                    name = "DecodeError";
                    break;
                    case AlertDescription.DecryptError:
                    name = "DecryptError ";
                    break;
                    case AlertDescription.ExportRestriction:
                    name = "ExportRestriction";
                    break;
                    case AlertDescription.ProtocolVersion:
                    name = "ProtocolVersion";
                    break;
                    case AlertDescription.InsufficientSecurity:
                    name = "InsufficientSecurity ";
                    break;
                    case AlertDescription.InternalError:
                    name = "InternalError";
                    break;
                    case AlertDescription.UserCanceled:
                    name = "UserCanceled ";
                    break;
                    case AlertDescription.NoRenegotiation:
                    name = "NoRenegotiation";
                    break;
                default:
                    name = "UnknownError";
                    break;
            }
            return name;
        }

        /// <summary>
        /// For example, UnknownCa gives "Fatal error 'UnknownCa' has been encountered on the local
        /// connection end."
        /// </summary>
        private static string GetLocalFatalMessage(AlertDescription description)
        {
            return string.Format("Fatal error '{0}' has been encountered on the local connection end.",
                GetAlertName(description));
        }

        /// <summary>
        /// Keeps the given level but still uses the local fatal message text.
        /// </summary>
        internal TlsException(AlertLevel level, AlertDescription description)
            : this(level, description, GetLocalFatalMessage(description), null)
        {
        }

        internal TlsException(AlertDescription description, Exception innerException)
            : this(AlertLevel.Fatal, description, GetLocalFatalMessage(description), innerException)
        {
        }

        internal TlsException(AlertDescription description)
            : this(AlertLevel.Fatal, description, GetLocalFatalMessage(description), null)
        {
        }

        internal TlsException(AlertDescription description, string message)
            : this(AlertLevel.Fatal, description, message, null)
        {
        }

        /// <summary>
        /// Chains to the wrapping constructor with no inner exception, so Alert ends up null and
        /// IsRemote false.
        /// </summary>
        public TlsException(string message)
            : this(message, null)
        {
        }

        internal TlsException(bool isRemote, string message)
            : this(message, null)
        {
            // Runs after the chained constructor has set IsRemote to false, so this value and its
            // Status take effect.
            IsRemote = isRemote;
        }

        internal TlsException(AlertLevel level, AlertDescription description, string message, Exception innerException)
            : base(message, innerException)
        {
            // Order matters: Alert is set first to fill the protocol fields, then IsRemote false
            // sets Status to OperationFailed.
            Alert = new TlsAlert(level, description);
            IsRemote = false;
        }

        /// <summary>
        /// Sets Status directly, bypassing the IsRemote mapping. Call it after IsRemote has been
        /// set for the status to remain.
        /// </summary>
        internal void SetStatus(NetworkExceptionStatus status)
        {
            Status = status;
        }

        public TlsException(string message, Exception innerException)
            : base(message, innerException)
        {
            // A non-TLS or null inner exception leaves this exception with no alert and a local
            // OperationFailed status.
            var tlsException = innerException as TlsException;
            if (tlsException == null)
            {
                Alert = null;
                IsRemote = false;
            }
            else
            {
                // Copying through the setters also restores IsFatal and the protocol fields, and
                // it recomputes Status from the remote flag. A status set on the inner exception
                // through SetStatus is not carried over.
                Alert = tlsException.Alert;
                IsRemote = tlsException.IsRemote;
                // The extra data entry is copied only when present, so a missing one is not added
                // as null.
                var data = tlsException.Data[DataKey];
                if (data != null)
                    Data[DataKey] = data;
            }
        }
    }
}
