// Written from the callers of FileTransfers, FileSender and FileReceiver: the public enums of their properties and
// events, the transfer states the protocols report, and the interfaces between the transfers and the protocols.
namespace ComponentPro.Net.Terminal
{
    /// <summary>The size of the data blocks a sender sends.</summary>
    public enum FileTransferBlockSize
    {
        /// <summary>128-byte blocks.</summary>
        Standard = 0,

        /// <summary>1024-byte blocks (a last piece that fits goes in a 128-byte block).</summary>
        OneKilobyte = 1,
    }

    /// <summary>What a FileTransferProgressChanged event tells.</summary>
    public enum FileTransferProgressState
    {
        FileTransferring,
        DataBlockTransferred,
        FileTransferred,
        TransferCompleted,
    }

    /// <summary>
    /// The event a protocol reports to its handler (EnumText names them): a new file is requested (NewFile), a data
    /// block went (DataBlock), a file is complete (FileTransferred), the transfer was cancelled, the batch ended
    /// (Finished), or the transfer failed.
    /// </summary>
    internal enum FileTransferState
    {
        Requested,
        Receiving,
        Completed,
        Canceled,
        Ready,
        Failed,
    }

    /// <summary>A running transfer protocol: Process runs a slice of it (1 progress, 0 time out, -1 input ended).</summary>
    internal interface ISeldaniaIFileTransferProtocol
    {
        bool IsFinished { get; }

        int Process(int timeout);

        void Cancel();
    }

    /// <summary>The handler of a sending protocol (FileSender).</summary>
    internal interface ISeldaniaITransferReportSender
    {
        void OnFileSending(FileRequestEventArgs sendReport);
    }

    /// <summary>The handler of a receiving protocol (FileReceiver).</summary>
    internal interface ISeldaniaITransferReportReceiver
    {
        void TransferReceived(FileReceiveReport receiveReport);
    }

    /// <summary>The transfer FileTransfers runs (a FileSender or FileReceiver).</summary>
    internal interface ISeldaniaIFileTransferProgressChangedNotifiable
    {
        bool IsFinished { get; }
    }
}
