/*
 * Carries one log line from the validator: the thread that produced it, the message text and an
 * SMTP transcript, all fixed at construction and exposed read-only.
 */
namespace ComponentPro.Net
{
	using System.ComponentModel;
	using System.Net.Sockets;
	using System.Security;
	using System.Security.Cryptography;
	using System.Runtime.Serialization.Formatters.Binary;

	
public class EmailValidatorLogEventArgs : AsyncEventArgs
{
	
/// <summary>
/// Internal, so only code inside the library creates these arguments.
/// </summary>
internal EmailValidatorLogEventArgs(AsyncOperation operation_local, int threadId_local, string message_local, 
		string smtpTranscript_local)
		: base(operation_local)
{
		
	threadId = threadId_local;
	message = message_local;
	smtpTranscript = smtpTranscript_local;
}

	private readonly int threadId;
	private readonly string message;
	private readonly string smtpTranscript;
	
public string SmtpTranscript
{
	get { return smtpTranscript; }
}

public string Message
{
	get { return message; }
}

public int ThreadId
{
	get { return threadId; }
}
}
}
