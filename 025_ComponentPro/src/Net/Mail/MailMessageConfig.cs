namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Config flags that can be used with MailMessage.Config property.
    /// </summary>
    /// <remarks>
    /// <para>
    /// MailMessage.Config property can combine any number of config flags to customize parsing of MIME
    /// messages. For example, config could be assigned like
    /// <c>MailMessage.Config = MailMessageConfig.IgnoreUnparsableHeaders | 
    /// MailMessageConfig.IgnoreUnparsableSignatures</c> to instruct email message parser to ignore
    /// unparsable headers and unparsable signatures. Unparsable headers are the email message headers that have
    /// <c>Content-Type</c> assigned to values for which there are no representation classes in the package.
    /// For unparsable signatures to be ignored, in addition to setting this flag, AllowUnparsableSignatures
    /// property of MailMessage must also be set to <c>true</c>.
    /// </para>
    /// </remarks>
    /// <seealso cref="ComponentPro.Net.Mail.MailMessage.Config">MailMessageConfig Property</seealso>
    public enum MailMessageConfig : long {
        /// <summary>
        /// Allow unparsable email message headers and handle them as generic headers.
        /// </summary>
        IgnoreUnparsableHeaders = 0x00000008,
        /// <summary>
        /// Allow unparsable signatures.
        /// </summary>
        IgnoreUnparsableSignatures = 0x00000020,
    }
}
