using System;

namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Values for SMTP server extensions.
    /// </summary>
    /// <remarks>
    /// Return type of SmtpClient.SmtpServerExtensions property.
    /// </remarks>
    [Flags]
    public enum SmtpExtensions : long {
        /// <summary>
        /// Server supports pipelining commands.
        /// </summary>
        Pipelining                  = 0x00000001L,
        /// <summary>
        /// Server supports sending chunked messages.
        /// </summary>
        Chunking                    = 0x00000002L,
        /// <summary>
        /// Server supports sending MIME messages with binary content.
        /// </summary>
        BinaryMime                  = 0x00000004L,
        /// <summary>
        /// Server supports 8 bit MIME.
        /// </summary>
        EightBitMime                = 0x00000008L,
        /// <summary>
        /// Server supports ETRN command.
        /// </summary>
        EnhancedTurn                = 0x00010000L,
        /// <summary>
        /// Server supports enhanced status codes.
        /// </summary>
        EnhancedStatusCodes         = 0x00020000L,
        /// <summary>
        /// Server supports returning delivery status notification messages.
        /// </summary>
        DeliveryStatusNotifications = 0x00040000L,
        /// <summary>
        /// Server supports specifying how large the message content will be.
        /// </summary>
        MessageSizeDeclaration      = 0x00080000L,
        /// <summary>
        /// The smtp server supports TLS/SSL.
        /// </summary>
        ExplicitSecurity            = 0x00100000L,
        /// <summary>
        /// This value specifies all extensions.
        /// </summary>
        All                         = 0x001F000FL,
    }
}
