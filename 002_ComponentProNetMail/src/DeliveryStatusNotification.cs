using System;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Defines a delivery status notification parsed from the bounce email.
    /// </summary>
    public class DeliveryStatusNotification
    {
        /// <summary>
        /// Specifies the action indicated by the DSN.
        /// </summary>
        public DeliveryStatusNotificationAction Action;
        /// <summary>
        /// Diagnostic-Code field of the DSN.
        /// </summary>
        public string DiagnosticCode;
        /// <summary>
        /// Diagnostic-Code-Type field of the DSN.
        /// </summary>
        public string DiagnosticCodeType;
        /// <summary>
        /// Final-Recipient field of the DSN.
        /// </summary>
        public string FinalRecipientAddress;
        /// <summary>
        /// Final-Recipient-Type field of the DSN.
        /// </summary>
        public string FinalRecipientType;
        /// <summary>
        /// The last time a delivery attempt was made by the reporting MTA.
        /// </summary>
        public string LastAttemptDate;
        /// <summary>
        /// Original-Recipient field of the DSN.
        /// </summary>
        public string OriginalRecipientAddress;
        /// <summary>
        /// Original-Recipient-Type field of the DSN.
        /// </summary>
        public string OriginalRecipientType;
        /// <summary>
        /// Remote-MTA field of the DSN.
        /// </summary>
        public string RemoteMtaName;
        /// <summary>
        /// Remote-MTA-Type field of the DSN.
        /// </summary>
        public string RemoteMtaType;
        /// <summary>
        /// Status field of the DSN.
        /// </summary>
        public string Status;
        /// <summary>
        /// Will-Retry-Until field of the DSN.
        /// </summary>
        public string WillRetryUntil;
    }
}
