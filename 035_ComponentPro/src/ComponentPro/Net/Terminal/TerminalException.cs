using System;
using System.Runtime.Serialization;
using System.Security;
using ComponentPro;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    ///     Represents errors that occur during terminal control operations.
    /// </summary>
    [Serializable]
    public class TerminalException : Exception
    {
        /// <summary>
        /// Holds the cause of the error. The public constructors leave it at the enum's default
        /// value.
        /// </summary>
        private readonly TerminalExceptionStatus status;

        /// <summary>
        ///     Gets the cause of the exception.
        /// </summary>
        public TerminalExceptionStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// Restores the status that GetObjectData stored. The key "status" must match in both
        /// places.
        /// </summary>
        protected TerminalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null) throw new ArgumentNullException("info");
            status = (TerminalExceptionStatus) info.GetValue("status", typeof (TerminalExceptionStatus));
        }

        /// <summary>
        /// The override must keep the base method's security-critical level under .NET 4
        /// transparency rules.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            // The base fields are written first, then status is added under the same key the
            // serialization constructor reads.
            base.GetObjectData(info, context);
            info.AddValue("status", status);
        }

        internal TerminalException(TerminalExceptionStatus status, string message)
            : this(status, message, null)
        {
        }


        /// <summary>
        /// Terminal code uses this constructor to set Status. The public constructors cannot set
        /// it.
        /// </summary>
        internal TerminalException(TerminalExceptionStatus status, string message, Exception inner)
            : base(message, inner)
        {
            this.status = status;
        }

        /// <overloads>
        ///     Initializes a new instance of the
        ///     <see cref="TerminalException" /> class.
        /// </overloads>
        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalException" /> class.
        /// </summary>
        public TerminalException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalException" /> class with a
        ///     specified error message.
        /// </summary>
        ///     
        ///     The error message that explains the reason for the exception.
        public TerminalException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalException" /> class with a
        ///     specified error message and a reference to the inner exception that is
        ///     the cause of this exception.
        /// </summary>
        ///     
        ///     The error message that explains the reason for the exception.
        ///     
        ///     The exception that is the cause of the current exception.
        ///      
        ///     If the
        ///     <paramref
        ///         name="innerException" />
        ///     parameter is not
        ///     <see
        ///         langword="null" />
        ///     , the current exception is raised in
        ///     a
        ///     <see
        ///         langword="catch" />
        ///     block that handles the inner exception.
        public TerminalException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
