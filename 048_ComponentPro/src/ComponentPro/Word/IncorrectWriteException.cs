/*
 * Defines an internal exception for a write that did not complete correctly; its constructors
 * match the standard Exception ones, and the default message applies whenever no message is given.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the exception that is thrown when a write process
	/// does not complete correctly.
	/// </summary>
	internal class IncorrectWriteException : Exception
	{
        #region Members

		private const string DefaultMessage = "Incorrect writes process";

 
	    #endregion

        #region Constructors and Destructors

        internal IncorrectWriteException()
            : base(DefaultMessage)
        {
        }

        /// <summary>
        /// Chains to the message-and-inner constructor so the default message travels with the
        /// wrapped exception.
        /// </summary>
        internal IncorrectWriteException(Exception innerException)
            : this(DefaultMessage, innerException)
        {
        }

        internal IncorrectWriteException(string message)
            : base(message)
        {
        }

        internal IncorrectWriteException(string message, Exception innerException)
			: base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; the class adds no fields of its own to
        /// restore.
        /// </summary>
        internal IncorrectWriteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
