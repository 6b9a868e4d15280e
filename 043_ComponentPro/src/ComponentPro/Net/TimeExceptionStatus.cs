using System;

namespace ComponentPro.Net
{
    ///<summary>
    /// Defines the type of networking problem that can occur when handling <see cref="TimeException"/>.
    ///</summary>
    public enum TimeExceptionStatus
    {
        /// <summary>
        /// Exception not classified.
        /// </summary>
        Unclassified = 0,

        /// <summary>
        /// Host name could not be resolved in an IP address.
        /// </summary>
        HostHasNoIP = 6177,

        /// <summary>
        /// Time server could not be found.
        /// </summary>
        NoTimeServer = 6178,
        
        /// <summary>
        /// The connection with the time server timed out.
        /// </summary>
        TimedOut = 6179,
        
        /// <summary>
        /// A socket error occurred that is not classified. Use the <see cref="System.Net.Sockets.SocketException.ErrorCode"/> property of <see cref="TimeException.InnerException"/> to determine the cause of the error.
        /// </summary>
        SocketError = 6180,

        /// <summary>
        /// Time server responded with a reply message that has an invalid size.
        /// </summary>
        InvalidNtpMessageSize = 6181,

        /// <summary>
        /// Time server responded with a reply message that has an invalid mode.
        /// </summary>
        InvalidNtpMode = 6182,

        /// <summary>
        /// Time server responded with a reply message that has an invalid time field value.
        /// </summary>
        InvalidDateTime = 6183,

        /// <summary>
        /// Time server responded with a reply message that has an invalid timestamp field value.
        /// </summary>
        InvalidTimestamp = 6184,

        /// <summary>
        /// Time server responded with a valid time but the system time cannot be set because the user does not have sufficient privileges.
        /// </summary>
        CannotSetSystemTime = 6185,

        /// <summary>
        /// An error occurred while handling an asynchronous operation. Use the <see cref="TimeException.InnerException"/> property of <see cref="TimeException"/> object to get more information.
        /// </summary>
        AsyncError = 6186,

        /// <summary>
        /// Exception was caused by a general failure.
        /// </summary>
        GeneralFailure = -1
    }     
}
