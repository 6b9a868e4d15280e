using System;
using ComponentPro;
using ComponentPro.I18nCompatible;
using ComponentPro.Resources;
using ComponentPro.Net;
#if MONOTOUCH
using MonoTouch.UIKit;
using MonoTouch.Foundation;
using MonoTouch.ObjCRuntime;
#else
using java.net;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Math = Java.Lang.Math;
using Exception = System.Exception;
using AlertDialog = Android.App.AlertDialog;
#endif

namespace ComponentPro.Net
{
	#region Exception declarations
	/// <summary>
    /// Exception messages used by the ICMP classes.
	/// </summary>
    internal static class ExceptionMessage
    {
        /// <summary>
        /// Unrecognized Exception Status ('{0}').
        /// </summary>
        public const string UnrecognizedExceptionStatus = "Unrecognized Exception Status ('{0}').";

        /// <summary>
        /// An asynchronous error occurred.
        /// </summary>
        public const string IcmpMessage = "An asynchronous error occurred.";

        /// <summary>
        /// General failure.
        /// </summary>
        public const string IcmpMessage1 = "General failure.";

        /// <summary>
        /// End{0} can only be called once for each asynchronous operation.
        /// </summary>
        public const string AsyncMessage = "End{0} can only be called once for each asynchronous operation.";

        /// <summary>
        /// Unable to asynchronously call non-existant method {0}.
        /// </summary>
        public const string AsyncMessage1 = "Unable to asynchronously call non-existant method {0}.";

        /// <summary>
        /// The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.
        /// </summary>
        public const string InvalidAsyncResult = "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.";

        /// <summary>
        /// Invalid Destination Unreachable Message Checksum.
        /// </summary>
        public const string InvalidDestinationUnreachable = "Invalid Destination Unreachable Message Checksum.";

        /// <summary>
        /// Destination Unreachable message size is too small.
        /// </summary>
        public const string DestinationUnreachableMessage = "Destination Unreachable message size is too small.";

        /// <summary>
        /// Invalid destination unreachable message checksum.
        /// </summary>
        public const string InvalidDestinationUnreachable1 = "Invalid destination unreachable message checksum.";

        /// <summary>
        /// The destination unreachable message is too small.
        /// </summary>
        public const string DestinationUnreachableMessagemessage = "The destination unreachable message is too small.";

        /// <summary>
        /// Invalid Echo Message Checksum.
        /// </summary>
        public const string InvalidEchoMessage = "Invalid Echo Message Checksum.";

        /// <summary>
        /// Echo message size is too small.
        /// </summary>
        public const string EchoMessageSmall = "Echo message size is too small.";

        /// <summary>
        /// Echo Reply Message Checksum.
        /// </summary>
        public const string EchoReplyMessageChecksum = "Echo Reply Message Checksum.";

        /// <summary>
        /// Echo Reply Message size is too small.
        /// </summary>
        public const string EchoReplyMessageChecksum1 = "Echo Reply Message size is too small.";

        /// <summary>
        /// Echo Reply timed out.
        /// </summary>
        public const string Icmptimeout = "Echo Reply timed out.";

        /// <summary>
        /// Icmp message size is too small.
        /// </summary>
        public const string IcmpSizeTooSmall = "Icmp message size is too small.";

        /// <summary>
        /// Invalid Information Reply Message Checksum.
        /// </summary>
        public const string InvalidInformationReply = "Invalid Information Reply Message Checksum.";

        /// <summary>
        /// Information Reply Message size is too small.
        /// </summary>
        public const string InformationReplyMessage = "Information Reply Message size is too small.";

        /// <summary>
        /// Invalid Information Request Message Checksum.
        /// </summary>
        public const string InvalidInformationRequest = "Invalid Information Request Message Checksum.";

        /// <summary>
        /// Information Request message size is too small.
        /// </summary>
        public const string InformationRequestMessageSmall = "Information Request message size is too small.";

        /// <summary>
        /// The message is not Destination Unreachable Message.
        /// </summary>
        public const string MessageNotDestination = "The message is not Destination Unreachable Message.";

        /// <summary>
        /// The message is not Echo Message.
        /// </summary>
        public const string MessageNotEcho = "The message is not Echo Message.";

        /// <summary>
        /// The message is not Echo Reply Message.
        /// </summary>
        public const string MessageNotEchoReply = "The message is not Echo Reply Message.";

        /// <summary>
        /// The message is not Information Reply Message.
        /// </summary>
        public const string MessageNotInformationReply = "The message is not Information Reply Message.";

        /// <summary>
        /// The message is not Information Request Message.
        /// </summary>
        public const string MessageNotInformationRequest = "The message is not Information Request Message.";

        /// <summary>
        /// The message is not Parameter Problem Message.
        /// </summary>
        public const string MessageNotParameterProblem = "The message is not Parameter Problem Message.";

        /// <summary>
        /// The message is not Redirect Message.
        /// </summary>
        public const string MessageNotRedirect = "The message is not Redirect Message.";

        /// <summary>
        /// The message is not Source Quench Message.
        /// </summary>
        public const string MessageNotSourceQuench = "The message is not Source Quench Message.";

        /// <summary>
        /// The message is not Time Exceeded Message.
        /// </summary>
        public const string MessageNotTimeExceeded = "The message is not Time Exceeded Message.";

        /// <summary>
        /// The message is not Timestamp Message.
        /// </summary>
        public const string MessageNotTimestamp = "The message is not Timestamp Message.";

        /// <summary>
        /// The message is not Timestamp Reply Message.
        /// </summary>
        public const string MessageNotTimestampReply = "The message is not Timestamp Reply Message.";

        /// <summary>
        /// The message is too small to have an IP header.
        /// </summary>
        public const string MessageSmallHeader = "The message is too small to have an IP header.";

        /// <summary>
        /// Parameter '{0}' cannot be empty.
        /// </summary>
        public const string EmptyParameter = "Parameter '{0}' cannot be empty.";

        /// <summary>
        /// Invalid Parameter Problem Message Checksum.
        /// </summary>
        public const string InvalidParameterChecksum = "Invalid Parameter Problem Message Checksum.";

        /// <summary>
        /// Parameter Problem message size is too small.
        /// </summary>
        public const string ParameterProblemMessage = "Parameter Problem message size is too small.";

        /// <summary>
        /// Invalid Redirect Message Checksum.
        /// </summary>
        public const string InvalidRedirectChecksum = "Invalid Redirect Message Checksum.";

        /// <summary>
        /// Redirect message size is too small.
        /// </summary>
        public const string RedirectMessageSmall = "Redirect message size is too small.";

        /// <summary>
        /// Server Address is not specified.
        /// </summary>
        public const string ServerAddressNotSpecified = "Server Address is not specified.";

        /// <summary>
        /// Invalid Source Quench Message Checksum.
        /// </summary>
        public const string InvalidSourceQuenchChecksum = "Invalid Source Quench Message Checksum.";

        /// <summary>
        /// Source Quench message size is too small.
        /// </summary>
        public const string SourceQuenchMessageSmall = "Source Quench message size is too small.";

        /// <summary>
        /// Invalid Time Exceeded Message Checksum.
        /// </summary>
        public const string InvalidTimeExceededChechsum = "Invalid Time Exceeded Message Checksum.";

        /// <summary>
        /// Time Exceeded message size is too small.
        /// </summary>
        public const string TimeExceededMessageSmall = "Time Exceeded message size is too small.";

        /// <summary>
        /// Invalid Timestamp Message Checksum.
        /// </summary>
        public const string InvalidTimestampChecksum = "Invalid Timestamp Message Checksum.";

        /// <summary>
        /// Timestamp message size is too small.
        /// </summary>
        public const string TimestampMessageSmall = "Timestamp message size is too small.";

        /// <summary>
        /// Invalid Timestamp Reply Message Checksum.
        /// </summary>
        public const string InvalidTimestampReplyChecksum = "Invalid Timestamp Reply Message Checksum.";

        /// <summary>
        /// Timestamp Reply message size is too small.
        /// </summary>
        public const string TimestampReplyMessage = "Timestamp Reply message size is too small.";

        /// <summary>
        /// Invalid time reply message checksum.
        /// </summary>
        public const string InvalidTimeReplyChecksum = "Invalid time reply message checksum.";

        /// <summary>
        /// The time reply message is too small.
        /// </summary>
        public const string TooSmallTimeReply = "The time reply message is too small.";

        /// <summary>
        /// Reply Message '{0}' is not expected.
        /// </summary>
        public const string ReplyMessageNotExpected = "Reply Message '{0}' is not expected.";

        /// <summary>
        /// Unknown ICMP message type '{0}'.
        /// </summary>
        public const string UnknownIcmpMessageType = "Unknown ICMP message type '{0}'.";

        /// <summary>
        /// ServerAddress property not set.
        /// </summary>
        public const string ServerAddressNotSet = "ServerAddress property not set.";
    }
	#endregion


}
