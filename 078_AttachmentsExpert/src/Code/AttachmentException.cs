/*
 * Exception that carries an ErrorCode; its message is the resource string named after that enum
 * member, formatted with any parameters given.
 */
using Attachments.Expert.Resources;
using System;
using System.Web;

namespace Attachments.Expert.Code
{
    public class AttachmentException : Exception
    {
        public AttachmentException(ErrorCode errorCode) : base(Messages.ResourceManager.GetString(Enum.GetName(typeof(ErrorCode), errorCode)))
        {
            Code = errorCode;
        }

        /// <summary>
        /// The parameters fill the placeholders in the resource string through string.Format, for
        /// example InvalidOrganization with the organization id.
        /// </summary>
        public AttachmentException(ErrorCode errorCode, params object[] parameters) : base(string.Format(Messages.ResourceManager.GetString(Enum.GetName(typeof(ErrorCode), errorCode)), parameters))
        {
            Code = errorCode;
        }

        public ErrorCode Code { get; private set; }
    }
}
