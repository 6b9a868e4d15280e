/*
 * Maps transfer enums to fixed display strings and throws ArgumentOutOfRangeException for any
 * value that has no mapping; Ymodem is the only protocol with a text.
 */
using System;
using ComponentPro.Net.Terminal;

internal static class EnumText
{
    public static string GetProtocolText(TransferProtocol value)
    {
        if (value == TransferProtocol.Ymodem)
            return "Ymodem";
        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }

    /// <summary>
    /// The texts differ from the enum names: for example, Requested gives "NewFile" and Ready gives
    /// "Finished".
    /// </summary>
    public static string GetEventText(FileTransferState value)
    {
        switch (value)
        {
            case FileTransferState.Requested:
                return "NewFile";
            case FileTransferState.Receiving:
                return "DataBlock";
            case FileTransferState.Completed:
                return "FileTransferred";
            case FileTransferState.Canceled:
                return "Cancelled";
            case FileTransferState.Ready:
                return "Finished";
            case FileTransferState.Failed:
                return "Failed";
        }
        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }
}
