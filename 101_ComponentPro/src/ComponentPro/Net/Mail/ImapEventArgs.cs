using System.IO;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	//--------------------------------------------------------

#if IMAP101_EVENTARGS // 024's Imap.8.cs holds these two classes, built with its Imap
	/// <summary>
	/// Provides information about list processing events.
	/// </summary>
	public class  ImapListProcessingEventArgs : AsyncEventArgs
	{
		//--------------------------------------------------------

		private readonly string line;

		//--------------------------------------------------------

		private readonly string command;

		//--------------------------------------------------------

		private readonly ImapListProcessingType listType;

		//--------------------------------------------------------

		private readonly int processedLines;

		//--------------------------------------------------------

		internal ImapListProcessingEventArgs(
			AsyncOperation asyncOp,
			string command,
			string line,
			ImapListProcessingType listType,
			int processedLines) : base(asyncOp)
		{
			this.line = line;
			this.command = command;
			this.listType = listType;
			this.processedLines = processedLines;
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the raw un-decoded string representation of the list item.
		/// </summary>
		public string Line
		{
			get {return line;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the raw un-decoded command sent to the server.
		/// </summary>
		public string Command
		{
			get {return command;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the list that has been processed.
		/// </summary>
		public ImapListProcessingType ListType
		{
			get {return listType;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the count of processed lines in the list.
		/// </summary>
		public int ProcessedLines
		{
			get {return processedLines;}
		}
	} //class ImapListProcessingEventArgs 

	//--------------------------------------------------------

	/// <summary>
	/// Provides information about the recent update.
	/// </summary>
	public class  ImapUpdateEventArgs : AsyncEventArgs
	{
		//--------------------------------------------------------

		private readonly ImapUpdateEvent evt;

		//--------------------------------------------------------

		private readonly ImapResponse response;

		//--------------------------------------------------------

		private readonly int line;

		//--------------------------------------------------------

		private readonly bool solicited;

		//--------------------------------------------------------

		/// <summary>
		/// Gets what type of update the event represents.
		/// </summary>
		/// <seealso cref="ImapUpdateEvent"/>
		public ImapUpdateEvent Event
		{
			get {return evt;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the response that contains the mailbox update.
		/// </summary>
		public ImapResponse Response
		{
			get {return response;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the response line number that contains the update.
		/// </summary>
		public int Line
		{
			get {return line;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Indicates whether the response was solicited by the client or sent by the server unprompted.
		/// </summary>
		public bool Solicited
		{
			get {return solicited;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the number of message that's being updated.
		/// </summary>
		public int Number
		{
			get
			{
				// Parsed again on each read. line is an index into response.GetLines(), and the
				// number comes from that line's parameters.
				ImapResponseLine[] lines = response.GetLines();
				int num = ImapUtil.ParseImapInt(lines[line].Parameters, 0);
				return num;
			}
		}

		//--------------------------------------------------------

		internal ImapUpdateEventArgs(
			AsyncOperation asyncOp,
			ImapUpdateEvent evt,
			ImapResponse response,
			int line,
			bool solicited) : base(asyncOp)
		{
			this.evt = evt;
			this.response = response;
			this.line = line;
			this.solicited = solicited;
		}

		//--------------------------------------------------------
	} //class ImapUpdateEventArgs 
#endif

	//--------------------------------------------------------

	/// <summary>
	/// Provides information about transfer progress events.
	/// </summary>
	public class  ImapProgressEventArgs : AsyncEventArgs
	{
		//--------------------------------------------------------

		private ImapTransferState state;

		//--------------------------------------------------------

		private long bytesTransferred;

		//--------------------------------------------------------

		private long bytesSinceLastEvent;

		//--------------------------------------------------------

		private long length;

		//--------------------------------------------------------

		private readonly MailMessage message;

		//--------------------------------------------------------

		private readonly Stream stream;
		//--------------------------------------------------------

		/// <summary>
		/// Gets a <see cref="ImapTransferState"/> that state of the download operation.
		/// </summary>
		public ImapTransferState State
		{
			get {return state;}
		} 

		//--------------------------------------------------------

		/// <summary>
		/// Gets the total number of bytes that have been downloaded.
		/// </summary>
		public long BytesTransferred
		{
			get {return bytesTransferred;}
		} 

		//--------------------------------------------------------

		/// <summary>
		/// Gets the number of bytes that have been downloaded since the last time this event was raised.
		/// </summary>
		public long BytesSinceLastEvent
		{
			get {return bytesSinceLastEvent;}
		} 

		//--------------------------------------------------------

		/// <summary>
		/// Gets the requested download length, in bytes. May be zero if length is not known.
		/// </summary>
		public long Length
		{
			get {return length;}
		}

		//--------------------------------------------------------

		/// <summary>
		/// Gets the completed percentage of download operation.<para/>
		/// Percentage is only valid if <see cref="Length">Length</see> is greater than zero.
		/// </summary>
		public float Percentage
		{
			get
			{
				// A length of zero means the size is unknown, so 0 is reported instead of dividing
				// by zero.
				if (length<=0)
					return 0;

				// Float arithmetic keeps fractions, so 512 of 2048 bytes gives 25. More bytes than
				// announced is capped at 100.
				float percent = (bytesTransferred*100f) / length;
				if (percent>100f)
					return 100f;

				return percent;
			}
		}

		//--------------------------------------------------------

		internal ImapProgressEventArgs(
			AsyncOperation asyncOp,
			ImapTransferState state,
			long bytesTransferred,
			long bytesSinceLastEvent,
			long length,
			MailMessage message,
			Stream stream) : base(asyncOp)
		{
			this.state = state;
			// For a skipped transfer only the state is kept. The counts and length stay 0, so
			// Percentage is 0, and message and stream stay null.
			if (state!=ImapTransferState.None)
			{
				this.bytesTransferred = bytesTransferred;
				this.bytesSinceLastEvent = bytesSinceLastEvent;
				this.length = length;
				this.message = message;
				this.stream = stream;
			}
		}
	} //class ImapProgressEventArgs 
}
