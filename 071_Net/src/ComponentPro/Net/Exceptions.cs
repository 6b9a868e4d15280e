/*
 * Two status enumerations give the error codes that the ICMP and trace-route exceptions keep in
 * their Status property and write as an Int32 under "Status" when serialized. Both set Success to
 * 0 and GeneralFailure to -1, and their other members count upward from 1.
 */
using System.Security;

namespace ComponentPro.Net
{
    public enum IcmpExceptionStatus
    {
        Success = 0,
        /// <summary>
        /// The value is negative, so it stays apart from the numbered errors. The parameterless
        /// constructor of each exception uses it.
        /// </summary>
        GeneralFailure = -1,
        /// <summary>
        /// The members after this one have no explicit value, so each is one more than the one
        /// before it: IcmpMessageIsTooSmall is 2, InvalidEchoMessage is 3, and AsyncError is 40.
        /// </summary>
        ServerAddressIsNotSpecified = 1,
        IcmpMessageIsTooSmall,
        InvalidEchoMessage,
        EchoMessageIsTooSmall,
        EchoMessageChecksumIsInvalid,
        InvalidEchoReplyMessage,
        EchoReplyMessageIsTooSmall,
        EchoReplyMessageChecksumIsInvalid,
        InvalidInformationReplyMessage,
        InformationReplyMessageIsTooSmall,
        InformationReplyMessageChecksumIsInvalid,
        InvalidParameterProblemMessage,
        ParameterProblemMessageIsTooSmall,
        ParameterProblemMessageChecksumIsInvalid,
        InvalidRedirectMessage,
        RedirectMessageIsTooSmall,
        RedirectMessageChecksumIsInvalid,
        InvalidSourceQuenchMessage,
        SourceQuenchMessageIsTooSmall,
        SourceQuenchMessageChecksumIsInvalid,
        InvalidTimeExceededMessage,
        TimeExceededMessageIsTooSmall,
        TimeExceededMessageChecksumIsInvalid,
        InvalidTimestampMessage,
        TimestampMessageIsTooSmall,
        TimestampMessageChecksumIsInvalid,
        InvalidTimestampReplyMessage,
        TimestampReplyMessageIsTooSmall,
        TimestampReplyMessageChecksumIsInvalid,
        InvalidDestinationUnreachableMessage,
        DestinationUnreachableMessageIsTooSmall,
        DestinationUnreachableMessageChecksumIsInvalid,
        InvalidInformationRequestMessage,
        InformationRequestMessageIsTooSmall,
        InformationRequestMessageChecksumIsInvalid,
        EchoReplyTimedOut,
        UnexpectedReplyMessage,
        UnknowIcmpType,
        MessageIsTooSmallForIpHeader,
        AsyncError
    }
    public enum TraceRouteExceptionStatus
    {
        Success = 0,
        GeneralFailure = -1,
        AsyncError = 1
    }
}
