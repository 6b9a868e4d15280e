using System;


using ComponentPro.Globalization;



namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Sending side of a session; HasPendingData and IsClosed let callers check whether data is
	/// still queued or sending is finished.
	/// </summary>
	internal interface IDataTransmitter
	{
		/// <summary>
		/// <para>Abort, reset, shutdown transmit or coding buffer when the buffer is not empty</para>
		/// </summary>
		void Abort();
		/// <summary>
		/// <para>Transmit string with default encoding</para>
		/// </summary>
		/// <param name="text">String to transmit</param>
		void Send(string text);
		/// <summary>
		/// <para>Transmit specified bytes</para>
		/// </summary>
		void Send(byte[] byta, int index, int length);
		void SetMaxFrameLength(int newMaxFrameLen);
		bool HasPendingData { get; }
		bool IsClosed { get; }

	}

	/// <summary>
	/// Receives characters one at a time; Text holds what has been gathered and IsComplete signals
	/// the end of the current entry.
	/// </summary>
	internal interface ILineCollector {
		void Append(char character);
		string Text { get; }
		bool IsComplete { get; }
		c_A9FA Options { get; set; }
	}

}
