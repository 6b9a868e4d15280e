/// <summary>
/// Maps each listed FileTransferEventType and FileTransferProtocol value to its member name through
/// explicit switch statements instead of Enum.ToString. A value with no case, such as an integer
/// cast to the enum, falls out of the switch and throws ArgumentOutOfRangeException carrying that
/// value.
/// </summary>
internal static class EnumNames {
    public static string GetName(FileTransferEventType value)
    {
        switch (value) {
            case FileTransferEventType.NewFile: return "NewFile";
            case FileTransferEventType.DataBlock: return "DataBlock";
            case FileTransferEventType.FileTransferred: return "FileTransferred";
            case FileTransferEventType.Cancelled: return "Cancelled";
            case FileTransferEventType.Finished: return "Finished";
            case FileTransferEventType.Failed: return "Failed";
        }
        throw new System.ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }
    
    public static string GetName(FileTransferProtocol value)
    {
        switch (value) {
            case FileTransferProtocol.Ymodem:
                return "Ymodem";
        }
        throw new System.ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
    }
}
