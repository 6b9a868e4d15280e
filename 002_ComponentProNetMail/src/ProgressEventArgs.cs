using System;
using System.ComponentModel;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the events that occur to notify the subscribers of the progress information during processing the messages.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the ProgressEventArgs class.
		/// </summary>
		public ProgressEventArgs(AsyncOperation asyncOp, int processedMessageCount, int totalMessageCount, BounceResult bounceResult)
		{
			// processedMessageCount is the 1-based position of the item just handled. The total is
			// the full list length, not capped by MaxMessages.
			this.asyncOp = asyncOp;
			this.processedMessageCount=processedMessageCount;
			this.totalMessageCount=totalMessageCount;
			this.bounceResult=bounceResult;
		}
		private AsyncOperation asyncOp;
		/// <summary>
		/// A reference to the AsyncOperation object that
		/// provides an abstraction of the underlying synchronization
		/// context.
		/// </summary>
		public AsyncOperation AsyncOp
		{
			get { return asyncOp; }
		}
		/// <summary>
		/// Skipped downloads produce no event, so positions reported here can jump.
		/// </summary>
		private int processedMessageCount;
		/// <summary>
		/// Identifies the position of the current processed file in
		/// the list of messages.
		/// </summary>
		public int ProcessedMessageCount
		{
			get { return processedMessageCount; }
		}
		/// <summary>
		/// For mailbox sources this counts every listed message, including those beyond
		/// MaxMessages.
		/// </summary>
		private int totalMessageCount;
		/// <summary>
		/// The number of messages to be processed.
		/// </summary>
		public int TotalMessageCount
		{
			get { return totalMessageCount; }
		}
		private BounceResult bounceResult;
		/// <summary>
		/// Gets the result of the processing.
		/// </summary>
		public BounceResult BounceResult
		{
			get { return bounceResult; }
		}
	}
}
