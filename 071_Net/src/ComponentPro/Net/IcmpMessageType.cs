/*
 * Gives names to the ICMP type numbers. The trace client casts each reply's MessageType to this
 * enum, and 13 and 14 match the timestamp classes.
 */
namespace ComponentPro.Net
{
    public enum IcmpMessageType
    {
        EchoReply = 0,
        DestinationUnreachable = 3,
        SourceQuench = 4,
        Redirect = 5,
        Echo = 8,
        TimeExceeded = 11,
        ParameterProblem = 12,
        Timestamp = 13,
        TimestampReply = 14,
        InformationRequest = 15,
        InformationReply = 16
    }
}
