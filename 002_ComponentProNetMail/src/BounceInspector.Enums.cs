using System;
using ComponentPro.Collections.BounceInspector;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Specifies the matching procedure of bounce parts: all parts must match, or
    /// almost any part can be matched. Unmatched parts will also be determined. 
    /// </summary>
    [Flags]
    public enum BounceSignaturePart
    {
        /// <summary>
        /// None of the parts are specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// Subject of the bounce email.
        /// </summary>
        Subject = 1,
        /// <summary>
        /// Plain-text body of the bounce email.
        /// </summary>
        Body = 2,
        /// <summary>
        /// Html body of the bounce email.
        /// </summary>
        BodyHtml = 4,
        /// <summary>
        /// Headers of the bounce email.
        /// </summary>
        Headers = 8,
        /// <summary>
        /// Names of the attachments.
        /// </summary>
        AttachmentName = 32,
        /// <summary>
        /// Content of each text attachment.
        /// </summary>
        AttachmentContent = 64
    }

    /// <summary>
    /// Defines the action indicated by the delivery status notification.
    /// </summary>
    public enum DeliveryStatusNotificationAction
    {
        /// <summary>
        /// Action field does not exist or its value is unknown.
        /// </summary>
        Unknown = 0, 
        /// <summary>
        /// The message cannot be delivered to the destination. If the message
        /// was delivered to one or more recipients successfully, but cannot
        /// be delivered to some other recipients, the value is "expanded", otherwise
        /// it is "failed".
        /// </summary>
        Failed = 1,
        /// <summary>
        /// The message could not be delivered within a time limit. A message will
        /// continue to try to be delivered until it succeeds, expires or is canceled.
        /// </summary>
        Delayed = 2,
        /// <summary>
        /// The message successfully delivered to the recipient.
        /// </summary>
        Delivered = 3,
        /// <summary>
        /// The message has been successfully delivered but could not be forwarded
        /// to one or more expanded recipients.
        /// </summary>
        Expanded = 4,
        /// <summary>
        /// The message has been not delivered to the recipient but the gateway knows
        /// it will be delivered eventually.
        /// </summary>
        Relayed = 5 
    }
}

namespace ComponentPro.Licensing.BounceInspector
{
    /// <summary>
    /// Specifies the type of license exceptions for Ultimate Bundle. 
    /// </summary>
    public enum UltimateLicenseExceptionStatus
    {
        /// <summary>
        /// The expected license key is not existing in your system.
        /// </summary>
        InvalidKey,
        /// <summary>
        /// Invalid date/time on your system.
        /// </summary>
        InvalidDate,
        /// <summary>
        /// Your license key is expired.
        /// </summary>
        LicenseExpired
    }
}



namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Specifies the report type for bounce inspector.
    /// </summary>
    public enum BounceInspectorExceptionStatus
    {
        /// <summary>
        /// Unknown exception.
        /// </summary>
        UnknownError,
        /// <summary>
        /// Error produced by calling a Async-suffix function
        /// </summary>
        AsyncCallError
    }
}
