using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;

// Written from their callers (TerminalShell, TelnetShellChannel, TelnetClient): the shell channel's flags, states
// and poll results, the text stream a TerminalShell reads and writes over its channel, the charset, the question
// prompt matcher, the key encoder, and the small helpers the channels call.
namespace ComponentPro.Net.Terminal
{
	[Flags]
	public enum ShellChannelOptions
	{
		None = 0,
		Shell = 1,
		Terminal = 2,
		AwaitingPrompt = 4,
		RemoteExecute = 8,
		SendCrNul = 16,
	}

	public enum ShellChannelState
	{
		NotConnected,
		Connected,
		Opened,
		Closed,
		Broken,
	}

	public enum PollResult
	{
		NoData,
		DataAvailable,
		Closed,
	}

	internal enum ShellProcessingMode
	{
		Prompt,
		KnownShell,
		Raw,
	}

	internal enum LogCategory
	{
		Telnet,
		Ssh,
		Terminal,
	}

	/// <summary>
	/// The base of TerminalShell: the owner of the shell's async operations.
	/// </summary>
	internal partial class EscapeSequenceDecoder
	{
		/// <summary>
		/// True while a control or escape sequence has begun and not ended.
		/// </summary>
		public bool InSequence
		{
			get { return state != DecoderState.Normal; }
		}

		/// <summary>
		/// Consumes the rest of the sequence begun earlier from the start of the text; returns how many characters it took.
		/// </summary>
		public int SkipSequence(StringBuilder text)
		{
			int i = 0;
			while (i < text.Length && InSequence && Consume(text[i]))
				i++;
			return i;
		}

		/// <summary>
		/// Returns the text without its control and escape sequences.
		/// </summary>
		public string Strip(StringBuilder text)
		{
			return Filter(text.ToString());
		}
	}

	public abstract class TerminalSocket : IAsyncOperationOwner
	{
		private AsyncOperation currentOperation;

		AsyncOperation IAsyncOperationOwner.CurrentOperation
		{
			get { return currentOperation; }
			set { currentOperation = value; }
		}
	}

	/// <summary>
	/// The base of the clients (TelnetClient): the owner of their async operations.
	/// </summary>
	public abstract class AsyncComponentBase : Component, IAsyncOperationOwner
	{
		private AsyncOperation currentOperation;

		AsyncOperation IAsyncOperationOwner.CurrentOperation
		{
			get { return currentOperation; }
			set { currentOperation = value; }
		}
	}

	/// <summary>
	/// The text encoding and terminal type a shell decodes and encodes with.
	/// </summary>
	internal class TerminalCharset
	{
		private Encoding encoding = new UTF8Encoding(false);

		public Encoding Encoding
		{
			get { return encoding; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				encoding = value;
			}
		}

		public TerminalType TerminalType { get; set; }
	}

	internal abstract class ChannelStreamBase
	{
		/// <summary>
		/// Lets the channel handle protocol bytes that arrived since the last call.
		/// </summary>
		internal abstract void ProcessIncoming();
	}

	/// <summary>
	/// Reads and writes text over a ShellChannel in the charset's encoding.
	/// </summary>
	internal class ShellChannelStream : ChannelStreamBase
	{
		private readonly byte[] receiveBuffer = new byte[16384];
		private readonly char[] charBuffer = new char[16384 + 8];
		private ShellChannel channel;
		private TerminalCharset charset = new TerminalCharset();
		private Decoder decoder;
		private Encoding decoderEncoding;
		private bool ignoreErrorOutput;

		public void Attach(ShellChannel shellChannel)
		{
			if (shellChannel == null)
				throw new ArgumentNullException("shellChannel");
			channel = shellChannel;
		}

		public void SetCharset(TerminalCharset terminalCharset)
		{
			charset = terminalCharset;
		}

		/// <summary>
		/// When set, what the remote process writes to its error output is not read as its output.
		/// </summary>
		public bool IgnoreErrorOutput
		{
			get { return ignoreErrorOutput; }
			set
			{
				ignoreErrorOutput = value;
				channel.TreatExtendedDataAsNormal = !value;
			}
		}

		public int TerminalWidth
		{
			get { return channel.TerminalWidth; }
		}

		/// <summary>
		/// A remote command's channel reports its own exit status; a shell's comes from its output.
		/// </summary>
		public int TranslateExitCode(int exitCode)
		{
			if (channel.HasFlag(ShellChannelOptions.RemoteExecute))
			{
				// the server may send the exit status after the end of the output: it is final once the channel closes
				int start = Environment.TickCount;
				while (channel.GetSessionStatus() == ShellChannelState.Connected && Environment.TickCount - start < 2000)
					System.Threading.Thread.Sleep(10);
				return channel.ExitCode;
			}
			return exitCode;
		}

		internal override void ProcessIncoming()
		{
		}

		/// <summary>
		/// Positive when data can be read, 0 when none came within the time, negative when the channel is closed.
		/// </summary>
		public int Poll(int microSeconds)
		{
			if (putBack.Length > 0)
				return 1;
			switch (channel.Poll(microSeconds))
			{
				case PollResult.DataAvailable:
					return 1;
				case PollResult.NoData:
					return 0;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Appends the text received so far to the builder and returns the number of characters appended.
		/// </summary>
		public int Read(StringBuilder output)
		{
			if (putBack.Length == 0 && channel.Poll(0) != PollResult.DataAvailable)
				return 0;
			int count = ReceiveRaw(receiveBuffer, 0, receiveBuffer.Length);
			if (count <= 0)
				return 0;
			Encoding encoding = charset.Encoding;
			if (decoder == null || decoderEncoding != encoding)
			{
				decoder = encoding.GetDecoder();
				decoderEncoding = encoding;
			}
			int chars = decoder.GetChars(receiveBuffer, 0, count, charBuffer, 0, false);
			output.Append(charBuffer, 0, chars);
			return chars;
		}

		public void Write(string text)
		{
			byte[] data = charset.Encoding.GetBytes(text);
			int offset = 0;
			while (offset < data.Length)
				offset += channel.Send(data, offset, data.Length - offset);
		}

		public void SendBreak(int breakLength)
		{
			channel.SendBreak(breakLength);
		}

		// For the file transfers (ShellTransferChannel): the channel's bytes as they come, and the bytes a transfer read
		// past its end, which Poll, Read and ReceiveRaw hand on first.
		private byte[] putBack = new byte[0];

		public ShellChannel Channel
		{
			get { return channel; }
		}

		public int PutBackLength
		{
			get { return putBack.Length; }
		}

		public void PutBack(byte[] buffer, int offset, int count)
		{
			byte[] joined = new byte[putBack.Length + count];
			Buffer.BlockCopy(putBack, 0, joined, 0, putBack.Length);
			Buffer.BlockCopy(buffer, offset, joined, putBack.Length, count);
			putBack = joined;
		}

		public int ReceiveRaw(byte[] buffer, int offset, int count)
		{
			if (putBack.Length == 0)
				return channel.Receive(buffer, offset, count);
			count = Math.Min(count, putBack.Length);
			Buffer.BlockCopy(putBack, 0, buffer, offset, count);
			byte[] rest = new byte[putBack.Length - count];
			Buffer.BlockCopy(putBack, count, rest, 0, rest.Length);
			putBack = rest;
			return count;
		}

		public void SendRaw(byte[] buffer, int offset, int count)
		{
			int end = offset + count;
			int sent;
			while (offset < end && (sent = channel.Send(buffer, offset, end - offset)) > 0)
				offset += sent;
		}

		public void Close()
		{
			channel.Close();
		}
	}

	/// <summary>
	/// Matches the end of the received text against the question prompts a read may stop at (e.g. "Password:").
	/// </summary>
	internal class QuestionPromptMatcher
	{
		private readonly string[] prompts;

		private QuestionPromptMatcher(string[] prompts)
		{
			this.prompts = prompts;
		}

		public static QuestionPromptMatcher Create(TerminalCharset charset, string[] questionPrompts)
		{
			if (questionPrompts == null || questionPrompts.Length == 0)
				return null;
			return new QuestionPromptMatcher(questionPrompts);
		}

		public bool IsMatch(string text)
		{
			string end = text.TrimEnd();
			foreach (string prompt in prompts)
			{
				if (!string.IsNullOrEmpty(prompt) && end.EndsWith(prompt.TrimEnd(), StringComparison.Ordinal))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Encodes key presses as the bytes a terminal sends.
	/// </summary>
	internal abstract class KeyEncoder
	{
		public TerminalCharset Charset { get; set; }

		public abstract string Encode(ConsoleKeyInfo key);
	}

	/// <summary>
	/// VT100/xterm key sequences.
	/// </summary>
	internal class VtKeyEncoder : KeyEncoder
	{
		public override string Encode(ConsoleKeyInfo key)
		{
			switch (key.Key)
			{
				case ConsoleKey.UpArrow: return "\x1b[A";
				case ConsoleKey.DownArrow: return "\x1b[B";
				case ConsoleKey.RightArrow: return "\x1b[C";
				case ConsoleKey.LeftArrow: return "\x1b[D";
				case ConsoleKey.Home: return "\x1b[1~";
				case ConsoleKey.Insert: return "\x1b[2~";
				case ConsoleKey.Delete: return "\x1b[3~";
				case ConsoleKey.End: return "\x1b[4~";
				case ConsoleKey.PageUp: return "\x1b[5~";
				case ConsoleKey.PageDown: return "\x1b[6~";
				case ConsoleKey.F1: return "\x1bOP";
				case ConsoleKey.F2: return "\x1bOQ";
				case ConsoleKey.F3: return "\x1bOR";
				case ConsoleKey.F4: return "\x1bOS";
				case ConsoleKey.Enter: return "\r";
				case ConsoleKey.Backspace: return "\x7f";
				case ConsoleKey.Tab: return "\t";
				case ConsoleKey.Escape: return "\x1b";
			}
			char c = key.KeyChar;
			if ((key.Modifiers & ConsoleModifiers.Control) != 0 && c >= '@' && char.ToUpperInvariant(c) <= '_')
				return ((char)(char.ToUpperInvariant(c) - '@')).ToString();
			return c == '\0' ? string.Empty : c.ToString();
		}
	}

	/// <summary>
	/// The Task-based async starts of the clients and shells, run by Common's AsyncHelper.
	/// </summary>
	internal static class AsyncTaskHelper
	{
		public static Task<T> Start<T>(IAsyncOperationOwner owner, ExtendedAsyncCompletedEventHandler<T> callback, object userState, AsyncMethodInvoker method, int methodId, params object[] args)
		{
			return AsyncHelper.RunAsync<T>(owner, callback, userState, new AsyncMethod(method), methodId, args);
		}

		public static Task Start(IAsyncOperationOwner owner, AsyncCompletedEventHandler callback, object userState, AsyncMethodInvoker method, int methodId, params object[] args)
		{
			return AsyncHelper.RunAsync(owner, callback, userState, new AsyncMethod(method), methodId, args);
		}
	}

	internal delegate object AsyncMethodInvoker(object target, AsyncOperation asyncOperation, int methodId, params object[] args);

	internal static class AssemblyInfo
	{
		public static string GetVersion(Type type)
		{
			return type.Assembly.GetName().Version.ToString();
		}
	}

	internal static class SocketErrors
	{
		public static string GetMessage(SocketException exception)
		{
			return string.Format("{0} (socket error {1}).", exception.Message, (int)exception.SocketErrorCode);
		}
	}

	internal static class ExceptionHelper
	{
		/// <summary>
		/// Throws an exception of the given type with the status when the value is null.
		/// </summary>
		public static void ThrowIfNull<TException>(object value, NetworkExceptionStatus status) where TException : NetworkException
		{
			if (value != null)
				return;
			throw (TException)Activator.CreateInstance(typeof(TException), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
				null, new object[] { "A required setting is missing.", status }, null);
		}
	}

	/// <summary>
	/// The TLS settings a TelnetConfig carries for Telnet over TLS.
	/// </summary>
	[Serializable]
	public class SslConfigBase
	{
		internal TlsSslVersion AllowedTlsVersions { get; set; }

		/// <summary>
		/// The host name the server certificate must carry; empty takes the host name connected to.
		/// </summary>
		public string CommonName { get; set; }

		public SslConfigBase Clone()
		{
			return (SslConfigBase)MemberwiseClone();
		}

		internal SslConfigBase GetSslConfig()
		{
			return Clone();
		}

		/// <summary>
		/// The TLS socket's settings for these (versions, host name).
		/// </summary>
		internal SslConfig CreateParameters()
		{
			SslConfig parameters = new SslConfig();
			parameters.AllowedVersions = AllowedTlsVersions;
			parameters.CommonName = CommonName;
			return parameters;
		}
	}
}

/// <summary>
/// How a channel hands back data it has read ahead (ShellChannel.SeldaniaTerminalPutBackMode); no part defines it.
/// </summary>
internal enum PutBackMode
{
	None,
	// Telnet: the YMODEM sender skips the Telnet DM (242) bytes a server sends before the last answer
	Telnet,
}

namespace ComponentPro.Net.Terminal
{
	internal partial class TerminalSettings
	{
		/// <summary>
		/// The encoding set, or the terminal's default (UTF-8) when none is.
		/// </summary>
		internal Encoding GetEncoding()
		{
			return encoding ?? new UTF8Encoding(false);
		}
	}

	internal static class EncodingHelper
	{
		/// <summary>
		/// Decodes each byte value 0-255 on its own into the array.
		/// </summary>
		public static void GetSingleByteChars(Encoding encoding, char[] chars)
		{
			byte[] one = new byte[1];
			char[] decoded = new char[4];
			for (int i = 0; i < 256 && i < chars.Length; i++)
			{
				one[0] = (byte)i;
				int n = encoding.GetDecoder().GetChars(one, 0, 1, decoded, 0, true);
				chars[i] = n > 0 ? decoded[0] : (char)i;
			}
		}

		/// <summary>
		/// True for an encoding that maps each byte to one character.
		/// </summary>
		public static bool IsEightBit(Encoding encoding)
		{
			return encoding.IsSingleByte;
		}
	}
}
