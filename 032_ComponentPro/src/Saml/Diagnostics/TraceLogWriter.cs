using System;
using System.Diagnostics;

namespace ComponentPro.Saml.Diagnostics
{
	/// <summary>
	/// Represents the System.Diagnostics.Trace listener for trace and debug output.
	/// </summary>
	public class TraceLogWriter : LogWriterBase
	{
		/// <summary>
		/// Set once on first dispose; after that WriteMessage refuses to write.
		/// </summary>
		private bool _isClosed;

		#region Constructors

		/// <summary>
		/// Creates a new instance of the TraceLogWriter class.
		/// </summary>
		public TraceLogWriter()
			: this(LogLevel.Info)
		{
		}

		/// <summary>
		/// Creates a new instance of the TraceLogWriter class.
		/// </summary>
		/// <param name="level">The log level of messages.</param>
		public TraceLogWriter(LogLevel level)	
		{
			this.Level=level;
		}
		#endregion

		#region Protected Properties

		/// <summary>
		/// Indicates whether the log writer has been disposed.
		/// </summary>
		protected override bool IsClosed	
		{
			get	{return _isClosed;}
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Disposes the underlying object.
		/// </summary>
		/// <param name="disposing">Indicates whether the object is currently disposing.</param>
		protected override void Dispose(bool disposing)
		{  
			// The guard makes repeated Dispose calls harmless: the flush and base cleanup run only
			// once.
			if (!IsClosed)
			{
				// Flushing before marking closed makes sure buffered trace output is not lost when
				// the writer is disposed.
				Trace.Flush();
				base.Dispose(disposing);
                
				_isClosed=true;
			}
		}

		/// <summary>
		/// Writes a message.
		/// </summary>
		/// <param name="message">The message to be written.</param>
		protected override void WriteMessage(string message)
		{
			// Writing after dispose throws instead of writing to a trace that has already been
			// flushed for shutdown.
			if (IsClosed)
				throw new ObjectDisposedException(GetType().Name);
			
			Trace.Write(message);
		}

		#endregion
	}
}
