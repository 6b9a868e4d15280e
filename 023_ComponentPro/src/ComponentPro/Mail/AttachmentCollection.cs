using System.IO;

namespace ComponentPro.Mail
{
    /// <summary>
    /// A collection of attachments.
    /// </summary>
    internal class AttachmentCollection : MailEntityCollection<c_BO>
    {
        /// <summary>
        /// Every attachment added here is built with this collection's owner, so it is tied to the
        /// same mail.
        /// </summary>
        internal AttachmentCollection(c_CP owner)
            : 
            base(owner)
        {
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from the specified mail message.
        /// </summary>
        /// <param name="mail">The mail message to be attached.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(c_CP mail)
        {
            // Same as the two-argument overload with no ContentID.
            return Add(mail, null);
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from the specified mail message and specifies the ContentID of the attachment.
        /// </summary>
        /// <param name="mail">The mail message to be attached.</param>
        /// <param name="contentId">The ContentID of the attachment.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(c_CP mail, string contentId)
        {
            // Count is read before the item is added, so it equals the index the new attachment
            // will have. For example, with three attachments already present the new one gets 3.
            return Add(new c_BO(Owner, mail, Count, contentId));
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from the specified file.
        /// </summary>
        /// <param name="fileName">The file to be attached.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(string fileName)
        {
            return Add(fileName, null);
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from the specified file and specifies the ContentID of the attachment.
        /// </summary>
        /// <param name="fileName">The file to be attached.</param>
        /// <param name="contentId">The ContentID of the attachment.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(string fileName, string contentId)
        {
            // Only the file name without its directory is passed on, so "C:\a\b.pdf" becomes
            // "b.pdf". The file is disposed when this method returns, also when building the
            // attachment throws.
            using (System.IO.FileStream file = System.IO.File.OpenRead(fileName))
                return Add(file, System.IO.Path.GetFileName(fileName), contentId);
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from a given stream.
        /// </summary>
        /// <param name="stream">The stream that contains the attached content.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(System.IO.Stream stream)
        {
            // A FileStream supplies its own file name. Any other stream gets a null name, and both
            // overloads pass a null ContentID.
            System.IO.FileStream fileStream = stream as FileStream;
            return fileStream == null ? Add(stream, null, null) : Add(stream, System.IO.Path.GetFileName(fileStream.Name), null);
        }


        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from a given stream and specifies the filename of the attachment.
        /// </summary>
        /// <param name="stream">The stream that contains the attached content.</param>
        /// <param name="originalFileName">The original filename of the attachment.</param>
        /// <param name="contentId">The ContentID of the attachment.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(System.IO.Stream stream, string originalFileName, string contentId)
        {
            return Add(new c_BO(Owner, stream, Count, originalFileName, contentId));
        }

        /// <summary>
        /// Adds an attachment to this collection, gets the attached content from a given stream and gives the attached file to a specfied filename.
        /// </summary>
        /// <param name="stream">The stream that contains the attached content.</param>
        /// <param name="originalFileName">The original filename of the attachment.</param>
        /// <param name="contentId">The ContentID of the attachment.</param>
        /// <param name="contentType">The Content-Type of the attachment.</param>
        /// <param name="contentIdHeader">The value of the Content-Id header.</param>
        /// <param name="transferEncoding">The Content-Transfer-Encoding of the attachment.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(System.IO.Stream stream, string originalFileName, string contentId, string contentType, string contentIdHeader, string transferEncoding)
        {
            return Add(new c_BO(Owner, stream, Count, originalFileName, contentId, contentType, contentIdHeader, transferEncoding));
        }

        /// <summary>
        /// Adds an attachment to this collection.
        /// </summary>
        /// <param name="stream">The attached content.</param>
        /// <param name="originalFileName">The filename of the attachment.</param>
        /// <param name="contentId">The content ID of the attachment.</param>
        /// <param name="contentTypeName">The name of the attachment as specified in the Content-Type header.</param>
        /// <param name="dispositionFileName">The filename of the attachment as specified in the Content-Disposition header.</param>
        /// <param name="contentIdHeader">The content-ID of the attachment.</param>
        /// <param name="transferEncoding">The content-transfer-encoding of the attachment.</param>
        /// <returns>The added attachment.</returns>
        public c_BO Add(System.IO.Stream stream, string originalFileName, string contentId, string contentTypeName, string dispositionFileName, string contentIdHeader, string transferEncoding)
        {
            // This overload differs from the six-string one only by taking separate Content-Type
            // and Content-Disposition names. All strings are positional, so arguments in the wrong
            // order still compile.
            return Add(new c_BO(Owner, stream, Count, originalFileName, contentId, contentTypeName, dispositionFileName, contentIdHeader, transferEncoding));
        }

        /// <summary>
        /// Adds an inline content to this collection.
        /// </summary>
        /// <param name="stream">The content stream.</param>
        /// <param name="originalFileName">The original name of the content.</param>
        /// <param name="contentType">The value of the Content-Type header.</param>
        /// <param name="contentIdHeader">The value of the Content-Id header.</param>
        /// <param name="transferEncoding">The value of the Content-Transfer-Encoding header.</param>
        /// <returns>The added element.</returns>
        public c_BO AddInline(Stream stream, string originalFileName, string contentType, string contentIdHeader, string transferEncoding)
        {
            // Inline content gets no ContentID here, so only the Content-Id header value
            // identifies it.
            var attachment = new c_BO(Owner, stream, Count, originalFileName, null, contentType, contentIdHeader, transferEncoding);
            // The flag is set before Add, so the item is already marked when it becomes visible in
            // the collection.
            attachment.c_U4F.c_M5C(c_MO.DC, true);
            return Add(attachment);
        }


        /// <summary>
        /// Adds an inline content to this collection.
        /// </summary>
        /// <param name="stream">The content stream.</param>
        /// <param name="originalFileName">The original name of the content.</param>
        /// <param name="contentTypeName">The name in the Content-Type header</param>
        /// <param name="dispositionFileName">The name in the Content-Disposition header.</param>
        /// <param name="contentIdHeader">The value of the Content-Id header.</param>
        /// <param name="transferEncoding">The value of the Content-Transfer-Encoding header.</param>
        /// <returns>The added element.</returns>
        public c_BO AddInline(Stream stream, string originalFileName, string contentTypeName, string dispositionFileName, string contentIdHeader, string transferEncoding)
        {
            var attachment = new c_BO(Owner, stream, Count, originalFileName, null, contentTypeName, dispositionFileName, contentIdHeader, transferEncoding);
            // Same marking as in the other AddInline overload, applied before the item is added.
            attachment.c_U4F.c_M5C(c_MO.DC, true);
            return Add(attachment);
        }
    }
}
