/*
 * Declares the delegate types for three trace-route client events (reply received, reply packet
 * received and hop starting), a static class of message texts, and a static class that caches
 * reflected IcmpClient methods. Each delegate takes the sender plus its own event-args type, so a
 * handler can only be attached to the matching event. The message texts are compile-time
 * constants, and several carry composite-format placeholders for string.Format. The MethodImpl
 * class resolves its MethodInfo fields once in its static constructor and keeps them for the life
 * of the application domain.
 */
using System;
using System.Reflection;

namespace ComponentPro.Net
{
    #region TraceRouteReplyReceivedEventHandler

    /// <summary>
    /// Represents the method that will handle the ReplyReceived event of an TraceRouteClient.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A TraceRouteReplyReceivedEventArgs that contains the event data.</param>
    public delegate void TraceRouteReplyReceivedEventHandler(object sender, TraceRouteReplyReceivedEventArgs e);

    #endregion

    #region TraceRouteReplyPacketReceivedEventHandler

    /// <summary>
    /// Represents the method that will handle the ReplyPacketReceived event of an TraceRouteClient.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A TraceRouteReplyPacketReceivedEventArgs that contains the event data.</param>
    public delegate void TraceRouteReplyPacketReceivedEventHandler(object sender, TraceRouteReplyPacketReceivedEventArgs e);

    #endregion

    #region TraceRouteHopStartingEventHandler

    /// <summary>
    /// Represents the method that will handle the HopStarting event of an TraceRouteClient.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A TraceRouteHopStartingEventArgs that contains the event data.</param>
    public delegate void TraceRouteHopStartingEventHandler(object sender, TraceRouteHopStartingEventArgs e);

    #endregion

    #region Resources

    #region RT

    /// <summary>
    /// Holds the message texts as const fields, so their values are copied into each call site at
    /// compile time, and a changed text only shows up in code that is recompiled. Texts with a {0}
    /// placeholder need one format argument; texts without one can be passed to an exception as
    /// they are.
    /// </summary>
    internal static class RT
    {
        #region Properties

        /// <summary>
        /// The {0} placeholder takes the status value that could not be mapped, for example via
        /// string.Format(UnrecognizedExceptionStatus, status).
        /// </summary>
        public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";
        public const string ArgumentCannotBeEmpty = "Parameter '{0}' cannot be empty.";
        public const string AsynchronousErrorOccurred = "An asynchronous error occurred.";
        /// <summary>
        /// The argument is appended directly after "End", so formatting with "Echo" gives "EndEcho
        /// can only be called once for each asynchronous operation."; the argument must be a method
        /// name without the End prefix.
        /// </summary>
        public const string EndCanOnlyBeCalledOnce = "End{0} can only be called once for each asynchronous operation.";
        public const string BadAsyncCall = "Unable to asynchronously call non-existant method {0}.";
        /// <summary>
        /// Both placeholders are {0}, so one argument fills both places: formatting with "EndEcho"
        /// gives "...supplied to EndEcho was not returned from the corresponding EndEcho method on
        /// this class."
        /// </summary>
        public const string BadAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";
        public const string DestinationUnreachableInvalidPacketChecksum = "Invalid Destination Unreachable Message Checksum.";
        public const string DestinationUnreachablePacketSizeTooSmall = "Destination Unreachable message size is too small.";
        public const string DestinationUnreachableChecksum = "Invalid destination unreachable message checksum.";
        public const string DestinationUnreachableMessageTooSmall = "The destination unreachable message is too small.";
        public const string EchoReplyInvalidPacketChecksum = "Invalid Echo Message Checksum.";
        public const string EchoReplyPacketSizeTooSmall = "Echo message size is too small.";
        public const string EchoReplyMessageChecksum = "Echo Reply Message Checksum.";
        public const string EchoReplyMessageSizeTooSmall = "Echo Reply Message size is too small.";
        public const string EchoReplyMessageTimeout = "Echo Reply timed out.";
        public const string IcmpPacketSizeTooSmall = "Icmp message size is too small.";
        public const string InformationReplyInvalidPacketChecksum = "Invalid Information Reply Message Checksum.";
        public const string InformationReplyPacketSizeTooSmall = "Information Reply Message size is too small.";
        public const string InformationRequestInvalidPacketChecksum = "Invalid Information Request Message Checksum.";
        public const string InformationRequestPacketSizeTooSmall = "Information Request message size is too small.";
        public const string InvalidDestinationUnreachableMessage = "The message is not Destination Unreachable Message.";
        public const string InvalidEchoMessage = "The message is not Echo Message.";
        public const string InvalidEchoReplyMessage = "The message is not Echo Reply Message.";
        public const string InvalidInformationReplyMessage = "The message is not Information Reply Message.";
        public const string InvalidInformationRequestMessage = "The message is not Information Request Message.";
        public const string InvalidParameterProblemMessage = "The message is not Parameter Problem Message.";
        public const string InvalidRedirectMessage = "The message is not Redirect Message.";
        public const string InvalidSourceQuenchMessage = "The message is not Source Quench Message.";
        public const string InvalidTimeExceededMessage = "The message is not Time Exceeded Message.";
        public const string InvalidTimestampMessage = "The message is not Timestamp Message.";
        public const string InvalidTimestampReplyMessage = "The message is not Timestamp Reply Message.";
        public const string IpHeaderPacketSizeTooSmall = "The message is too small to have an IP header.";
        public const string ParameterProblemInvalidPacketChecksum = "Invalid Parameter Problem Message Checksum.";
        public const string ParameterProblemPacketSizeTooSmall = "Parameter Problem message size is too small.";
        public const string RedirectInvalidPacketChecksum = "Invalid Redirect Message Checksum.";
        public const string RedirectPacketSizeTooSmall = "Redirect message size is too small.";
        public const string ServerAddressNotSpecified = "Server Address is not specified.";
        public const string SourceQuenchInvalidPacketChecksum = "Invalid Source Quench Message Checksum.";
        public const string SourceQuenchPacketSizeTooSmall = "Source Quench message size is too small.";
        public const string TimeExceededInvalidPacketChecksum = "Invalid Time Exceeded Message Checksum.";
        public const string TimeExceededPacketSizeTooSmall = "Time Exceeded message size is too small.";
        public const string TimestampInvalidPacketChecksum = "Invalid Timestamp Message Checksum.";
        public const string TimestampPacketSizeTooSmall = "Timestamp message size is too small.";
        public const string TimestampReplyChecksum = "Invalid Timestamp Reply Message Checksum.";
        public const string TimestampReplyPacketSizeTooSmall = "Timestamp Reply message size is too small.";
        public const string TimeReplyChecksum = "Invalid time reply message checksum.";
        public const string TimeReplyPacketSizeTooSmall = "The time reply message is too small.";
        /// <summary>
        /// {0} takes the reply message that arrived; string.Format calls ToString on it, so the
        /// text depends on how that type formats itself.
        /// </summary>
        public const string UnexpectedReplyMessage = "Reply Message '{0}' is not expected.";
        /// <summary>
        /// {0} takes the ICMP type value that did not match any known message kind.
        /// </summary>
        public const string UnknownIcmpMessageType = "Unknown ICMP message type '{0}'.";
        public const string ServerAddressPropertyNotSet = "ServerAddress property not set.";
        public const string GeneralFailure = "General failure.";

        #endregion
    }

    #endregion

    #region MethodImpl

    /// <summary>
    /// Caches MethodInfo objects for IcmpClient so the reflection lookup by name and signature is
    /// done only once.
    /// </summary>
    internal static class MethodImpl
    {
        #region ctors
        /// <summary>
        /// The runtime runs this once, before any of the static fields is first read, so the fields
        /// are never seen unassigned. Type.GetMethod with a Type array matches only public methods
        /// with exactly those parameter types, and it returns null when none matches.
        /// </summary>
        static MethodImpl()
        {
            BeginSendMessage = typeof(IcmpClient).GetMethod("Send",new Type[]{typeof(IcmpMessage)});
            // The empty Type array selects the parameterless Receive overload. Calling GetMethod
            // with only the name would throw AmbiguousMatchException if Receive had more than one
            // overload.
            BeginReceiveMessage = typeof(IcmpClient).GetMethod("Receive",new Type[]{});
            // The two Echo lookups differ only in their parameter lists: this one needs (int,
            // EchoMessage), while the next line needs (int) alone. If either signature changes in
            // IcmpClient, its field becomes null.
            BeginEcho = typeof(IcmpClient).GetMethod("Echo", new Type[] { typeof(int), typeof(EchoMessage) });
            Echo = typeof(IcmpClient).GetMethod("Echo", new Type[] { typeof(int) });        
        }

        #endregion

        #region Properties

        /// <summary>
        /// Despite its Begin prefix, this field holds the method named Send that takes one
        /// IcmpMessage, as assigned in the static constructor. Like every field here, it is
        /// readonly and assigned only there.
        /// </summary>
        public static readonly MethodInfo BeginSendMessage;
        public static readonly MethodInfo BeginReceiveMessage;
        /// <summary>
        /// Both this field and Echo refer to methods named Echo; only the overload differs, with
        /// this one taking the extra EchoMessage argument.
        /// </summary>
        public static readonly MethodInfo BeginEcho;
        public static readonly MethodInfo Echo;

        #endregion
    }

    #endregion

    #endregion
}
