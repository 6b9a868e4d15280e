/*
 * Declares the shared vocabulary of a file-transfer protocol: a check for whether work has
 * finished, a progress callback, fixed status messages, and enums for the side of the transfer,
 * checksum kind, transfer stage, escaping options and frame types.
 */
using System;
using ComponentPro.Globalization;



namespace ComponentPro.Net.Terminal
{
	internal interface IFinishable { 
		bool IsFinished { get; }
	}

	internal interface ITransferProgressHandler {
		void OnProgress(c_VVGA progress);
	}

	internal static class TransferMessages
	{
		public const string Finished = "File transfer is already finished.";
		public const string Cancelled = "The file transfer was cancelled.";
		public const string SenderClosed = "Remote sender closed the connection.";
		public const string ReceiverClosed = "Remote receiver closed the connection.";
	}

	internal enum TransferRole
	{
		Sender = 0,
		Receiver = 1,
	}

	internal enum ChecksumKind
	{
		Checksum = 0,
		Crc = 1,
	}

	internal enum ProtocolVariant
	{
		Standard = 0,
	}

	internal enum TransferStage
	{
		Start = 0,
		Header = 1,
		Data = 2,
		Trailer = 3,
		Completed = 4,
		Aborted = 5,
	}

	/// <summary>
	/// None is zero, so an empty flag set reads as None.
	/// </summary>
	[Flags]
	internal enum TransferEscapeOptions
	{
		None = 0,
		EscapeControlCharacters = 1,
	}

	/// <summary>
	/// Members run from 1 to 19 with no zero value, so a default TransferFrameType matches no named
	/// member.
	/// </summary>
	internal enum TransferFrameType
	{
		ReceiverInit = 1,
		SenderInit = 2,
		Acknowledge = 3,
		FileInfo = 4,
		Skip = 5,
		NegativeAck = 6,
		Abort = 7,
		Finish = 8,
		Reposition = 9,
		Data = 10,
		EndOfFile = 11,
		FileError = 12,
		Crc = 13,
		Challenge = 14,
		Complete = 15,
		Cancel = 16,
		FreeCount = 17,
		Command = 18,
		StandardError = 19,
	}
}
