using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// The exception thrown by <see cref="NtpTimeClient"/>, <see cref="DaytimeClient"/>, <see cref="TimeClient"/>
    /// and <see cref="SystemTimeHelper"/>; <see cref="Status"/> tells which problem occurred.
    /// </summary>
    public class TimeException : Exception
    {
        private readonly TimeExceptionStatus _status;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeException"/> class.
        /// </summary>
        /// <param name="status">The status of the problem.</param>
        /// <param name="parameters">The parameters of the status's message.</param>
        public TimeException(TimeExceptionStatus status, params object[] parameters)
            : this(null, status, parameters)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeException"/> class.
        /// </summary>
        /// <param name="innerException">The exception that caused this one.</param>
        /// <param name="status">The status of the problem.</param>
        /// <param name="parameters">The parameters of the status's message.</param>
        public TimeException(Exception innerException, TimeExceptionStatus status, params object[] parameters)
            : base(GetMessage(status, parameters), innerException)
        {
            _status = status;
        }

        private static string GetMessage(TimeExceptionStatus status, object[] parameters)
        {
            switch (status)
            {
                case TimeExceptionStatus.HostHasNoIP:
                    return string.Format(ErrorMessages.HostHasNoAddress, parameters);
                case TimeExceptionStatus.NoTimeServer:
                    return string.Format(ErrorMessages.NoTimeServer, parameters);
                case TimeExceptionStatus.TimedOut:
                    return string.Format(ErrorMessages.RequestTimedOut, parameters);
                case TimeExceptionStatus.SocketError:
                    return string.Format(ErrorMessages.SocketError, parameters);
                case TimeExceptionStatus.InvalidNtpMessageSize:
                    return string.Format(ErrorMessages.InvalidNtpMessageSize, parameters);
                case TimeExceptionStatus.InvalidNtpMode:
                    return string.Format(ErrorMessages.InvalidNtpMode, parameters);
                case TimeExceptionStatus.InvalidDateTime:
                    return "Time server responded with a reply message that has an invalid time field value.";
                case TimeExceptionStatus.InvalidTimestamp:
                    return "Time server responded with a reply message that has an invalid timestamp field value.";
                case TimeExceptionStatus.CannotSetSystemTime:
                    return string.Format(ErrorMessages.CannotSetSystemTime, parameters);
                case TimeExceptionStatus.AsyncError:
                    return ErrorMessages.AsyncError;
                case TimeExceptionStatus.GeneralFailure:
                    return ErrorMessages.GeneralFailure;
            }
            return string.Format(ErrorMessages.UnrecognizedExceptionStatus, (int)status);
        }

        /// <summary>
        /// Gets the status of the problem.
        /// </summary>
        public TimeExceptionStatus Status
        {
            get { return _status; }
        }
    }
}
