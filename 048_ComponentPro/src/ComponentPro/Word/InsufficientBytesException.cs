#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the exception that is thrown when your application is trying
	/// to read more bytes than the stream can supply.
	/// </summary>
	internal class InsufficientBytesException : Exception
	{
        #region Members

		private const string DefaultMessage = "Was unable to read sufficient bytes" +
			" from the stream";

 
	    #endregion

        #region Constructors and Destructors

		internal InsufficientBytesException()
            : base(DefaultMessage)
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor so that an exception carrying only a cause still
        /// gets the default message instead of the base Exception's generic text.
        /// </summary>
        internal InsufficientBytesException(Exception innerException)
            : this(DefaultMessage, innerException)
        {
        }

        internal InsufficientBytesException(string message)
            : base(message)
        {
        }

        internal InsufficientBytesException(string message, Exception innerException)
			: base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the message and inner cause from serialized data.
        /// </summary>
        internal InsufficientBytesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
