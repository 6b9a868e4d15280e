using System;

namespace ComponentPro.Diagnostics
{
	/// <summary>
	/// Specifies the type of trace event. 
	/// </summary>
	public enum TraceEventType
	{
		/// <summary>
		/// Disables all tracing.
		/// </summary>
		None = 0,
		/// <summary>
		/// It should fire only when unexpected problems are encountered
		/// in your application. Example:
		/// 
		/// txtLog.AppendText("Error: This is a critical error!");
		/// 
		/// Example output: Critical: 'Error: This is a critical error!'     
		/// </summary>
		Critical = 1,
		/// <summary>
		/// It should fire for encountered errors that are not terribly big deals
		/// but still needed to know about. The OleDB component may fire an Error exception
		/// because it couldn't connect to a specific SQL Database. Example:
		/// 
		/// txtLog.AppendText("Error: This is a critical error!");
		/// 
		/// Example output: Critical: 'Error: There was an error connecting to the SQL Database.'     
		/// </summary>
		Error = 2,
		/// <summary>
		/// It should fire for events that are a normal part of a components life
		/// that don't warrant a critical error or standard and verbose. In the FTP component
		/// it'll probably be the most used TraceEventType as users of the component
		/// probably want to know what's going on. Example:
		/// 
		/// e.BytesCopied = 0;
		/// txtLog.AppendText("This is Warning message!"); 
		/// 
		/// Example output: Warning: 'This is Warning message!'     
		/// </summary>
		Warning = 4,
		/// <summary>
		/// It should fire for general information only such as user actions.
		/// Example:
		/// 
		/// txtLog.AppendText("Sending data...");
		/// 
		/// Example output: Information: 'Sending data...'     
		/// </summary>
		Information = 8,
		/// <summary>
		/// It should be reserved for extra debug information that may slow
		/// things down. Example:
		/// 
		/// txtLog.AppendText("Received String: " + receivedString + "Debug Information: Timestamp: " + DateTime.Now +"\n");
		/// 
		/// Example output: Debug: 'Received String: Hello, there!Debug Information: Timestamp: 10/18/2010 2:51:35 PM'     
		/// </summary>
		Debug = 16,
		/// <summary>
		/// It should fire for event messages that are unnecessary.
		/// Example:
		/// 
		/// txtLog.AppendText("You don't have to read this!");
		/// 
		/// Example output: Verbose: 'You don't have to read this!'     
		/// </summary>
		Verbose = 4096,
		/// <summary>
		/// The name the transfer code uses for verbose lines (017 writes with Transfer the
		/// "ThreadList" lines that 020 writes with Verbose).
		/// </summary>
		Transfer = Verbose
	}
}
