namespace ComponentPro.Net.Terminal {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

	public abstract class TerminalShell: TerminalSocket
	{
		public const char EndOfResponse = '\xFFFF';
		private const int MaxPromptSearchLength = 1024;
		private const int OutputPollDelay = 100;
		private const int PromptPollDelay = 50;
		private const int LineSettleDelay = 200;
		private const int MarkerWaitThreshold = 500;
		private readonly StringBuilder rawBuffer = new StringBuilder();
		private readonly StringBuilder buffer = new StringBuilder();
		private readonly StringBuilder echoBuffer = new StringBuilder();
		private string commandSuffix;
		private char pendingChar;
		private readonly ShellChannelStream stream;
		private bool isDosShell;
		private bool echoesCommands;
		private bool connected = true;
		private string promptSearchText;
		private readonly EscapeSequenceDecoder decoder;
		private int exitCode;
		private string detectedPrompt;
		private int lastActivity;
		private bool busy;
		private object syncRoot = new object();
		private string prompt;
		private ShellProcessingMode mode;
		private readonly TerminalCharset charset;
		private string commandPrefix;
		private int promptLength;
		private int promptPosition;
		private bool markerFound;
		private string endMarker;
		private string outputRedirect;
		private Regex promptRegex;
		private readonly EscapeSequenceDecoder echoDecoder;
		private bool stripEscapeSequences;
		private bool invokeFromCurrentThreads;
		private int timeout = 60000;
		private KeyEncoder keyEncoder;
		private char[] stripEndingChars;
		private AsyncCompletedEventHandler readLineCompleted;
		private ExtendedAsyncCompletedEventHandler<string> readToEndCompleted;
		private ExtendedAsyncCompletedEventHandler<object> consolePressKeyCompleted;
		private AsyncCompletedEventHandler sendBreakCompleted;
		private ExtendedAsyncCompletedEventHandler<string> executeCommandCompleted;
		private AsyncCompletedEventHandler sendCommandCompleted;
		private AsyncCompletedEventHandler sendPasswordCompleted;
		private ExtendedAsyncCompletedEventHandler<string> writeRawDataCompleted;
		private ExtendedAsyncCompletedEventHandler<string> readRawDataCompleted;

		protected TerminalShell(ShellChannel channel)
		{
			this.stream = new ShellChannelStream();
			this.stream.Attach(channel);
			this.charset = new TerminalCharset();
			this.stream.SetCharset(this.charset);
			this.decoder = new EscapeSequenceDecoder(this.charset);
			this.echoDecoder = new EscapeSequenceDecoder(this.charset);
			if ((channel.Options & ShellChannelOptions.AwaitingPrompt) != ShellChannelOptions.None)
			{
				this.promptPosition = -3;
			}
			else
			{
				this.promptPosition = -2;
			}
			if ((channel.Options & ShellChannelOptions.RemoteExecute) != ShellChannelOptions.None)
			{
				this.mode = ShellProcessingMode.Raw;
			}
			this.Prompt = null;
			this.stripEscapeSequences = true;
			this.pendingChar = '\xFFFF';
		}
		public void Close()
		{
			this.stream.Close();
			this.connected = false;
		}
		protected void DetectKnownShell()
		{
			this.promptPosition = 0;
			this.promptRegex = null;
			this.prompt = null;
			this.mode = ShellProcessingMode.KnownShell;
			string text = "qz-";
			int tickCount = Environment.TickCount;
			string text2 = text + tickCount.ToString("X8", CultureInfo.InvariantCulture) + "-";
			this.endMarker = text2 + ":";
			this.SendCommand("echo y" + text2 + ":0");
			string text3 = this.ReadResponse(false, null);
			if (text3 == null)
			{
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - echo command not supported.");
			}
			if (text3.EndsWith("echo y"))
			{
				this.echoesCommands = true;
				this.SkipPrompt();
				text3 = this.ReadResponse(false, null);
				if (text3 != "y")
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unexpected echo command output.");
				}
			}
			this.stream.IgnoreErrorOutput = true;
			this.SendCommand("echo $? ; echo " + text2 + ":0");
			text3 = this.ReadResponse(false, new string[]
			{
				"Illegal variable name.",
				"Variable syntax"
			});
			if (text3 != "$? ; echo ")
			{
				string text4 = null;
				string text5 = "?";
				if (text3 == "Variable syntax\n" || text3 == "Illegal variable name.\n")
				{
					this.markerFound = true;
					text4 = "-csh";
					text5 = "status";
				}
				else
				{
					this.stream.IgnoreErrorOutput = false;
					if (text3 == "\n")
					{
						this.SendCommand("echo $status ; echo " + text2 + ":0");
						text3 = this.ReadResponse(false, null);
						text5 = "status";
					}
					if (text3 != "0\n")
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable to determine exit code.");
					}
				}
				this.commandSuffix = " ; echo " + text2 + ":$" + text5;
				if (!this.echoesCommands)
				{
					if (text4 == null)
					{
						this.SendCommand("echo $0");
						text3 = this.ReadResponse(false, null);
						text4 = text3.TrimEnd(new char[]
						{
							'\n',
							'\r'
						});
						switch (text4)
						{
						case "-csh":
						case "-tcsh":
							this.outputRedirect = " >& /dev/stdout";
							break;
						case "-sh":
						case "-ksh":
						case "-bash":
						case "-zsh":
							this.SendCommand("echo 0 >&2");
							text3 = this.ReadResponse(false, null);
							if (text3.Length == 0)
							{
								this.commandSuffix = " 2>&1" + this.commandSuffix;
							}
							else if (text3 != "0\n")
							{
								throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable read response.");
							}
							break;
						default:
							throw new TerminalException(TerminalExceptionStatus.OperationFailure, string.Format("Unsupported shell '{0}'.", text3));
						}
					}
				}
				else
				{
					this.commandPrefix = "echo " + this.endMarker + ":$" + text5 + " ; ";
				}
				this.SendCommand("unset TERM");
				text3 = this.ReadResponse(false, null);
				return;
			}
			this.stream.IgnoreErrorOutput = false;
			this.SendCommand("set PROMPT=" + this.endMarker);
			this.isDosShell = true;
			text3 = this.ReadResponse(false, null);
			this.SendCommand("echo %ERRORLEVEL%");
			text3 = this.ReadResponse(false, null);
			if (!text3.StartsWith("0\n"))
			{
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - looks DOS-like but does not report exit code.");
			}
			this.commandSuffix = " 2>&1";
		}
		private bool FindResponseEnd(QuestionPromptMatcher questionMatcher)
		{
			if (this.promptPosition >= 0)
			{
				return true;
			}
			if (this.promptPosition == -1)
			{
				return false;
			}
			if (this.mode == ShellProcessingMode.KnownShell)
			{
				if (this.endMarker != null)
				{
					int num = -1;
					int num2 = this.buffer.Length + 1 - this.endMarker.Length;
					int num3 = 0;
					for (int i = 0; i < num2; i++)
					{
						if (this.buffer[i] == this.endMarker[0])
						{
							num = i;
							num3 = 0;
							for (int j = 1; j < this.endMarker.Length; j++)
							{
								char c = this.buffer[i + j];
								if (this.isDosShell)
								{
									if (c == '\r' || c == '\n')
									{
										num3++;
										continue;
									}
								}
								if (c != this.endMarker[j - num3])
								{
									num = -1;
									break;
								}
							}
							if (num >= 0)
							{
								if (!this.echoesCommands || this.isDosShell || num3 != 0 || num + this.endMarker.Length >= this.buffer.Length || this.buffer[num + this.endMarker.Length] != '$')
								{
									break;
								}
								num = -1;
							}
						}
					}
					if (num >= 0)
					{
						if (this.isDosShell)
						{
							this.promptPosition = num;
							this.promptLength = this.endMarker.Length + num3;
							this.markerFound = true;
							return true;
						}
						StringBuilder stringBuilder = new StringBuilder();
						for (int k = num + this.endMarker.Length; k < this.buffer.Length; k++)
						{
							char c2 = this.buffer[k];
							if (c2 == '\n')
							{
								this.promptPosition = num;
								this.promptLength = k + 1 - num;
								this.markerFound = true;
								if (stringBuilder.Length > 0)
								{
									this.exitCode = ParseExitCode(stringBuilder.ToString().TrimEnd('\r'));
								}
								return true;
							}
							stringBuilder.Append(c2);
						}
					}
				}
				if (questionMatcher == null)
				{
					this.promptPosition = -1;
					return false;
				}
			}
			if (this.promptSearchText == null || this.promptSearchText.Length > this.buffer.Length)
			{
				int length = this.buffer.Length;
				this.promptSearchText = this.buffer.ToString(Math.Max(length - MaxPromptSearchLength, 0), Math.Min(length, MaxPromptSearchLength));
			}
			if (this.mode == ShellProcessingMode.Prompt && this.promptRegex != null)
			{
				Match match;
				if (this.stripEndingChars != null && this.stripEndingChars.Length > 0)
				{
					string input = this.promptSearchText.TrimEnd(this.stripEndingChars);
					match = this.FindLastMatch(this.promptRegex, input);
				}
				else
				{
					match = this.FindLastMatch(this.promptRegex, this.promptSearchText);
				}
				if (match != null)
				{
					this.promptLength = this.GetPromptLength(this.promptSearchText, match.Index);
					this.promptPosition = this.buffer.Length - this.promptLength;
					this.detectedPrompt = this.buffer.ToString(this.promptPosition, this.promptLength);
					this.markerFound = true;
					return true;
				}
			}
			this.promptSearchText = this.promptSearchText.Replace("\r", "");
			this.promptSearchText = this.promptSearchText.Replace("\n", "");
			if (questionMatcher != null && questionMatcher.IsMatch(this.promptSearchText))
			{
				this.promptPosition = this.buffer.Length;
				this.promptLength = 0;
				this.markerFound = false;
				return true;
			}
			this.promptPosition = -1;
			return false;
		}
		private void ReconstructEcho(EscapeSequenceDecoder sequenceDecoder, StringBuilder echo, string text)
		{
			sequenceDecoder.Reset();
			echo.Length = 0;
			if (text == null)
			{
				return;
			}
			int num = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == ' ' && i + 1 < text.Length)
				{
					if (text[i + 1] == '\r' || text[i + 1] == '\b')
					{
						i++;
						continue;
					}
				}
				if (text[i] == '\r')
				{
					if (i + 1 == text.Length)
					{
						return;
					}
					if (text[i + 1] == '\r')
					{
						continue;
					}
					if (echo.Length > 0)
					{
						text = text.Substring(i + 1).Replace(" \r", "").Replace(" \b", "");
						i = -1;
						string echoed = echo.ToString();
						if (text.EndsWith(echoed, StringComparison.Ordinal))
						{
							string input = text.Remove(text.Length - echoed.Length, echoed.Length);
							Match match = this.FindLastMatch(this.promptRegex, input);
							if (match != null && match.Index + match.Length == input.Length)
							{
								return;
							}
						}
						echo.Length = 0;
						continue;
					}
				}
				if (sequenceDecoder.Consume(text[i]))
				{
					if (sequenceDecoder.IsCursorUp)
					{
						num = this.stream.TerminalWidth * sequenceDecoder.CursorUpCount;
						if (i + 1 < text.Length && (text[i + 1] == '\r' || text[i + 1] == '\b'))
						{
							i++;
						}
					}
					else if (sequenceDecoder.IsCursorForward)
					{
						int num2 = sequenceDecoder.CursorForwardCount;
						if (num > 0)
						{
							if (num2 < num)
							{
								num -= num2;
								num2 = 0;
							}
							else
							{
								num2 -= num;
								num = 0;
							}
						}
						if (num2 > 0)
						{
							echo.Append(' ', num2);
						}
					}
					else if (sequenceDecoder.IsCursorBack)
					{
						int num3 = sequenceDecoder.CursorBackCount;
						if (num3 > echo.Length)
						{
							echo.Length = 0;
						}
						else
						{
							echo.Length -= num3;
						}
					}
				}
				else if (num > 0)
				{
					num--;
				}
				else
				{
					echo.Append(text[i]);
				}
			}
		}
		public int GetExitCode()
		{
			if (this.isDosShell && this.promptPosition == 0)
			{
				this.SendCommand("echo %ERRORLEVEL%");
				string text = this.ReadResponse(false, true, null);
				int num = text.IndexOf('\n');
				if (num > 0)
				{
					text = text.Substring(0, num).TrimEnd(new char[0]);
					this.exitCode = ParseExitCode(text);
				}
			}
			return this.stream.TranslateExitCode(this.exitCode);
		}
		private Match FindLastMatch(Regex regex, string text)
		{
			if (text.Length == 0)
			{
				return null;
			}
			Match match = null;
			Match match2 = regex.Match(text);
			while (match2.Success && match2.Length > 0)
			{
				match = match2;
				match2 = regex.Match(text, match2.Index + 1);
			}
			return match;
		}
		private int GetPromptLength(string text, int index)
		{
			int num = text.Length - index;
			if (index > num && text[index - 1] == '\r')
			{
				string text2 = text.Substring(index);
				int num2 = text.LastIndexOf(text2, index - 1);
				if (num2 >= 0)
				{
					int num3 = num2 + num;
					string text3 = text.Substring(num3, index - 1 - num3);
					if (text3.Trim().Length == 0)
					{
						return text.Length - num2;
					}
				}
			}
			return num;
		}
		private void BeginOperation()
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				if (this.busy)
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Another operation is pending.");
				}
				this.busy = true;
			}
		}
		internal static Regex CreateMaskRegex(string mask, bool caseSensitive, bool anchorStart, bool anchorEnd)
		{
			RegexOptions options;
			if (caseSensitive)
			{
				options = RegexOptions.None;
			}
			else
			{
				options = RegexOptions.IgnoreCase;
			}
			mask = Regex.Escape(mask);
			mask = mask.Replace("\\*", ".*").Replace("\\?", ".");
			if (anchorStart)
			{
				mask = "^" + mask;
			}
			if (anchorEnd)
			{
				mask += "$";
			}
			return new Regex(mask, options);
		}
		private static string MaskToPattern(string value)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c < ' ')
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", new object[]
					{
						(int) c,
						i
					}), "value");
				}
				if ("$()+.[\\^{}|".IndexOf(c) >= 0)
				{
					stringBuilder.Append('\\');
				}
				else
				{
					if (c == '*')
					{
						stringBuilder.Append('.');
					}
					else
					{
						if (c == '?')
						{
							c = '.';
						}
					}
				}
				stringBuilder.Append(c);
			}
			stringBuilder.Append('$');
			return stringBuilder.ToString();
		}
		private static string EnsureRegexAnchored(string value)
		{
			if (!value.EndsWith("$"))
			{
				return value + "$";
			}
			int num = value.Length - 2;
			while (num >= 0 && value[num] == '\\')
			{
				num--;
			}
			if ((value.Length - num & 1) != 0)
			{
				return value + "$";
			}
			return value;
		}
		private string ReadResponse(bool readLine, params string[] questionPrompts)
		{
			string text = this.ReadCore(readLine, false, true, false, questionPrompts);
			return this.NormalizeResponse(text, readLine);
		}
		private string ReadResponse(bool readLine, bool lockOperation, params string[] questionPrompts)
		{
			string text = this.ReadCore(readLine, lockOperation, true, false, questionPrompts);
			return this.NormalizeResponse(text, readLine);
		}
		private string ReadResponse(bool readLine, bool lockOperation, bool decodeEscapes, params string[] questionPrompts)
		{
			string text = this.ReadCore(readLine, lockOperation, decodeEscapes, false, questionPrompts);
			return this.NormalizeResponse(text, readLine);
		}
		private string ReadResponse(bool readLine, bool lockOperation, bool decodeEscapes, bool ignoreEnd, params string[] questionPrompts)
		{
			string text = this.ReadCore(readLine, lockOperation, decodeEscapes, ignoreEnd, questionPrompts);
			return this.NormalizeResponse(text, readLine);
		}
		public string ReadToEnd()
		{
			return this.ReadResponse(false, true, null);
		}
		public string ReadToEnd(params string[] questionPrompt)
		{
			return this.ReadResponse(false, true, questionPrompt);
		}
		public char ReadChar()
		{
			this.BeginOperation();
			char result;
			try
			{
				this.lastActivity = Environment.TickCount;
				while (this.pendingChar == '\xFFFF' || this.pendingChar == '\r')
				{
					int num = this.ReceiveData(true);
					if (num < 0 && this.buffer.Length == 0)
					{
						return '\xFFFF';
					}
					if (num > 0)
					{
						this.lastActivity = Environment.TickCount;
					}
					this.FindResponseEnd(null);
					if (this.buffer.Length > 0)
					{
						int num4;
						if (this.mode != ShellProcessingMode.Prompt)
						{
							num4 = this.TakeChar(Environment.TickCount - this.lastActivity > MarkerWaitThreshold);
							if (num4 == -3)
							{
								if (num == 0 && this.timeout > 0 && Environment.TickCount - this.lastActivity > this.timeout)
								{
									throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
								}
								Thread.Sleep(1);
								continue;
							}
						}
						else
						{
							num4 = this.TakeChar(false);
							if (num4 == 10 && this.buffer.Length < 32 && this.promptPosition < 0)
							{
								Thread.Sleep(LineSettleDelay);
							}
						}
						if (num4 != 13)
						{
							if (this.pendingChar == '\r')
							{
								switch (num4)
								{
								case -1:
									this.pendingChar = '\xFFFF';
									num4 = 10;
									break;
								case 10:
									this.pendingChar = '\xFFFF';
									break;
								default:
									this.pendingChar = (char)num4;
									num4 = 13;
									break;
								}
							}
							return (char)num4;
						}
						this.pendingChar = '\r';
					}
					else
					{
						if (num == 0 && this.timeout > 0 && Environment.TickCount - this.lastActivity > this.timeout)
						{
							throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
						}
						Thread.Sleep(0);
					}
				}
				char c = this.pendingChar;
				this.pendingChar = '\xFFFF';
				result = c;
			}
			finally
			{
				this.EndOperation();
			}
			return result;
		}
		private string ReadCore(bool readLine, bool lockOperation, bool decodeEscapes, bool ignoreEnd, params string[] questionPrompts)
		{
			if (this.mode == ShellProcessingMode.Prompt && this.prompt == null && (questionPrompts == null || questionPrompts.Length == 0) && !ignoreEnd)
			{
				throw new InvalidOperationException("Cannot perform operation, please specify the Prompt property first.");
			}
			if (lockOperation)
			{
				this.BeginOperation();
			}
			try
			{
				if (this.promptPosition != 0)
				{
					QuestionPromptMatcher matcher = QuestionPromptMatcher.Create(this.charset, questionPrompts);
					this.lastActivity = Environment.TickCount;
					int num = 0;
					while (true)
					{
						int num2 = this.ReceiveData(decodeEscapes);
						if (num2 < 0 && this.buffer.Length == 0)
						{
							return null;
						}
						bool flag = !ignoreEnd && this.FindResponseEnd(matcher);
						if (flag)
						{
							int num3 = this.markerFound ? PromptPollDelay : OutputPollDelay;
							if (this.stream.Poll(num3 * 1000) > 0)
							{
								this.promptPosition = -2;
								continue;
							}
						}
						if (!readLine)
						{
							if (flag)
							{
								return this.Take(this.promptPosition);
							}
						}
						else
						{
							if (flag && this.promptPosition < num)
							{
								if (this.promptPosition == 0)
								{
									return null;
								}
								return this.Take(this.promptPosition);
							}
							while (num < this.buffer.Length)
							{
								if (this.promptPosition == num)
								{
									if (num == 0)
									{
										return null;
									}
									return this.Take(num);
								}
								if (this.buffer[num] == '\n')
								{
									return this.Take(num + 1);
								}
								num++;
							}
							if (flag && !this.markerFound && this.promptPosition == this.buffer.Length)
							{
								return this.Take(this.promptPosition);
							}
						}
						if (num2 < 0)
						{
							return this.Take(this.buffer.Length);
						}
						if (num2 == 0)
						{
							if (this.timeout > 0 && Environment.TickCount - this.lastActivity > this.timeout)
							{
								throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
							}
							Thread.Sleep(0);
						}
					}
				}
				return null;
			}
			finally
			{
				if (lockOperation)
				{
					this.EndOperation();
				}
			}
		}
		public string ReadLine()
		{
			return this.ReadResponse(true, true, null);
		}
		public string ReadLine(params string[] questionPrompt)
		{
			return this.ReadResponse(true, true, questionPrompt);
		}
		private int ReceiveData(bool decodeEscapes)
		{
			bool flag = this.stripEscapeSequences && decodeEscapes;
			((ChannelStreamBase)this.stream).ProcessIncoming();
			int numBytes = this.stream.Poll(1000);
			if (numBytes <= 0)
			{
				if (numBytes != 0)
				{
					this.connected = false;
					return -1;
				}
				return 0;
			}
			else
			{
				if (!flag && !this.decoder.InSequence)
				{
					numBytes = this.stream.Read(this.buffer);
				}
				else
				{
					numBytes = this.stream.Read(this.rawBuffer);
					string text;
					if (!flag && this.decoder.InSequence)
					{
						int num = this.decoder.SkipSequence(this.rawBuffer);
						text = this.rawBuffer.ToString(num, this.rawBuffer.Length - num);
					}
					else
					{
						text = this.decoder.Strip(this.rawBuffer);
					}
					this.buffer.Append(text);
					this.rawBuffer.Length = 0;
				}
				this.lastActivity = Environment.TickCount;
				this.promptSearchText = null;
				if (this.promptPosition < 0)
				{
					this.promptPosition = -2;
				}
				return numBytes;
			}
		}
		private string Take(int length)
		{
			if (this.promptPosition >= 0 && this.promptPosition < length)
			{
				if (this.markerFound)
				{
					throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
				}
				this.promptPosition = -2;
			}
			string result = this.buffer.ToString(0, length);
			this.buffer.Remove(0, length);
			if (this.promptPosition > 0)
			{
				this.promptPosition -= length;
			}
			return result;
		}
		private int TakeChar(bool holdMarker)
		{
			if (this.promptPosition == 0)
			{
				if (this.markerFound)
				{
					return -1;
				}
				this.promptPosition = -2;
			}
			if (holdMarker)
			{
				bool flag = true;
				for (int i = 0; i < this.buffer.Length; i++)
				{
					if (i >= this.endMarker.Length)
					{
						return -3;
					}
					if (this.buffer[i] != this.endMarker[i])
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					return -3;
				}
			}
			char result = this.buffer[0];
			this.buffer.Remove(0, 1);
			if (this.promptPosition > 0)
			{
				this.promptPosition--;
			}
			return (int)result;
		}
		private void SkipPrompt()
		{
			if (this.promptPosition != 0)
			{
				throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
			}
			this.buffer.Remove(0, this.promptLength);
			this.promptPosition = -2;
		}
		public void SendBreak(int breakLength)
		{
			this.stream.SendBreak(breakLength);
		}
		public void SendCommand(string command)
		{
			this.SendCommandCore(command, false);
		}
		internal void SendCommandCore(string command, bool isPassword)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			for (int i = 0; i < command.Length; i++)
			{
				char c = command[i];
				if ((c >= '\u007f' && c <= '\u009f') || c < ' ')
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", new object[]
					{
						(int) command[i],
						i
					}), "command");
				}
			}
			if (command.EndsWith("\\"))
			{
				int num = command.Length - 1;
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", new object[]
				{
					(int) command[num],
					num
				}), "command");
			}
			this.BeginOperation();
			try
			{
				this.exitCode = 0;
				if (this.mode != ShellProcessingMode.Prompt)
				{
					if (this.promptPosition != 0)
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadToEnd method first).");
					}
					this.buffer.Remove(0, this.promptLength);
					this.promptPosition = -2;
					if (!this.markerFound)
					{
						this.SendText(command + "\n", true);
						if (this.echoesCommands)
						{
							this.ReadResponse(true, null);
						}
						return;
					}
					if (this.outputRedirect != null || this.commandSuffix != null)
					{
						int num = command.IndexOf('#');
						if (num >= 0)
						{
							command = command.Substring(0, num);
						}
					}
					if (this.commandPrefix != null)
					{
						command = this.commandPrefix + command;
					}
					if (this.outputRedirect != null && command.IndexOf('>') < 0)
					{
						command += this.outputRedirect;
					}
					if (this.commandSuffix != null)
					{
						command += this.commandSuffix;
					}
					bool flag = !this.echoesCommands || !this.isDosShell;
					this.SendText(command + "\n", flag);
					if (flag)
					{
						if (!this.echoesCommands)
						{
							return;
						}
						if (!this.isDosShell)
						{
							this.ReadResponse(false, null);
							if (this.promptPosition != 0)
							{
								if (this.stream.Poll(1000) >= 0)
								{
									throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process command.");
								}
							}
							else
							{
								this.buffer.Remove(0, this.promptLength);
								this.promptPosition = -2;
							}
							return;
						}
					}
				}
				else
				{
					if (this.promptPosition == -3)
					{
						this.promptPosition = -2;
						this.ReadResponse(false, null);
					}
					if (this.promptPosition != 0)
					{
						throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadToEnd method first).");
					}
					this.buffer.Remove(0, this.promptLength);
					this.promptPosition = -2;
					this.SendText(command + "\r", false);
				}
				try
				{
					while (command.Length > 0)
					{
						string text = this.ReadResponse(true, false, false, true, null);
						if (isPassword)
						{
							break;
						}
						if (!(text == string.Empty))
						{
							this.ReconstructEcho(this.echoDecoder, this.echoBuffer, text);
							if (this.echoBuffer.Length > 0 && command.StartsWith(this.echoBuffer.ToString()))
							{
								command = command.Substring(this.echoBuffer.Length);
							}
							else if (command + '\r' == this.echoBuffer.ToString())
							{
								command = string.Empty;
							}
							else
							{
								if (text != null || this.connected)
								{
									throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unable to process command.");
								}
								if (command.Equals("exit", StringComparison.OrdinalIgnoreCase))
								{
									break;
								}
								throw new TerminalException(TerminalExceptionStatus.ReceivingError, "Connection closed.");
							}
						}
					}
					this.promptPosition = -2;
				}
				finally
				{
					this.StripBuffer();
				}
			}
			finally
			{
				this.EndOperation();
			}
		}
		private void SendText(string text, bool decodeEscapes)
		{
			this.stream.Write(text);
			this.ReceiveData(decodeEscapes);
		}
		private static string TextToPattern(string value)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c < ' ')
				{
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", new object[]
					{
						(int) c,
						i
					}), "value");
				}
				if ("$()+.[\\^{}|*?".IndexOf(c) >= 0)
				{
					stringBuilder.Append('\\');
				}
				stringBuilder.Append(c);
			}
			stringBuilder.Append('$');
			return stringBuilder.ToString();
		}
		private void StripBuffer()
		{
			if (!this.stripEscapeSequences)
			{
				return;
			}
			string value = this.decoder.Strip(this.buffer);
			this.buffer.Length = 0;
			this.buffer.Append(value);
			this.promptSearchText = null;
		}
		private static int ParseExitCode(string text)
		{
			int result;
			int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out result);
			return result;
		}
		private string NormalizeResponse(string text, bool readLine)
		{
			if (text == null)
			{
				return null;
			}
			text = text.Replace("\r\n", "\n");
			if (readLine)
			{
				if (text[text.Length - 1] == '\n')
				{
					text = text.Substring(0, text.Length - 1);
				}
			}
			else
			{
				text = text.TrimEnd(new char[]
				{
					'\r'
				});
			}
			return text;
		}
		private void EndOperation()
		{
			object obj = this.syncRoot;
			lock (obj)
			{
				this.busy = false;
			}
		}

		public bool IsConnected
		{
			get
			{
				return this.connected;
			}
		}
		public Encoding Encoding
		{
			get
			{
				return this.charset.Encoding;
			}
			set
			{
				this.charset.Encoding = value;
			}
		}
		public bool IsCommandRunning
		{
			get
			{
				bool result;
				object obj = this.syncRoot;
				lock (obj)
				{
					if (!this.connected && this.buffer.Length == 0)
					{
						result = false;
					}
					else
					{
						if (this.promptPosition == -3)
						{
							result = false;
						}
						else
						{
							if (!this.markerFound)
							{
								result = true;
							}
							else
							{
								if (this.promptPosition != 0)
								{
									result = true;
								}
								else
								{
									result = false;
								}
							}
						}
					}
				}
				return result;
			}
		}
		public string DetectedPrompt
		{
			get
			{
				return this.detectedPrompt;
			}
		}
		internal string Prompt
		{
			get
			{
				return this.prompt;
			}
			set
			{
				this.prompt = value;
				if (value == null)
				{
					this.promptRegex = null;
					return;
				}
				if (value.StartsWith("regex:"))
				{
					value = value.Substring("regex:".Length);
					value = EnsureRegexAnchored(value);
				}
				else
				{
					if (value.StartsWith("mask:"))
					{
						value = value.Substring("mask:".Length);
						value = TerminalShell.MaskToPattern(value);
					}
					else
					{
						if (value.StartsWith("string:"))
						{
							value = value.Substring("string:".Length);
							value = TextToPattern(value);
						}
						else
						{
							value = TextToPattern(value);
						}
					}
				}
				this.promptRegex = new Regex(value, RegexOptions.Multiline);
			}
		}
		public bool StripEscapeSequences
		{
			get
			{
				return this.stripEscapeSequences;
			}
			set
			{
				this.stripEscapeSequences = value;
			}
		}
		public int Timeout
		{
			get
			{
				if (this.timeout == int.MaxValue)
				{
					return -1;
				}
				return this.timeout;
			}
			set
			{
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}
				if (value < 1)
				{
					this.timeout = -1;
					return;
				}
				if (value < 1000)
				{
					this.timeout = 1000;
					return;
				}
				this.timeout = value;
			}
		}
		public bool InvokeFromCurrentThreads
		{
			get
			{
				return this.invokeFromCurrentThreads;
			}
			set
			{
				this.invokeFromCurrentThreads = value;
			}
		}
		private static object InvokeAsyncMethod(object target, AsyncOperation asyncOperation, int methodId, params object[] args)
		{
			TerminalShell shell = (TerminalShell)target;
			switch ((AsyncMethod)methodId)
			{
			case AsyncMethod.ConsolePressKey:
				shell.Send((ConsoleKeyInfo)args[0]);
				return null;
			case AsyncMethod.ReadLine:
				return shell.ReadLine((string[])args[0]);
			case AsyncMethod.ReadToEnd:
				return shell.ReadToEnd((string[])args[0]);
			case AsyncMethod.SendCommand:
				shell.SendCommandCore((string)args[0], (bool)args[1]);
				return null;
			case AsyncMethod.ReadRawData:
				return shell.ReadRawData();
			case AsyncMethod.SendBreak:
				shell.SendBreak((int)args[0]);
				return null;
			case AsyncMethod.ExecuteCommand:
				return shell.ExecuteCommand((string)args[0]);
			case AsyncMethod.WriteRawData:
				shell.WriteRawData((string)args[0]);
				return null;
			default:
				throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "ShellBase"));
			}
		}
		[Category("Asynchronous Events"), Description("Occurs after a ReadLineAsync call has been completed."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ReadLineCompleted
		{
			add
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.readLineCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.readLineCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
			remove
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.readLineCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.readLineCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReadLineCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler asyncCompletedEventHandler = this.readLineCompleted;
			if (asyncCompletedEventHandler != null)
			{
				asyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task<string> ReadLineAsync(string[] questionPrompt, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 1, new object[] { questionPrompt });
		}
		public Task<string> ReadLineAsync(string[] questionPrompt, object userState)
		{
			return this.ReadLineAsync(questionPrompt, new ExtendedAsyncCompletedEventHandler<string>(this.OnReadLineCompleted), userState);
		}
		public Task<string> ReadLineAsync(string[] questionPrompt)
		{
			return this.ReadLineAsync(questionPrompt, new ExtendedAsyncCompletedEventHandler<string>(this.OnReadLineCompleted), null);
		}
		public virtual Task<string> ReadLineAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 1, new object[] { null });
		}
		public Task<string> ReadLineAsync(object userState)
		{
			return this.ReadLineAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadLineCompleted), userState);
		}
		public Task<string> ReadLineAsync()
		{
			return this.ReadLineAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadLineCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a ReadToEndAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> ReadToEndCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readToEndCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.readToEndCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readToEndCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.readToEndCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReadToEndCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readToEndCompleted;
			if (extendedAsyncCompletedEventHandler != null)
			{
				extendedAsyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task<string> ReadToEndAsync(string[] questionPrompt, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 2, new object[] { questionPrompt });
		}
		public Task<string> ReadToEndAsync(string[] questionPrompt, object userState)
		{
			return this.ReadToEndAsync(questionPrompt, new ExtendedAsyncCompletedEventHandler<string>(this.OnReadToEndCompleted), userState);
		}
		public Task<string> ReadToEndAsync(string[] questionPrompt)
		{
			return this.ReadToEndAsync(questionPrompt, new ExtendedAsyncCompletedEventHandler<string>(this.OnReadToEndCompleted), null);
		}
		public virtual Task<string> ReadToEndAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 2, new object[] { null });
		}
		public Task<string> ReadToEndAsync(object userState)
		{
			return this.ReadToEndAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadToEndCompleted), userState);
		}
		public Task<string> ReadToEndAsync()
		{
			return this.ReadToEndAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadToEndCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a ConsolePressKeyAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<object> ConsolePressKeyCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<object> extendedAsyncCompletedEventHandler = this.consolePressKeyCompleted;
				ExtendedAsyncCompletedEventHandler<object> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<object> value2 = (ExtendedAsyncCompletedEventHandler<object>)Delegate.Combine(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<object>>(ref this.consolePressKeyCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<object> extendedAsyncCompletedEventHandler = this.consolePressKeyCompleted;
				ExtendedAsyncCompletedEventHandler<object> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<object> value2 = (ExtendedAsyncCompletedEventHandler<object>)Delegate.Remove(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<object>>(ref this.consolePressKeyCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnConsolePressKeyCompleted(object sender, ExtendedAsyncCompletedEventArgs<object> e)
		{
			ExtendedAsyncCompletedEventHandler<object> extendedAsyncCompletedEventHandler = this.consolePressKeyCompleted;
			if (extendedAsyncCompletedEventHandler != null)
			{
				extendedAsyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task ConsolePressKeyAsync(ConsoleKeyInfo key, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
		{
			return AsyncTaskHelper.Start<object>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 0, new object[]
			{
				key
			});
		}
		public Task ConsolePressKeyAsync(ConsoleKeyInfo key, object userState)
		{
			return this.ConsolePressKeyAsync(key, new ExtendedAsyncCompletedEventHandler<object>(this.OnConsolePressKeyCompleted), userState);
		}
		public Task ConsolePressKeyAsync(ConsoleKeyInfo key)
		{
			return this.ConsolePressKeyAsync(key, new ExtendedAsyncCompletedEventHandler<object>(this.OnConsolePressKeyCompleted), null);
		}
		public virtual Task ConsolePressKeyAsync(FunctionKey key, ConsoleModifiers modifiers, ExtendedAsyncCompletedEventHandler<object> callback, object userState)
		{
			return this.ConsolePressKeyAsync(new ConsoleKeyInfo('\0', (ConsoleKey)key, (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift, (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt, (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control), callback, userState);
		}
		public Task ConsolePressKeyAsync(FunctionKey key, ConsoleModifiers modifiers, object userState)
		{
			return this.ConsolePressKeyAsync(key, modifiers, new ExtendedAsyncCompletedEventHandler<object>(this.OnConsolePressKeyCompleted), userState);
		}
		public Task ConsolePressKeyAsync(FunctionKey key, ConsoleModifiers modifiers)
		{
			return this.ConsolePressKeyAsync(key, modifiers, new ExtendedAsyncCompletedEventHandler<object>(this.OnConsolePressKeyCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a SendBreakAsync call has been completed."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendBreakCompleted
		{
			add
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendBreakCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendBreakCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
			remove
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendBreakCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendBreakCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendBreakCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendBreakCompleted;
			if (asyncCompletedEventHandler != null)
			{
				asyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task SendBreakAsync(int breakLength, AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncTaskHelper.Start(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 3, new object[]
			{
				breakLength
			});
		}
		public Task SendBreakAsync(int breakLength, object userState)
		{
			return this.SendBreakAsync(breakLength, new AsyncCompletedEventHandler(this.OnSendBreakCompleted), userState);
		}
		public Task SendBreakAsync(int breakLength)
		{
			return this.SendBreakAsync(breakLength, new AsyncCompletedEventHandler(this.OnSendBreakCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a ExecuteCommandAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> ExecuteCommandCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.executeCommandCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.executeCommandCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.executeCommandCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.executeCommandCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnExecuteCommandCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.executeCommandCompleted;
			if (extendedAsyncCompletedEventHandler != null)
			{
				extendedAsyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task<string> ExecuteCommandAsync(string command, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 7, new object[]
			{
				command
			});
		}
		public Task ExecuteCommandAsync(string command, object userState)
		{
			return this.ExecuteCommandAsync(command, new ExtendedAsyncCompletedEventHandler<string>(this.OnExecuteCommandCompleted), userState);
		}
		public Task ExecuteCommandAsync(string command)
		{
			return this.ExecuteCommandAsync(command, new ExtendedAsyncCompletedEventHandler<string>(this.OnExecuteCommandCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a SendCommandAsync call has been completed."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendCommandCompleted
		{
			add
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendCommandCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendCommandCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
			remove
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendCommandCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendCommandCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendCommandCompleted;
			if (asyncCompletedEventHandler != null)
			{
				asyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task SendCommandAsync(string command, AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncTaskHelper.Start(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 4, new object[]
			{
				command,
				false
			});
		}
		public Task SendCommandAsync(string command, object userState)
		{
			return this.SendCommandAsync(command, new AsyncCompletedEventHandler(this.OnSendCommandCompleted), userState);
		}
		public Task SendCommandAsync(string command)
		{
			return this.SendCommandAsync(command, new AsyncCompletedEventHandler(this.OnSendCommandCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a SendPasswordAsync call has been completed."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendPasswordCompleted
		{
			add
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendPasswordCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Combine(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendPasswordCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
			remove
			{
				AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendPasswordCompleted;
				AsyncCompletedEventHandler left;
				do
				{
					left = asyncCompletedEventHandler;
					AsyncCompletedEventHandler value2 = (AsyncCompletedEventHandler)Delegate.Remove(left, value);
					asyncCompletedEventHandler = Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.sendPasswordCompleted, value2, left);
				}
				while (asyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendPasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			AsyncCompletedEventHandler asyncCompletedEventHandler = this.sendPasswordCompleted;
			if (asyncCompletedEventHandler != null)
			{
				asyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task SendPasswordAsync(string command, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 4, new object[]
			{
				command,
				true
			});
		}
		public Task SendPasswordAsync(string command, object userState)
		{
			return this.SendPasswordAsync(command, new ExtendedAsyncCompletedEventHandler<string>(this.OnSendPasswordCompleted), userState);
		}
		public Task SendPasswordAsync(string command)
		{
			return this.SendPasswordAsync(command, new ExtendedAsyncCompletedEventHandler<string>(this.OnSendPasswordCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a WriteRawDataAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> WriteRawDataCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.writeRawDataCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.writeRawDataCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.writeRawDataCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.writeRawDataCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnWriteRawDataCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.writeRawDataCompleted;
			if (extendedAsyncCompletedEventHandler != null)
			{
				extendedAsyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task<string> WriteRawDataAsync(string rawData, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 5, new object[]
			{
				rawData
			});
		}
		public Task<string> WriteRawDataAsync(string rawData, object userState)
		{
			return this.WriteRawDataAsync(rawData, new ExtendedAsyncCompletedEventHandler<string>(this.OnWriteRawDataCompleted), userState);
		}
		public Task<string> WriteRawDataAsync(string rawData)
		{
			return this.WriteRawDataAsync(rawData, new ExtendedAsyncCompletedEventHandler<string>(this.OnWriteRawDataCompleted), null);
		}
		[Category("Asynchronous Events"), Description("Occurs after a ReadRawDataAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> ReadRawDataCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readRawDataCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.readRawDataCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readRawDataCompleted;
				ExtendedAsyncCompletedEventHandler<string> left;
				do
				{
					left = extendedAsyncCompletedEventHandler;
					ExtendedAsyncCompletedEventHandler<string> value2 = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(left, value);
					extendedAsyncCompletedEventHandler = Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<string>>(ref this.readRawDataCompleted, value2, left);
				}
				while (extendedAsyncCompletedEventHandler != left);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReadRawDataCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> extendedAsyncCompletedEventHandler = this.readRawDataCompleted;
			if (extendedAsyncCompletedEventHandler != null)
			{
				extendedAsyncCompletedEventHandler(sender, e);
			}
		}
		public virtual Task<string> ReadRawDataAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncTaskHelper.Start<string>(this, callback, userState, new AsyncMethodInvoker(InvokeAsyncMethod), 6, new object[0]);
		}
		public Task<string> ReadRawDataAsync(object userState)
		{
			return this.ReadRawDataAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadRawDataCompleted), userState);
		}
		public Task ReadRawDataAsync()
		{
			return this.ReadRawDataAsync(new ExtendedAsyncCompletedEventHandler<string>(this.OnReadRawDataCompleted), null);
		}
		public bool AutoProcessing
		{
			get
			{
				return this.mode == ShellProcessingMode.KnownShell;
			}
		}
		public void Send(ConsoleKeyInfo key)
		{
			if (this.keyEncoder == null)
			{
				this.keyEncoder = new VtKeyEncoder();
				this.keyEncoder.Charset = new TerminalCharset();
			}
			string s = this.keyEncoder.Encode(key);
			this.stream.Write(s);
		}
		public string ExecuteCommand(string command)
		{
			this.SendCommand(command);
			return this.ReadToEnd();
		}
		public void SendPassword(string password)
		{
			this.SendCommandCore(password, true);
		}
		public void WriteRawData(string rawData)
		{
			if (rawData == null)
			{
				throw new ArgumentNullException("rawData");
			}
			this.stream.Write(rawData);
		}
		public string ReadRawData()
		{
			StringBuilder stringBuilder = new StringBuilder();
			this.stream.Read(stringBuilder);
			return stringBuilder.ToString();
		}
		// The YMODEM file transfers over this shell's channel (VirtualTerminal.Transfers runs them over its data receiver).
		private FileTransfers transfers;
		public FileTransfers Transfers
		{
			get
			{
				if (this.transfers == null)
				{
					ShellTransferChannel channel = new ShellTransferChannel(this, this.stream);
					this.transfers = new FileTransfers(channel, channel, channel, channel);
				}
				return this.transfers;
			}
		}
		// Written for TerminalScript's wait loop: positive when data can be read, 0 when none came within the
		// milliseconds, negative when the channel closed (the shell is then no longer connected, as in ReceiveData).
		internal int PollRawData(int milliseconds)
		{
			int result = this.stream.Poll(Math.Min(milliseconds, int.MaxValue / 1000) * 1000);
			if (result < 0)
			{
				this.connected = false;
			}
			return result;
		}
		public void SetPrompt(string prompt, ShellPromptType promptType, params char[] stripEndingChars)
		{
			this.prompt = prompt;
			if (prompt == null)
			{
				this.promptRegex = null;
				return;
			}
			switch (promptType)
			{
			case ShellPromptType.RegularText:
				prompt = TextToPattern(prompt);
				break;
			case ShellPromptType.Mask:
				prompt = TerminalShell.MaskToPattern(prompt);
				break;
			case ShellPromptType.Regex:
				prompt = EnsureRegexAnchored(prompt);
				break;
			}
			this.promptRegex = new Regex(prompt, RegexOptions.Multiline);
			this.stripEndingChars = stripEndingChars;
		}
		private enum AsyncMethod
		{
			ConsolePressKey = 0,
			ReadLine = 1,
			ReadToEnd = 2,
			SendBreak = 3,
			SendCommand = 4,
			WriteRawData = 5,
			ReadRawData = 6,
			ExecuteCommand = 7
		}
	}
}
