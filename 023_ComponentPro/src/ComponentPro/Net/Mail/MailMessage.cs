/*
 * Holds the mail error message constants and delivers messages by dropping them into an SMTP
 * pickup directory. PickupDirectorySender.Send saves a MimeMessage to a temporary file, then moves
 * it into the pickup directory under a unique .eml name. When no directory is given, it is looked
 * up first from the local IIS metabase and, if access there is denied, from the IIS install root
 * in the registry. The public overloads take a MailMessage, convert it with GetMimeMessage and
 * forward it to the MimeMessage overload.
 */
namespace ComponentPro.Net.Mail {
    using System;
    using System.IO;
    using System.Globalization;
    using System.DirectoryServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using Microsoft.Win32;
    
    /// <summary>
    /// Constant message texts used for exceptions. Some are format strings whose {0} placeholder is
    /// filled by string.Format, as GetPickupDirectory does with PickupDirectoryNotExist.
    /// </summary>
    sealed class MailSR {
        
        /// <exclude/> 
        public const string InvalidArgumentType = "Invalid argument type.";

        /// <exclude/>
        public const string InvalidItemType = "Invalid item type in the collection.";

        /// <exclude/>
        public const string NullItemInCollection = "Null item is present in the collection.";

        /// <exclude/>
        public const string PickupDirectoryNotFound = "Unable to determine pickup directory. Please specify it manually.";
        
        /// <exclude/>
        public const string PickupDirectoryNotExist = "Pickup directory '{0}' not found.";

        /// <exclude/> 
        public const string InvalidMailTokenChar = "Invalid character at position {0}.";
        
        /// <exclude/>
        public const string NotWritable = "Stream is not writable.";

        /// <exclude/>
        public const string InvalidUUEncodeMissingDataLength = "Invalid UUEncode line '{0}'. Declared data length not encoded.";

        /// <exclude/> 
        public const string InvalidUUEncodeDataLength = "Invalid UUEncode line '{0}'. Data length is not a multiple of 4.";

        /// <exclude/>
        public const string UnknownMailError = "Unspecified mail error.";
        
        /// <exclude/>
        public const string ServerNotSpecified = "Server type not specified.";

        /// <exclude/>
        public const string ReadOnlyMessage = "Cannot change read-only message.";

        /// <exclude/>
        public const string CircularReferenceMessage = "Adding this embedded message to the list would lead to circular dependancy.";

        /// <exclude/>
        public const string CannotAccessAttachedMessageContent = "Accessing writable content stream of attached embedded message is not supported.";

        /// <exclude/>
        public const string CannotRebuildMessageContent = "Modifying message content is not possible for messages loaded without parsing the MIME tree.";

        /// <exclude/>
        public const string InvalidTNEFMessage = "Invalid TNEF message.";

        /// <exclude/>
        public const string InvalidTNEFMessagePart = "Invalid TNEF message part.";
        
        /// <exclude/>
        public const string UnknownTNEFType = "Unknown TNEF type.";
        
        /// <exclude/>
        public const string InvalidTNEFMultiValue = "Invalid TNEF multi value.";
        
        /// <exclude/>
        public const string TNEFOLEDATENotSupported = "TNEF OLE DATE not supported yet.";
        
        /// <exclude/>
        public const string UnknownTNEFCompression = "Unknow TNEF compression type tag.";

        /// <exclude/>
        public const string LocalPathNotValid = "Local path is not a file path or you do not have permission to access it.";

        /// <exclude/>
        public const string CFCreateError = "Error while constructing compound MSG file.";

        /// <exclude/>
        public const string CFParseError = "Error while parsing compound MSG file.";

        public const string InvalidSignatureStyle = "Invalid signature style.";

        public const string CannotValidateIfNotSigned = "Cannot validate a message that is not signed.";

        public const string MessageNotSigned = "The message is not signed.";

        public const string MessageAlreadySigned = "The message has already been signed.";

        public const string MessageNotEncrypted = "The message is not encrypted.";

        public const string MessageAlreadyEncrypted = "The message has already been encrypted.";

        public const string SignatureRemovalRequired = "Cannot save or encrypt the message because the signed content has been modified. Remove the signature first.";

        public const string MissingEncryptionCertificates = "One or more recipients have to be specified to be able to encrypt the message.";

        public const string MissingSigningCertificates = "One or more signers have to be specified to be able to sign the message.";

        public const string InvalidEncryptionAlgorithm = "Invalid encryption algorithm.";

        public const string MissingEnvelopedContentInfo = "Missing enveloped content info. This should never happen.";
        
        private MailSR() { }
    }
    
    
    static class PickupDirectorySender {

        /// <summary>
        /// The HRESULT for access denied, compared with COMException.ErrorCode to decide whether to
        /// fall back to the registry lookup.
        /// </summary>
        private const int AccessDenied = unchecked((int)0x80070005);

        [SecuritySafeCritical]
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private static string GetPickupDirectory() {
            string directory;
            try {
                // Reads the PickupDirectory property of the first SMTP virtual server from the
                // local IIS metabase through ADSI. If the metabase refuses access, the path is
                // derived from the registry instead; any other COM error propagates to the caller.
                DirectoryEntry entry = new DirectoryEntry("IIS://localhost/SmtpSvc/1");
                directory = entry.Properties["PickupDirectory"].Value as string;
            } catch (COMException ex) {
                if (ex.ErrorCode != AccessDenied)
                    throw;
                // The fallback reads the IIS web root from PathWWWRoot under HKLM
                // Software\Microsoft\InetStp, and a missing key or value is reported as
                // PickupDirectoryNotFound.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\InetStp");
                if (key == null)
                    throw new MailException(MailSR.PickupDirectoryNotFound);
                directory = key.GetValue("PathWWWRoot") as string;
                if (directory == null)
                    throw new MailException(MailSR.PickupDirectoryNotFound);
                // The pickup folder is taken as a sibling of the web root and normalized; for
                // example, a web root of C:\inetpub\wwwroot gives C:\inetpub\mailroot\Pickup.
                directory = Path.GetFullPath(Path.Combine(directory, "..\\mailroot\\Pickup"));
            }
            // Both lookup paths end here. A metabase result that is not a string leaves directory
            // null, which Directory.Exists reports as not existing, so that case is also rejected
            // with PickupDirectoryNotExist.
            if (!Directory.Exists(directory))
                throw new MailException(string.Format(CultureInfo.InvariantCulture, MailSR.PickupDirectoryNotExist, directory));
            return directory;
        }

        /// <summary>
        /// A null pickupDirectory means the directory is looked up with GetPickupDirectory; this is
        /// the only two-argument overload that accepts null for it.
        /// </summary>
        internal static void Send(MimeMessage message, string pickupDirectory) {
            if (message == null)
                throw new ArgumentNullException("message");
            if (pickupDirectory == null)
                pickupDirectory = GetPickupDirectory();
            // The message is saved into a temporary file first and moved into the pickup directory
            // only after Save has completed and the stream is closed, so a failed Save leaves
            // nothing in the pickup directory.
            string tempFile = Path.GetTempFileName();
            // The name is a new GUID in N format, which is 32 hex digits without hyphens, followed
            // by .eml, so concurrent sends do not collide.
            string target = Path.Combine(pickupDirectory, string.Format(CultureInfo.InvariantCulture, "{0:N}.eml", Guid.NewGuid()));
            Stream stream = File.Create(tempFile);
            try {
                message.Save(stream);
                stream.Close();
                // Clearing stream marks success, so the finally block neither closes it twice nor
                // deletes the temporary file. If Save throws, stream is still set, and the partial
                // temp file is closed and deleted.
                stream = null;
            } finally {
                if (stream != null) {
                    stream.Close();
                    File.Delete(tempFile);
                }
            }
            File.Move(tempFile, target);
        }

        internal static void Send(MimeMessage message) {
            if (message == null)
                throw new ArgumentNullException("message");
            Send(message, (string)null);
        }

        /// <summary>
        /// Unlike the internal overload, this public one requires an explicit directory; callers
        /// who want the automatic lookup use Send(MailMessage) instead.
        /// </summary>
        public static void Send(MailMessage message, string pickupDirectory) {
            if (message == null)
                throw new ArgumentNullException("message");
            if (pickupDirectory == null)
                throw new ArgumentNullException("pickupDirectory");
            Send(message.GetMimeMessage(), pickupDirectory);
        }

        public static void Send(MailMessage message) {
            if (message == null)
                throw new ArgumentNullException("message");
            Send(message.GetMimeMessage(), (string)null);
        }
    }
}
