using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Terminal {
    /// <summary>
    /// Represents a shell console-based interactive terminal connection.
    /// </summary>
    public abstract class TerminalShell : IAsyncMethodHost {

        /// <summary>
        /// FindPrompt looks only at the last 1024 characters of the buffer for a prompt. With 5000
        /// buffered characters, the search text starts at index 3976.
        /// </summary>
        private const int MaxPromptSearchLength = 1024;
        private const int PromptWaitShort = 50;
        private const int PromptWaitLong = 100;
        /// <summary>
        /// In auto mode, ReadCharWithoutStripping holds back a buffer that begins like the marker
        /// only after the input has been idle for longer than this many milliseconds.
        /// </summary>
        private const int PromptPrefixDelay = 500;
        /// <summary>
        /// In manual mode, after a short buffer ends a line with no prompt found,
        /// ReadCharWithoutStripping sleeps this many milliseconds so that a following prompt can
        /// arrive.
        /// </summary>
        private const int NewLineWaitDelay = 200;
        /// <summary>
        /// Represents the EndOfResponse constant.
        /// </summary>
        public const char EndOfResponse = '\uFFFF';

        // object to be used in synchronization logic
        private object _syncRoot;

        // connection status
        private bool _connected;

        //terminal specific private fields
        private ShellChannel _channel;
        private TerminalSettings _settings;
        private ProcessingMode _mode;
        private EscapeSequenceParser _outputParser;
        private EscapeSequenceParser _echoParser;
        /// <summary>
        /// Holds the Environment.TickCount of the last received data. The read loops measure their
        /// timeout against it.
        /// </summary>
        int _lastActivity;

        //command response specific private variables
        string _promptSearchText;
        /// <summary>
        /// Holds -3, -2, -1, or the index of the prompt in _buffer (see the class comment). When
        /// the prompt was found by regex, its index is counted back from the end of _buffer.
        /// </summary>
        int _promptPosition;
        /// <summary>
        /// Holds the number of characters the prompt takes up in _buffer, starting at
        /// _promptPosition. SendCommand and SkipPrompt remove exactly this many characters.
        /// </summary>
        int _promptLength;
        /// <summary>
        /// Is true when _promptPosition marks a real shell prompt. It is false when _promptPosition
        /// only marks a matched question prompt, which allows reading to carry on past it.
        /// </summary>
        bool _hasPrompt = false;

        //regex for prompt
        string _detectedPrompt;  //detected prompt
        int _exitCode; //detected last command exit code
        /// <summary>
        /// Holds the marker that DetectShell generates with ':' appended. The shell prints it,
        /// followed by the exit code, after each command.
        /// </summary>
        string _marker;  //prompt received from pre-login configuration script
        string _prompt;  //prompt set by the user
        /// <summary>
        /// Holds the characters trimmed from the end of the search text before a regex prompt
        /// match, and from the start of each echoed line.
        /// </summary>
        char[] _stripEndingChars;
        Regex _promptRegex;

        /// <summary>
        /// Is set by DetectShell when the remote side echoes sent commands back. In that case,
        /// SendCommand and FindPrompt must skip the echoed copy of the marker.
        /// </summary>
        bool _echoesCommands = false;

        //command specifics
        bool _dosShell = false;
        /// <summary>
        /// Is prepended to every command when the shell echoes commands. It prints the marker and
        /// the status of the previous command first.
        /// </summary>
        string _commandPrefix;
        /// <summary>
        /// Is appended to every command so that, after the command's output, the shell prints the
        /// marker and the exit code as a prompt line.
        /// </summary>
        string _commandSuffix;
        string _stderrRedirect;

        bool _stripEscapeSequences;
        KeyEncoder _keyEncoder;
        int _timeout = 60000;

        //response buffer
        StringBuilder _buffer = new StringBuilder();
        StringBuilder _echoBuffer = new StringBuilder();
        readonly StringBuilder _rawBuffer = new StringBuilder();

        /// <summary>
        /// Holds a character that ReadCharWithoutStripping read ahead. EndOfResponse means none is
        /// held, and '\r' means a carriage return is waiting to be paired with what follows it.
        /// </summary>
        char _pendingChar;

        /// <summary>
        /// The shellConnection argument is not used here. All setup goes through Initialize.
        /// </summary>
        internal TerminalShell(ShellConnectionInfo connectionInfo, IShellConnection shellConnection) {
            Initialize(connectionInfo);
        }

        internal void Initialize(ShellConnectionInfo connectionInfo) {
            // lock for internal synchronization logic
            _syncRoot = new object();
            _connected = true;
            _channel = new ShellChannel();
            _channel.Initialize(connectionInfo);

            _settings = new TerminalSettings();
            _channel.SetSettings(_settings);

            _outputParser = new EscapeSequenceParser(_settings);
            _echoParser = new EscapeSequenceParser(_settings);
            // With DeferInitialResponse, the position starts at -3. IsCommandRunning then reports
            // false, and manual-mode SendCommand first reads and discards the pending response.
            if ((connectionInfo.Options & ShellOptions.DeferInitialResponse) != 0) {
                _promptPosition = -3;
            } else {
                _promptPosition = -2;
            }
            if ((connectionInfo.Options & ShellOptions.RawMode) != 0) {
                _mode = ProcessingMode.Raw;
            }
            //VT character processing
            _stripEscapeSequences = true;
            // EndOfResponse is used as the "no pending character" value for
            // ReadCharWithoutStripping.
            _pendingChar = EndOfResponse;
        }


        // detects the shell flavour and how it reports exit codes
        internal void DetectShell() {
            // DetectShell sends its own probe commands, so it sets the state to "at prompt, auto
            // mode, no user prompt". This lets WriteCommand accept the first probe.
            _promptPosition = 0;
            _promptRegex = null;
            _prompt = null;
            _mode = ProcessingMode.Auto;

            string marker, response, shellName, statusVariable;

            //create a unique identifier to preserve prompt if welcome message or some other messages are printed
            int tick = Environment.TickCount;
            // The marker takes the form "qz-" followed by the tick count as eight hex digits and
            // '-'. For example, a tick of 0x1A2B gives "qz-00001A2B-", and _marker becomes
            // "qz-00001A2B-:". The tick count makes it unlikely that banner text contains the
            // marker.
            marker = "qz-" + tick.ToString("X8", CultureInfo.InvariantCulture) + "-";
            _marker = marker + ":";

            // The shell prints "y" followed by the marker and ":0". The marker is found at index
            // 1, so the response before the prompt is "y". If the shell echoes the typed command,
            // the text read first ends with "echo y" instead.
            WriteCommand("echo y" + marker + ":0");
            response = ReadResponse(false, null);

            if (response == null) {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - echo command not supported.");
            }
            // An echoing shell leaves the echoed command before the real output. Skipping the
            // prompt that was found in the echo and reading again must then give exactly "y".
            if (response.EndsWith("echo y")) {
                _echoesCommands = true;
                SkipPrompt();
                response = ReadResponse(false, null);
                if (response != "y") {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unexpected echo command output.");
                }
            }

            // Shell errors are ignored during this probe, because csh-like shells reject "$?" with
            // one of the two messages that are passed as question prompts.
            _channel.IgnoreErrors = true;
            WriteCommand("echo $? ; echo " + marker + ":0");
            response = ReadResponse(false, "Illegal variable name.", "Variable syntax");
            // A DOS-like shell prints the rest of the line literally, because it does not expand
            // "$?" or treat ';' as a separator. Such a shell also echoes the line, so the response
            // stops at the marker inside that echo.
            if (response == "$? ; echo ") {
                // DOS-like shell
                _channel.IgnoreErrors = false;
                // Setting PROMPT to the marker makes each DOS prompt the marker itself. FindPrompt
                // then treats it as the prompt without looking for an exit code after it.
                WriteCommand("set PROMPT=" + _marker);
                _dosShell = true;
                response = ReadResponse(false, null);
                // check that the exit code is reported
                WriteCommand("echo %ERRORLEVEL%");
                response = ReadResponse(false, null);
                // A fresh DOS session must report errorlevel 0 on the first line. Otherwise the
                // shell is rejected.
                if (!response.StartsWith("0\n")) {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - looks DOS-like but does not report exit code.");
                }
                // On a DOS shell, stderr is merged into stdout and no marker echo is appended.
                // GetExitCode asks for %ERRORLEVEL% separately instead.
                _commandSuffix = " 2>&1";
                return;
            }

            shellName = null;
            statusVariable = "?";
            switch (response) {
                // csh and tcsh answer "$?" with one of these errors, and their status variable is
                // "status".
                case "Variable syntax\n":
                case "Illegal variable name.\n":
                    //csh, tcsh
                    _hasPrompt = true;
                    shellName = "-csh";
                    statusVariable = "status";
                    break;
                default:
                    _channel.IgnoreErrors = false;
                    // An empty line means "$?" expanded to nothing. The probe is repeated with
                    // "$status", and that must print "0".
                    if (response == "\n") {
                        WriteCommand("echo $status ; echo " + marker + ":0");
                        response = ReadResponse(false, null);
                        statusVariable = "status";
                    }
                    if (response != "0\n") {
                        throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable to determine exit code.");
                    }
                    break;
            }

            // For example, with status variable "?" the suffix is " ; echo qz-00001A2B-:$?". A
            // command ending with exit code 2 then produces the prompt line "qz-00001A2B-:2".
            _commandSuffix = " ; echo " + marker + ":$" + statusVariable;
            // The shell name is probed only when commands are not echoed. An echoing shell gets
            // the status echo as a prefix instead of the suffix handling below.
            if (!_echoesCommands) {

                if (shellName == null) {
                    WriteCommand("echo $0");
                    response = ReadResponse(false, null);
                    // Login shells report $0 with a leading '-', which the cases below rely on.
                    shellName = response.TrimEnd(new char[] {'\n', '\r'});
                    switch (shellName) {
                        case "-csh":
                        case "-tcsh":
                            _stderrRedirect = " >& /dev/stdout";
                            break;
                        case "-sh":
                        case "-ksh":
                        case "-bash":
                            // If "echo 0 >&2" shows nothing, stderr does not reach this channel. "
                            // 2>&1" is then added in front of the suffix, so that the marker echo
                            // still follows the redirected command.
                            WriteCommand("echo 0 >&2");
                            response = ReadResponse(false, null);
                            if (response.Length == 0) {
                                _commandSuffix = " 2>&1" + _commandSuffix;
                                break;
                            }
                            if (response != "0\n") {
                                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unsupported shell - unable read response.");
                            }
                            break;
                        default:
                            throw new TerminalException(TerminalExceptionStatus.OperationFailure, string.Format("Unsupported shell '{0}'.", response));
                    }
                }
            } else {
                // With an echoing shell, the prefix prints the marker and the previous status
                // before each command. FindPrompt skips the echoed copy because the character
                // after the marker is '$'.
                _commandPrefix = "echo " + _marker + ":$" + statusVariable + " ; ";
            }

            // unset TERM to prevent output prompt check disruption in presence of termcap terminal codes
            WriteCommand("unset TERM");
            response = ReadResponse(false, null);
        }

        /// <summary>
        /// Removes escape sequences from the whole buffer. _promptSearchText is cleared because its
        /// cached text no longer matches the buffer.
        /// </summary>
        private void StripBuffer() {
            if (!_stripEscapeSequences) {
                return;
            }
            // removes virtual terminal a.k.a. ISO 6429, ANSI X3.64, ECMA-48
            string stripped = _outputParser.Strip(_buffer);
            // _promptPosition is not adjusted here. Callers run this only when the position is
            // about to be searched again.
            _buffer.Length = 0;
            _buffer.Append(stripped);
            _promptSearchText = null;
        }

        /// <summary>
        /// Rebuilds on screen, into output, the line that the terminal displays for text, so that
        /// an echoed command can be compared with what was sent. Cursor movements are applied, and
        /// carriage-return overwrites restart the line. A null text leaves output empty.
        /// </summary>
        private void ProcessEcho(EscapeSequenceParser parser, StringBuilder output, string text) {
            parser.Reset();
            output.Length = 0;
            if (text == null) {
                return;
            }
            // A cursor-down sequence moves the rest of the text one or more full rows further on.
            // This many following characters or forward moves are dropped so that the wrapped echo
            // joins up without gaps.
            int skipCount = 0;

            for (int i = 0; i < text.Length; i++) {
                // A space followed by '\r' or backspace is a terminal's wrap or erase trick, so
                // both characters are skipped.
                if (text[i] == '\x0020' && i + 1 < text.Length) {
                    if (text[i + 1] == '\r' || text[i + 1] == '\x0008') {
                        i++;
                        continue;
                    }
                }
                if (text[i] == '\r') {
                    // A trailing '\r' ends processing and leaves output as it is.
                    if (i + 1 == text.Length) {
                        return;
                    }
                    if (text[i + 1] == '\r') {
                        continue;
                    }
                    // A '\r' after some output means the terminal redrew the line. The remaining
                    // text, cleaned of the same wrap tricks, is processed again from its start.
                    if (output.Length > 0) {
                        //skip overwrite echo  in case of Unix TERM != DUMB
                        text = text.Substring(i + 1).Replace("\x0020\r", "").Replace("\x0020\x0008", "");
                        i = -1;
                        string echo = output.ToString();
                        // If the redrawn text ends with what was already rebuilt and is preceded
                        // by the prompt, the line only repeats the echo after the prompt. The
                        // rebuilt output is then kept.
                        if (text.EndsWith(echo, StringComparison.Ordinal)) {
                            // Very bad: cannot distinguish echo from actual data that matches previously sent command!!
                            // Presumes that the data is on the same line
                            string rest = text.Remove(text.Length - echo.Length);
                            Match match = FindLastMatch(_promptRegex, rest);
                            if (match != null) {
                                if (match.Index + match.Length == rest.Length) {
                                    return;
                                }
                            }
                        }

                        output.Length = 0;
                        continue;
                    }
                }
                if (parser.Process(text[i])) {
                    if (parser.IsCursorDown) {
                        // For example, with 80 columns and a two-line move, the next 160
                        // characters or forward moves are skipped.
                        skipCount = _channel.Columns * parser.LineCount;
                        if (i + 1 < text.Length) {
                            if (text[i + 1] == '\r' || text[i + 1] == '\x0008') {
                                i++;
                            }
                        }
                    } else if (parser.IsCursorForward) {
                        int count = parser.ForwardCount;
                        // Forward moves first use up any pending skip count. Only the remainder
                        // becomes spaces. For example, a skip of 100 and a move of 30 leave a skip
                        // of 70 and add nothing.
                        if (skipCount > 0) {
                            if (count < skipCount) {
                                skipCount -= count;
                                count = 0;
                            } else {
                                count -= skipCount;
                                skipCount = 0;
                            }
                        }

                        if (count > 0) {
                            output.Append('\x0020', count);
                        }
                    } else if (parser.IsCursorBackward) {
                        int count = parser.BackwardCount;
                        // A backward move past the start of the line clears the line instead of
                        // making its length negative.
                        if (count > output.Length) {
                            output.Length = 0;
                        } else {
                            output.Length -= count;
                        }
                    }
                } else if (skipCount > 0) {
                    skipCount--;
                } else {
                    output.Append(text[i]);
                }
            }
        }

        /// <summary>
        /// The command is written first and one receive follows at once, so that the echo or
        /// response starts to collect in _buffer.
        /// </summary>
        private void SendAndReceive(string command, bool strip) {
            _channel.Write(command);
            ReceiveData(strip);
        }

        //Return values: >0 => success or 0 => wait or -1 => connection closed
        private int ReceiveData(bool strip) {
            // Returns the positive count of received data, 0 when nothing arrived within the poll,
            // or -1 when the channel is closed; the -1 case also clears _connected.
            bool stripNow = (_stripEscapeSequences && strip);

            int received = (_channel.Poll(1000));
            if (received > 0) {
                // Data goes straight into _buffer only when no stripping is wanted and no escape
                // sequence is open from an earlier chunk. Otherwise it is staged in _rawBuffer so
                // that the parser can finish or skip the sequence across chunk borders.
                if (!stripNow && !_outputParser.HasPendingSequence) {
                    received = _channel.Read(_buffer);
                } else {
                    received = _channel.Read(_rawBuffer);
                    string data;
                    if (!stripNow && _outputParser.HasPendingSequence) {
                        // Without stripping, only the tail of an escape sequence left open by the
                        // previous chunk is dropped. The rest is kept as received.
                        int start = _outputParser.SkipPendingSequence(_rawBuffer);
                        data = _rawBuffer.ToString(start, _rawBuffer.Length - start);
                    } else {
                        data = _outputParser.Strip(_rawBuffer);
                    }
                    _buffer.Append(data);
                    _rawBuffer.Length = 0;
                }

                _lastActivity = Environment.TickCount;
                // New data invalidates the cached search text. A position of -1 or -3 becomes -2
                // so that FindPrompt searches again, while a found position is kept.
                _promptSearchText = null;
                if (_promptPosition < 0) {
                    _promptPosition = -2;
                }
                return received;
            }
            if (received == 0) {
                return 0;
            }

            _connected = false;
            return -1;
        }

        // initiate internal processing for Prompt and fill positions where possible
        private bool FindPrompt(QuestionPromptMatcher questions) {
            if (_promptPosition >= 0) {
                return true;
            }
            if (_promptPosition == -1) {
                return false;
            }

            if (_mode == ProcessingMode.Auto) {
                //find regular text prompt
                if (_marker != null) {
                    int nIndex = -1;
                    // The marker must fit completely before the end of the buffer. For a
                    // 14-character marker in a 20-character buffer, start positions 0 through 6
                    // are tried.
                    int nStop = _buffer.Length + 1 - _marker.Length;
                    int nExtraCount = 0;
                    for (int j = 0; j < nStop; j++) {
                        if (_buffer[j] == _marker[0]) {
                            nIndex = j;
                            nExtraCount = 0;

                            for (int k = 1; k < _marker.Length; k++) {
                                char ch = _buffer[j + k];
                                // DOS consoles can wrap the prompt, which puts '\r' or '\n' inside
                                // the marker. Those characters are skipped and counted in
                                // nExtraCount, so the marker characters are compared without them.
                                if (_dosShell) {
                                    if (ch == '\r' || ch == '\n') {
                                        nExtraCount++;
                                        continue;
                                    }
                                }

                                if (ch != _marker[k - nExtraCount]) {
                                    nIndex = -1;
                                    break;
                                }
                            }
                            if (nIndex >= 0) {
                                // The echoed prefix command contains the marker followed by '$'
                                // (as in "$?"), while the real output has a digit there. That
                                // occurrence is skipped and the search goes on.
                                if (_echoesCommands && !_dosShell && nExtraCount == 0 && nIndex + _marker.Length < _buffer.Length && _buffer[nIndex + _marker.Length] == '$') {
                                    nIndex = -1;
                                    continue;
                                } else {
                                    break;
                                }
                            }
                        }
                    }
                    if (nIndex >= 0) {
                        // The DOS prompt is the marker itself, plus any line breaks inside it. No
                        // exit code follows it.
                        if (_dosShell) {
                            _promptPosition = nIndex;
                            _promptLength = _marker.Length + nExtraCount;
                            _hasPrompt = true;
                            return true;
                        }

                        StringBuilder sb = new StringBuilder();
                        // For Unix shells, the prompt runs from the marker to the next '\n', and
                        // the text in between is the exit code. For example, "qz-00001A2B-:127\n"
                        // gives exit code 127. If the '\n' has not arrived yet, the search falls
                        // through and waits for more data.
                        for (int i = nIndex + _marker.Length; i < _buffer.Length; i++) {
                            char value = _buffer[i];
                            if (value == '\n') {
                                // return position in the buffer
                                _promptPosition = nIndex;
                                _promptLength = i + 1 - nIndex;
                                _hasPrompt = true;
                                if (sb.Length > 0) {
                                    _exitCode = ParseExitCode(sb.ToString());
                                }
                                return true;
                            }
                            sb.Append(value);
                        }
                    }
                }
                // Auto mode with no question prompts ends here. The user regex is not used in auto
                // mode.
                if (questions == null) {
                    _promptPosition = -1;
                    return false;
                }
            }

            // The cached tail is rebuilt when it is missing or longer than the buffer, that is,
            // after text was taken from the buffer.
            if (_promptSearchText == null || _promptSearchText.Length > _buffer.Length) {
                int nLen = _buffer.Length;
                _promptSearchText = _buffer.ToString(Math.Max(nLen - MaxPromptSearchLength, 0), Math.Min(nLen, MaxPromptSearchLength));
            }

            //find regex prompt
            if (_mode == ProcessingMode.Manual && _promptRegex != null) {
                XTrace.WriteLine(this, TraceEventType.Verbose, "Response", "Finding Prompt in response: {0}", _promptSearchText);

                Match match = null;

                string strippedString = null;
                if (_stripEndingChars != null && _stripEndingChars.Length > 0) {
                    strippedString = _promptSearchText.TrimEnd(_stripEndingChars);
                    match = FindLastMatch(_promptRegex, strippedString);
                } else {
                    match = FindLastMatch(_promptRegex, _promptSearchText);
                }

                if (match != null) {
                    // the search text may end with '\r'
                    int nIdx = GetPromptLength(_promptSearchText, match.Index);
                    //return position relative to the end of StringBuilder
                    _promptPosition = _buffer.Length - nIdx;
                    _promptLength = nIdx;
                    if (strippedString != null) {
                        // Trimmed ending characters are not part of the prompt. They remain in the
                        // buffer after it.
                        _promptLength -= _promptSearchText.Length - strippedString.Length;
                    }
                    _detectedPrompt = _buffer.ToString(_promptPosition, _promptLength);
                    _hasPrompt = true;
                    return true;
                }
            }

            // find prompt in pre login configuration script
            // any \r or \n char are probably just echos in controlled environments

            _promptSearchText = _promptSearchText.Replace("\r", "");
            _promptSearchText = _promptSearchText.Replace("\n", "");
            if (questions != null) {
                if (questions.IsMatch(_promptSearchText)) {
                    // A question match puts the position at the end of the buffer with zero length
                    // and _hasPrompt false. The caller returns everything read, and the next read
                    // goes on after the user's answer.
                    _promptPosition = _buffer.Length;
                    _promptLength = 0;
                    _hasPrompt = false;
                    return true;
                }
            }

            _promptPosition = -1;
            return false;
        }

        //find regex prompt
        private Match FindLastMatch(Regex regex, string text) {
            if (text.Length == 0) {
                return null;
            }
            Match match = null;
            for (Match match2 = regex.Match(text); match2.Success && match2.Length > 0; match2 = regex.Match(text, match2.Index + 1)) {
                match = match2;
            }
            return match;
        }

        /// <summary>
        /// Returns the prompt's length counted from index to the end of text. If the prompt follows
        /// a '\r', and an earlier copy of the same tail is separated from it only by whitespace,
        /// the length is taken from that earlier copy. This covers a prompt redrawn on the same
        /// line.
        /// </summary>
        private int GetPromptLength(string text, int index) {
            int ret = text.Length - index;
            // Only applied when more text precedes the match than follows it, and the character
            // before the match is '\r'.
            if (index > ret && text[index - 1] == '\r') {
                string suffix = text.Substring(index);
                int nMatchIdx = text.LastIndexOf(suffix, index - 1);
                if (nMatchIdx >= 0) {
                    // test for carrige return overwriting
                    int nStart = nMatchIdx + ret;
                    string gap = text.Substring(nStart, index - 1 - nStart);
                    if (gap.Trim().Length == 0) {
                        ret = text.Length - nMatchIdx;
                    }
                }
            }
            return ret;
        }

        //retrieve the next character from the buffer
        private int ReadNextChar(bool checkMarker) {
            if (_promptPosition == 0) {
                if (_hasPrompt) {
                    return -1;
                }
                // A zero position that marks only a question prompt is dropped, and reading goes
                // on past it.
                _promptPosition = -2;
            }

            if (checkMarker) {
                bool isPrefix = true;
                for (int i = 0; i < _buffer.Length; i++) {
                    // Once the whole marker has matched at the start, the marker is complete and
                    // is held back for FindPrompt.
                    if (i >= _marker.Length) {
                        // do not generate an infinite loop
                        return -3;
                    }
                    if (_buffer[i] != _marker[i]) {
                        isPrefix = false;
                        break;
                    }
                }

                if (isPrefix) {
                    return -3;
                }
            }

            char ch = _buffer[0];
            _buffer.Remove(0, 1);
            // A prompt index after the removed character moves down by one.
            if (_promptPosition > 0) {
                _promptPosition--;
            }

            return (int)ch;
        }

        /// <summary>
        /// Removes and returns the first length characters of the buffer. Taking text beyond a real
        /// prompt throws, because that would split the prompt. Taking past a question-prompt
        /// position only resets the position to -2.
        /// </summary>
        private string TakeResponse(int length) {
            if (_promptPosition >= 0 && _promptPosition < length) {
                if (_hasPrompt) {
                    throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
                }
                _promptPosition = -2;
            }
            string result = _buffer.ToString(0, length);
            _buffer.Remove(0, length);
            // The remaining prompt index is shifted by the removed length. When the text removed
            // reaches exactly the prompt, the index becomes 0.
            if (_promptPosition > 0) {
                _promptPosition -= length;
            }
            return result;
        }

        /// <summary>
        /// May be called only when the buffer starts at the prompt. It drops the prompt and marks
        /// the buffer to be searched again.
        /// </summary>
        private void SkipPrompt() {
            if (_promptPosition != 0) {
                throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process response.");
            }
            _buffer.Remove(0, _promptLength);
            _promptPosition = -2;
        }

        private string ReadResponse(bool readLine, params string[] questionPrompts) {
            string response = ReadResponseCore(readLine, false, true, false, questionPrompts);
            return NormalizeResponse(response, readLine);
        }

        private string ReadResponse(bool readLine, bool lockOperation, params string[] questionPrompts) {
            string response = ReadResponseCore(readLine, lockOperation, true, false, questionPrompts);
            return NormalizeResponse(response, readLine);
        }

        private string ReadResponse(bool readLine, bool lockOperation, bool strip, params string[] questionPrompts) {
            string response = ReadResponseCore(readLine, lockOperation, strip, false, questionPrompts);
            return NormalizeResponse(response, readLine);
        }

        private string ReadResponse(bool readLine, bool lockOperation, bool strip, bool ignorePrompt, params string[] questionPrompts) {
            string response = ReadResponseCore(readLine, lockOperation, strip, ignorePrompt, questionPrompts);
            return NormalizeResponse(response, readLine);
        }

        /// <summary>
        /// Reads until the prompt and returns the text before it. With readLine, it returns one
        /// line, or the text before the prompt if that comes first. It returns null when the buffer
        /// is already at the prompt, or when the connection is closed with nothing buffered. With
        /// ignorePrompt, no prompt search is done at all.
        /// </summary>
        private string ReadResponseCore(bool readLine, bool lockOperation, bool strip, bool ignorePrompt, params string[] questionPrompts) {
            if (_mode == ProcessingMode.Manual) {
                // In manual mode, a read needs either a prompt regex or question prompts, because
                // otherwise the end of the response could never be found.
                if (_prompt == null && (questionPrompts == null || questionPrompts.Length == 0)) {
                    if (!ignorePrompt) {
                        throw new InvalidOperationException("Cannot perform operation, please specify the Prompt property first.");
                    }
                }
            }

            // enter lock
            if (lockOperation) {
                BeginOperation();
            }
            try {
                // A position of 0 means the previous response was fully read, so no read is
                // started that would wait until the timeout.
                if (_promptPosition == 0) { // no command or fully consumed, nothing to do
                    return (string)null;
                }
                int nExpired;

                QuestionPromptMatcher questions = QuestionPromptMatcher.Create(_settings, questionPrompts);

                _lastActivity = Environment.TickCount;
                // nIndex is kept between loop passes, so buffered text that was already checked
                // for '\n' is not scanned again.
                int nIndex = 0;
                do {
                    int nResult = ReceiveData(strip);
                    if (nResult < 0 && _buffer.Length == 0) {                        
                        return (string)null;
                    }
                    bool promptFound = (!ignorePrompt && FindPrompt(questions));
                    if (promptFound) {
                        // After a prompt seems to be found, the code waits once more for data. If
                        // more text arrives, the match was not the end of the output, and the
                        // search is done again. The wait value is multiplied by 1000 before it is
                        // passed to Poll.
                        int nSleep = _hasPrompt ? PromptWaitShort : PromptWaitLong;
                        if (_channel.Poll(nSleep * 1000) > 0) {
                            _promptPosition = -2;
                            continue;
                        }
                    }
                    if (!readLine) {
                        if (promptFound) {
                            return TakeResponse(_promptPosition);
                        }
                    } else {
                        // When the prompt lies before the scan point, everything up to the prompt
                        // is returned. An immediate prompt gives null.
                        if (promptFound && _promptPosition < nIndex) {
                            if (_promptPosition == 0) { // immediate prompt match
                                return (string)null;
                            }
                            return TakeResponse(_promptPosition);
                        }
                        while (nIndex < _buffer.Length) {
                            if (nIndex == _promptPosition) {
                                if (nIndex == 0) {
                                    return (string)null;
                                }
                                return TakeResponse(nIndex);
                            }
                            if (_buffer[nIndex] == '\n') {
                                return TakeResponse(nIndex + 1);
                            }
                            nIndex++;
                        }
                        // A question prompt sits at the very end of the buffer without a line
                        // break, so the question text is returned as the line.
                        if (promptFound && !_hasPrompt && _promptPosition == _buffer.Length) {
                            return TakeResponse(_promptPosition);
                        }
                    }
                    // On a closed connection, the rest of the buffer is returned without a prompt.
                    if (nResult < 0) {
                        return TakeResponse(_buffer.Length);
                    } else if (nResult == 0) {
                        nExpired = Environment.TickCount - _lastActivity;
                        // The timeout counts from the last received data, not from the start of
                        // the call, so a slow but active command never times out. A timeout of -1
                        // disables the check.
                        if (_timeout > 0 && nExpired > _timeout) {
                            throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                        }
                        System.Threading.Thread.Sleep(0);
                    }
                } while (true);
            } finally {
                //exit lock
                if (lockOperation) {
                    EndOperation();
                }
            }
        }

        /// <summary>
        /// For a line read, CRLF is turned into LF and a single trailing '\n' is dropped. For other
        /// reads, trailing '\r' characters are trimmed. Null stays null. The line case assumes a
        /// non-empty response.
        /// </summary>
        private string NormalizeResponse(string response, bool trimNewLine) {
            if (response == null) {
                return null;
            }
            response = response.Replace("\r\n", "\n");
            if (trimNewLine) {
                if (response[response.Length - 1] == '\n') {
                    response = response.Substring(0, response.Length - 1);
                }
            } else {
                response = response.TrimEnd(new char[] { '\r' });
            }

            return response;
        }

        /// <summary>
        /// NumberStyles.None accepts digits only, with no sign or whitespace. Any text that fails
        /// to parse gives 0.
        /// </summary>
        private static int ParseExitCode(string response) {
            int result;
            int.TryParse(response.TrimEnd('\r'), NumberStyles.None, CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// The monitor is held only while the busy flag is checked and set. A second operation that
        /// starts while one is running throws at once instead of waiting. Every successful call
        /// must be matched by EndOperation.
        /// </summary>
        private void BeginOperation() {
            bool flag = false;
            object obj = _syncRoot;
            try {
                Monitor.Enter(obj, ref flag);
                if (_busy) {
                    throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Another operation is pending.");
                }
                _busy = true;
            } finally {
                if (flag) {
                    Monitor.Exit(obj);
                }
            }
        }

        private void EndOperation() {
            bool flag = false;
            object obj = _syncRoot;
            try {
                Monitor.Enter(obj, ref flag);
                _busy = false;
            } finally {
                if (flag) {
                    Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Is true while a read or write operation is in progress. Only BeginOperation and
        /// EndOperation change it, under _syncRoot.
        /// </summary>
        bool _busy;
        AsyncOperation _asyncOperation;
        AsyncCompletedEventHandler _readLineCompleted;
        ExtendedAsyncCompletedEventHandler<string> _readToEndCompleted;
        ExtendedAsyncCompletedEventHandler<object> _consolePressKeyCompleted;
        AsyncCompletedEventHandler _sendBreakCompleted;
        ExtendedAsyncCompletedEventHandler<string> _executeCommandCompleted;
        AsyncCompletedEventHandler _writeCommandCompleted;
        AsyncCompletedEventHandler _writePasswordCompleted;
        ExtendedAsyncCompletedEventHandler<string> _writeRawDataCompleted;
        ExtendedAsyncCompletedEventHandler<string> _readRawDataCompleted;

        /// <summary>
        /// Maps the integer method id passed through AsyncMethodRunner to the synchronous method
        /// that InvokeAsyncMethod calls. WritePassword has no entry of its own: it uses
        /// WriteCommand with a true flag.
        /// </summary>
        private enum AsyncMethod {
            ConsolePressKey,
            ReadLine,
            ReadToEnd,
            SendBreak,
            WriteCommand,
            WriteRawData,
            ReadRawData,
            ExecuteCommand,
        }

        AsyncOperation IAsyncMethodHost.AsyncOperation {
            get {
                return _asyncOperation;
            }
            set {
                _asyncOperation = value;
            }
        }

        /// <summary>
        /// Runs on the async runner with the arguments as they were boxed by the Async overloads.
        /// The casts must match the order in which those overloads pass the arguments.
        /// </summary>
        static object InvokeAsyncMethod(object target, AsyncOperation operation, int methodId, params object[] args) {
            TerminalShell instance = (TerminalShell)target;
            switch ((AsyncMethod)methodId) {
                case AsyncMethod.ConsolePressKey:
                    instance.ConsolePressKey((ConsoleKeyInfo)(args[0]));
                    return null;
                case AsyncMethod.ReadLine:
                    return instance.ReadLine((string[])(args[0]));
                case AsyncMethod.ReadToEnd:
                    return instance.ReadToEnd((string[])(args[0]));
                case AsyncMethod.SendBreak:
                    instance.SendBreak((Int32)(args[0]));
                    return null;
                case AsyncMethod.WriteCommand:
                    // The second argument selects password mode, which is false for
                    // WriteCommandAsync and true for WritePasswordAsync.
                    instance.SendCommand((String)(args[0]), (Boolean)(args[1]));
                    return null;
                case AsyncMethod.WriteRawData:
                    instance.WriteRawData((string)(args[0]));
                    return null;
                case AsyncMethod.ReadRawData:
                    return instance.ReadRawData();
                case AsyncMethod.ExecuteCommand:
                    return instance.ExecuteCommand((string)(args[0]));
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "ShellBase"));
            }
        }

        /// <summary>
        /// Occurs when an asynchronous call of the system to read a line from the input of the current process completes.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a ReadLineAsync call has been completed.")]
        public event AsyncCompletedEventHandler ReadLineCompleted {
            // This add and remove pattern retries Delegate.Combine or Delegate.Remove with
            // Interlocked.CompareExchange until no other thread changed the field in between. This
            // gives lock-free subscription. The event methods for the other events below use the
            // same pattern.
            add {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _readLineCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readLineCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _readLineCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readLineCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="ReadLineCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs" /> object containing event data.</param>
        protected virtual void OnReadLineCompleted(Object sender, AsyncCompletedEventArgs e) {
            // The handler is copied to a local first, so that a concurrent unsubscribe between the
            // null check and the call cannot cause a null call.
            var Temp = _readLineCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="questionPrompt">Question prompt pass-through parameter - see <see cref="ReadLine(string[])" />.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public virtual Task<String> ReadLineAsync(String[] questionPrompt, ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ReadLine, new object[] { questionPrompt });
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadLineCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="questionPrompt">Question prompt pass-through parameter - see <see cref="ReadLine(string[])" />.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task<String> ReadLineAsync(String[] questionPrompt, Object userState) {
            return ReadLineAsync(questionPrompt, OnReadLineCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadLineCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task<String> ReadLineAsync(String[] questionPrompt) {
            return ReadLineAsync(questionPrompt, OnReadLineCompleted, null);
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public virtual Task<String> ReadLineAsync(ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            // The null argument reaches ReadLine as an empty question list.
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ReadLine, new object[] { null });
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadLineCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task<String> ReadLineAsync(Object userState) {
            return ReadLineAsync(OnReadLineCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadLineCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task<String> ReadLineAsync() {
            return ReadLineAsync(OnReadLineCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous call of the system to read to the end of the response from the command line has completed.
        /// </summary>
        /// <remarks>
        /// Response from the command line includes both responses for commands sent to the remote host, and banner text from the remote host as 
        /// well as any command response.
        /// </remarks>
        [Category("Asynchronous Events")]
        [Description("Occurs after a ReadToEndAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> ReadToEndCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _readToEndCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readToEndCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _readToEndCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readToEndCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="ReadToEndCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnReadToEndCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            var Temp = _readToEndCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="questionPrompt">Question prompt pass-through parameter - see <see cref="ReadLine(string[])" />.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public virtual Task<String> ReadToEndAsync(String[] questionPrompt, ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ReadToEnd, new object[] { questionPrompt });
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadToEndCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="questionPrompt">Question prompt pass-through parameter - see <see cref="ReadLine(string[])" />.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public Task<String> ReadToEndAsync(String[] questionPrompt, Object userState) {
            return ReadToEndAsync(questionPrompt, OnReadToEndCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadToEndCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public Task<String> ReadToEndAsync(String[] questionPrompt) {
            return ReadToEndAsync(questionPrompt, OnReadToEndCompleted, null);
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public virtual Task<String> ReadToEndAsync(ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ReadToEnd, new object[] { null });
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadToEndCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public Task<String> ReadToEndAsync(Object userState) {
            return ReadToEndAsync(OnReadToEndCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadToEndCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public Task<String> ReadToEndAsync() {
            return ReadToEndAsync(OnReadToEndCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous operation to send a key has completed.
        /// </summary>
        [Description("Occurs after a ConsolePressKeyAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event ExtendedAsyncCompletedEventHandler<object> ConsolePressKeyCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<object> nBS;
                ExtendedAsyncCompletedEventHandler<object> nCS = _consolePressKeyCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<object> )Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _consolePressKeyCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<object> nBS;
                ExtendedAsyncCompletedEventHandler<object> nCS = _consolePressKeyCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<object> )Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _consolePressKeyCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="ConsolePressKeyCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnConsolePressKeyCompleted(Object sender, ExtendedAsyncCompletedEventArgs<object> e) {
            var Temp = _consolePressKeyCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="key">The key that was pressed.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public virtual Task ConsolePressKeyAsync(ConsoleKeyInfo key, ExtendedAsyncCompletedEventHandler<object> callback, Object userState) {
            return AsyncMethodRunner.Run<object>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ConsolePressKey, key);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ConsolePressKeyCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="key">The key that was pressed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public Task ConsolePressKeyAsync(ConsoleKeyInfo key, Object userState) {
            return ConsolePressKeyAsync(key, OnConsolePressKeyCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ConsolePressKeyCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="key">The key that was pressed.</param>
        public Task ConsolePressKeyAsync(ConsoleKeyInfo key) {
            return ConsolePressKeyAsync(key, OnConsolePressKeyCompleted, null);
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="key">The function key that was pressed.</param>
        /// <param name="modifiers">One of the enumeration values that specifies keys that are also pressed.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public virtual Task ConsolePressKeyAsync(FunctionKey key, System.ConsoleModifiers modifiers, ExtendedAsyncCompletedEventHandler<object> callback, Object userState) {
            // A function key is sent as a ConsoleKeyInfo with no character, its key code cast from
            // FunctionKey, and the modifier flags split into the three booleans.
            return ConsolePressKeyAsync(new ConsoleKeyInfo((char)0x0000, (System.ConsoleKey)(key), (modifiers & System.ConsoleModifiers.Shift) == System.ConsoleModifiers.Shift, (modifiers & System.ConsoleModifiers.Alt) == System.ConsoleModifiers.Alt, (modifiers & System.ConsoleModifiers.Control) == System.ConsoleModifiers.Control), callback, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ConsolePressKeyCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="key">The function key that was pressed.</param>
        /// <param name="modifiers">One of the enumeration values that specifies keys that are also pressed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public Task ConsolePressKeyAsync(FunctionKey key, System.ConsoleModifiers modifiers, Object userState) {
            return ConsolePressKeyAsync(key, modifiers, OnConsolePressKeyCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ConsolePressKeyCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="key">The function key that was pressed.</param>
        /// <param name="modifiers">One of the enumeration values that specifies keys that are also pressed.</param>
        public Task ConsolePressKeyAsync(FunctionKey key, System.ConsoleModifiers modifiers) {
            return ConsolePressKeyAsync(key, modifiers, OnConsolePressKeyCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous operation to to Send-Break signal has completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a SendBreakAsync call has been completed.")]
        public event AsyncCompletedEventHandler SendBreakCompleted {
            add {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _sendBreakCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _sendBreakCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _sendBreakCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _sendBreakCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="SendBreakCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs" /> object containing event data.</param>
        protected virtual void OnSendBreakCompleted(Object sender, AsyncCompletedEventArgs e) {
            var Temp = _sendBreakCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="breakLength">the Send-Break signal length (ISO 1967 Annex C - 2 through 5 second value range)</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">Underlying protocol trasmission error or SSH protocol cannot accept request.</exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public virtual Task SendBreakAsync(int breakLength, AsyncCompletedEventHandler callback, Object userState) {
            return AsyncMethodRunner.Run(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.SendBreak, breakLength);
        }

        /// <summary>
        /// Performs the asynchronous method.  The <see cref="SendBreakCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="breakLength">the Send-Break signal length (ISO 1967 Annex C - 2 through 5 second value range)</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="TerminalException">Underlying protocol trasmission error or SSH protocol cannot accept request.</exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task SendBreakAsync(int breakLength, Object userState) {
            return SendBreakAsync(breakLength, OnSendBreakCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="SendBreakCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="breakLength">the Send-Break signal length (ISO 1967 Annex C - 2 through 5 second value range)</param>
        /// <exception cref="TerminalException">Underlying protocol trasmission error or SSH protocol cannot accept request.</exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task SendBreakAsync(int breakLength) {
            return SendBreakAsync(breakLength, OnSendBreakCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous call of the system to execute the specified command has completed.
        /// </summary>
        /// <remarks>
        /// Response from the command line includes both responses for commands sent to the remote host, and banner text from the remote host as 
        /// well as any command response.
        /// </remarks>
        [Category("Asynchronous Events")]
        [Description("Occurs after a ExecuteCommandAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> ExecuteCommandCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _executeCommandCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _executeCommandCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _executeCommandCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _executeCommandCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="ExecuteCommandCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnExecuteCommandCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            var Temp = _executeCommandCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public virtual Task<String> ExecuteCommandAsync(String command, ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ExecuteCommand, command);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ExecuteCommandCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public Task ExecuteCommandAsync(String command, Object userState) {
            return ExecuteCommandAsync(command, OnExecuteCommandCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ExecuteCommandCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        public Task ExecuteCommandAsync(String command) {
            return ExecuteCommandAsync(command, OnExecuteCommandCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous operation to send a command has completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a WriteCommandAsync call has been completed.")]
        public event AsyncCompletedEventHandler WriteCommandCompleted {
            add {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _writeCommandCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writeCommandCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _writeCommandCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writeCommandCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="WriteCommandCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs" /> object containing event data.</param>
        protected virtual void OnWriteCommandCompleted(Object sender, AsyncCompletedEventArgs e) {
            var Temp = _writeCommandCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public virtual Task WriteCommandAsync(String command, AsyncCompletedEventHandler callback, Object userState) {
            return AsyncMethodRunner.Run(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.WriteCommand, command, false);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WriteCommandCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task WriteCommandAsync(String command, Object userState) {
            return WriteCommandAsync(command, OnWriteCommandCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WriteCommandCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task WriteCommandAsync(String command) {
            return WriteCommandAsync(command, OnWriteCommandCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous operation to send a password has completed.
        /// </summary>
        [Description("Occurs after a WritePasswordAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event AsyncCompletedEventHandler WritePasswordCompleted {
            add {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _writePasswordCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writePasswordCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                AsyncCompletedEventHandler nBS;
                AsyncCompletedEventHandler nCS = _writePasswordCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (AsyncCompletedEventHandler)Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writePasswordCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="WritePasswordCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnWritePasswordCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            var Temp = _writePasswordCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public virtual Task WritePasswordAsync(String command, ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            // This uses the WriteCommand method id with password mode set to true.
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.WriteCommand, command, true);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WritePasswordCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task WritePasswordAsync(String command, Object userState) {
            return WritePasswordAsync(command, OnWritePasswordCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WritePasswordCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="command">command to be executed.</param>
        /// <exception cref="ArgumentNullException">command is null.</exception>
        /// <exception cref="ArgumentException">command has invalid character value(s) or has unsupported ending character - cannot be escape character i.e. \.</exception>
        /// <exception cref="InvalidOperationException">Prompt required to perform this operation is not set.</exception>
        /// <exception cref="TerminalException">
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The command has not been sent.
        /// -or-
        /// Response was not fully processed yet (response of previous command or welcome message has not been read - call ReadAll method first).
        /// -or-
        /// Error while sending command.
        /// -or-
        /// Unable to process command output due to internal formatting (line length) or line spacing (a lot of output).
        /// </exception>
        /// <exception cref="SocketException">An error occurred when accessing the socket.</exception>
        public Task WritePasswordAsync(String command) {
            return WritePasswordAsync(command, OnWritePasswordCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous call of the system to send raw data has completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a WriteRawDataAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> WriteRawDataCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _writeRawDataCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writeRawDataCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _writeRawDataCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _writeRawDataCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="WriteRawDataCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnWriteRawDataCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            var Temp = _writeRawDataCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="rawData">string to send.</param>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">rawData is null.</exception>
        public virtual Task<String> WriteRawDataAsync(String rawData, ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.WriteRawData, rawData);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WriteRawDataCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="rawData">string to send.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        /// <exception cref="ArgumentNullException">rawData is null.</exception>
        public Task<String> WriteRawDataAsync(String rawData, Object userState) {
            return WriteRawDataAsync(rawData, OnWriteRawDataCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="WriteRawDataCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="rawData">string to send.</param>
        /// <exception cref="ArgumentNullException">rawData is null.</exception>
        public Task<String> WriteRawDataAsync(String rawData) {
            return WriteRawDataAsync(rawData, OnWriteRawDataCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous call of the system to get all buffered raw data has completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a ReadRawDataAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<string> ReadRawDataCompleted {
            add {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _readRawDataCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Combine(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readRawDataCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
            remove {
                ExtendedAsyncCompletedEventHandler<string> nBS;
                ExtendedAsyncCompletedEventHandler<string> nCS = _readRawDataCompleted;

                do {
                    nBS = nCS;
                    var Delegates = (ExtendedAsyncCompletedEventHandler<string> )Delegate.Remove(nBS, value);
                    nCS = System.Threading.Interlocked.CompareExchange(ref _readRawDataCompleted, Delegates, nBS);
                }
                while ((object)nCS != (object)nBS);
            }
        }


        /// <summary>
        /// Method that raises the <see cref="ReadRawDataCompleted" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExtendedAsyncCompletedEventArgs{T1}" /> object containing event data.</param>
        protected virtual void OnReadRawDataCompleted(Object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            var Temp = _readRawDataCompleted;
            if (Temp != null) {
                Temp(sender, e);
            }
        }

        /// <summary>
        /// Invokes the asynchronous method. It will call back the OnCompleted method when completed.
        /// </summary>
        /// <param name="callback">External callback method to call when the asynchronous method call has been completed.</param>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public virtual Task<String> ReadRawDataAsync(ExtendedAsyncCompletedEventHandler<string> callback, Object userState) {
            return AsyncMethodRunner.Run<String>(this, callback, userState, InvokeAsyncMethod, (Int32)AsyncMethod.ReadRawData);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadRawDataCompleted" /> event instance will be invoked when completed.
        /// </summary>
        /// <param name="userState">A user-supplied token that represents this individual asynchronous operation.</param>
        public Task<String> ReadRawDataAsync(Object userState) {
            return ReadRawDataAsync(OnReadRawDataCompleted, userState);
        }

        /// <summary>
        /// Performs the asynchronous method. The <see cref="ReadRawDataCompleted" /> event instance will be invoked when completed.
        /// </summary>
        public Task ReadRawDataAsync() {
            return ReadRawDataAsync(OnReadRawDataCompleted, null);
        }


        /// <summary>
        /// Gets or sets the encoding used to encode strings sent to the remote host.
        /// </summary>
        /// <value>The encoding.</value>
        public Encoding Encoding {
            get {
                return _settings.Encoding;
            }
            set {
                _settings.Encoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the break sequence used to cancel waiting for the response.
        /// </summary>
        /// <value>The break sequence.</value>
        /// <remarks>Terminal sends set break sequence (one or more control characters) when 
        /// <see cref="ReadLine()" /> or <see cref="ReadToEnd()" /> are aborted.</remarks>
        /// <exception cref="ArgumentNullException">The text is null.</exception>
        public BreakSequence BreakSequence {
            get {
                return _settings.BreakSequence;
            }
            set {
                _settings.BreakSequence = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how long to wait before reporting internal timeout error during processing and reading data.
        /// </summary>
        /// <returns>A value that represents how long to wait before reporting internal timeout error during processing and reading data, in milliseconds. 
        /// Zero (0) or <see cref="System.Threading.Timeout.Infinite" /> indicates no blocking.</returns>
        /// <value>Millisecond integer value. Zero (0) or <see cref="System.Threading.Timeout.Infinite" /> indicates no time-out.</value>
        /// <exception cref="ArgumentOutOfRangeException">The value specified for a set operation is less than -1.</exception>
        public int Timeout {
            // The getter reports int.MaxValue as -1.
            get {
                if (_timeout == int.MaxValue)
                    return -1;
                else
                    return _timeout;
            }
            // Values below -1 throw. Values of 0 and -1 disable the timeout (stored as -1). Values
            // from 1 to 999 are raised to 1000. For example, 250 becomes 1000, while 5000 stays
            // 5000.
            set {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                else if (value < 1)
                {
                    _timeout = -1;
                }
                else if (value < 1000)
                {
                    _timeout = 1000;
                }
                else
                {
                    _timeout = value;
                }          
            }
        }

        /// <summary>
        /// Gets a value indicating whether the terminal client is connected to the terminal server.
        /// </summary>
        /// <value><see langword="true" /> if connected, <see langword="false" /> otherwise.</value>
        /// <remarks>
        ///	<para>Property <see cref="IsConnected" /> will always return <see langword="true" /> 
        /// even when not connected if terminal server disconnects the connection 
        /// but the client does not close it (is not required to do so).</para>
        /// <para>When the client is using server-side proxy connections, this property does not 
        /// relfect the status of the connection with the remote server; instead the property is used 
        /// to indicate the status of the connection with the intermediate destination.</para>
        /// </remarks>
        public bool IsConnected
        {
            get
            {
                return _connected;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to strip virtual terminal values from the response.
        /// </summary>
        /// <value><see langword="true" /> if strip escape sequences; otherwise, <see langword="false" />.</value>
        /// <remarks>Virtual terminal values include escape sequences that position and display characters on the terminal screen.</remarks>
        public bool StripEscapeSequences
        {
            get
            {
                return _stripEscapeSequences;
            }
            set
            {
                _stripEscapeSequences = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to automatically detect prompt and suport proper response end positioning.
        /// </summary>
        /// <value><see langword="true" /> to automatically detect prompt and suport proper response end positioning; otherwise, <see langword="false" />.</value>
        public bool AutoProcessing {
            get {
                return _mode == ProcessingMode.Auto;
            }
        }

        /// <summary>
        /// Sets the prompt.
        /// </summary>
        /// <param name="prompt">The prompt.</param>
        /// <param name="promptType">One of the enumeration values that indicates the type the prompt.</param>
        /// <param name="stripEndingChars">The strip ending chars.</param>
        public void SetPrompt(string prompt, ShellPromptType promptType, params char[] stripEndingChars) {
            _prompt = prompt;
            if (prompt == null) {
                _promptRegex = null;
                return;
            }
            switch (promptType) {
                case ShellPromptType.RegularText:
                    prompt = TerminalUtil.TextToRegex(prompt);
                    break;
                case ShellPromptType.Mask:
                    prompt = TerminalUtil.MaskToRegex(prompt);
                    break;
                case ShellPromptType.Regex:
                    prompt = TerminalUtil.NormalizeRegex(prompt);
                    break;
            }
            _promptRegex = new Regex(prompt, RegexOptions.Multiline);
            _stripEndingChars = stripEndingChars;
        }

        /// <summary>
        /// Gets the prompt detected at the end of the last response.
        /// </summary>
        /// <value>The prompt.</value>
        public string DetectedPrompt {
            get {
                return _detectedPrompt;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a command was sent while there is nothing to be read (EOT).
        /// </summary>
        /// <value><see langword="true" /> if command is waiting to be read; otherwise, <see langword="false" />.</value>
        public bool IsCommandRunning {
            // A command counts as running while a deferred initial response has not started, while
            // no real prompt is known, or while the prompt is not at the start of the buffer. When
            // the connection is closed and nothing is buffered, it reports false.
            get {
                lock (_syncRoot) {
                    if (!_connected && _buffer.Length == 0) {
                        return false;
                    }
                    if (_promptPosition == -3) {
                        return false;
                    }
                    if (!_hasPrompt) {
                        return true;
                    }
                    if (_promptPosition != 0) {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends a key char to the terminal connection.
        /// </summary>
        /// <param name="key">The key to send.</param>
        /// <remarks>
        /// Depending on the terminal type used, many special keys are supported which can be found in the <see cref="ConsoleKey" /> namespace.
        /// </remarks>
        public void ConsolePressKey(ConsoleKeyInfo key) {
            // The key encoder is created on first use with its own new TerminalSettings instance.
            if (_keyEncoder == null) {
                _keyEncoder = new VtKeyEncoder();
                _keyEncoder.Settings = new TerminalSettings();
            }


            string nCommand = _keyEncoder.Encode(key);

            _channel.Write(nCommand);
        }

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">Command to be executed.</param>
        /// <returns>A <see cref="String" /> containing the response.</returns>
        public String ExecuteCommand(String command) {
            // Sends the command, then returns everything up to the next prompt.
            WriteCommand(command);
            return ReadToEnd();
        }

        /// <summary>
        /// Reads the next character from the input stream without blocking.
        /// </summary>
        /// <returns>A <see cref="Char" /> representing the next character read from remote terminal server. 
        /// '<see cref="EndOfResponse" />' when the end of the buffer is reached.</returns>
        public char ReadChar() {
            char ret;
            if (!_stripEscapeSequences) {
                return ReadCharWithoutStripping();
            }

            do {
                ret = ReadCharWithoutStripping();
                if (ret == EndOfResponse) {
                    return ret;
                }
            } while(_outputParser.Process(ret));
            return ret;
        }

        /// <summary>
        /// Reads the next character from the input stream without blocking. Does not strip 
        /// output escape sequences (see <see cref="TerminalShell.StripEscapeSequences" />).
        /// </summary>
        /// <returns>A <see cref="Char" /> representing the next character read from remote terminal server. 
        /// '<see cref="EndOfResponse" />' when the end of the buffer is reached.</returns>
        /// <remarks>Concept of the end of output differs for <see cref="ReadCharWithoutStripping" /> as opposed to <see cref="ReadChar" />
        /// and the rest of methods that parse output (like <see cref="WriteCommand" />, <see cref="ReadLine()" />, <see cref="ReadToEnd()" />).</remarks>
        public char ReadCharWithoutStripping() {
            // Returns one character, or EndOfResponse at the prompt or on a closed, empty
            // connection. A "\r\n" pair is returned as '\n', and a lone '\r' is returned as is,
            // with the next character kept in _pendingChar. Throws after the timeout passes
            // without data.
            BeginOperation();
            char ret;
            try {
                _lastActivity = Environment.TickCount;
                do {
                    // A held '\r' is not returned directly. It waits for the next character, so
                    // that the pair can be merged.
                    if (_pendingChar != EndOfResponse && _pendingChar != '\r') {
                        // returned last buffered character
                        ret = _pendingChar;
                        _pendingChar = EndOfResponse;
                        break;
                    }
                    int n = ReceiveData(true);
                    if (n < 0 && _buffer.Length == 0) {
                        return EndOfResponse;
                    }

                    if (n > 0) {
                        _lastActivity = Environment.TickCount;
                    }

                    // pass to initialise prompt if set in advance
                    FindPrompt(null);
                    if (_buffer.Length > 0) {
                        int c;
                        if (_mode != ProcessingMode.Manual) {
                            // The marker check is done only after more than PromptPrefixDelay
                            // milliseconds without data. Before that, characters are returned as
                            // they arrive.
                            c = ReadNextChar(Environment.TickCount - _lastActivity > PromptPrefixDelay);
                            // The buffer holds the start of the marker, so more data is awaited
                            // before anything is returned.
                            if (c == -3) {
                                // buffer may hold the start of the marker - wait for more data
                                if (n == 0 && _timeout > 0 && (Environment.TickCount - _lastActivity) > _timeout) {
                                    throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                                }
                                System.Threading.Thread.Sleep(1);
                                continue;
                            }
                        } else {
                            c = ReadNextChar(false);
                            if (c == 10 && _buffer.Length < 32 && _promptPosition < 0) {
                                // not an automatic prompt - wait a bit to see if more arrives
                                System.Threading.Thread.Sleep(NewLineWaitDelay);
                            }
                        }
                        if (c == '\r') {
                            _pendingChar = '\r';
                            continue;
                        } else if (_pendingChar == '\r') {
                            switch (c) {
                                // When '\r' is followed by the prompt (-1), a '\n' is returned in
                                // its place.
                                case -1:
                                    _pendingChar = EndOfResponse;
                                    c = '\x000A';
                                    break;
                                case 10:
                                    _pendingChar = EndOfResponse;
                                    break;
                                // A '\r' followed by another character returns the '\r' now and
                                // keeps that character for the next call.
                                default:
                                    _pendingChar = (char)c;
                                    c = '\r';
                                    break;
                            }
                        }

                        ret = (char)c;
                        break;
                    }
                    if (n == 0 && _timeout > 0 && (Environment.TickCount - _lastActivity) > _timeout) {
                        // Internal internal timeout error during processing and 
                        // reading data.
                        throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                    }
                    System.Threading.Thread.Sleep(0);
                } while(true);
            } finally {
                EndOperation();
            }
            return ret;
        }

        /// <summary>
        /// Writes the specified command to the input stream.
        /// </summary>
        /// <param name="command">Command to be sent.</param>
        public void WriteCommand(string command) {
            SendCommand(command, false);
        }

        /// <summary>
        /// Writes the specified password to the input stream.
        /// </summary>
        /// <param name="command">Password to be sent.</param>
        public void WritePassword(string command) {
            SendCommand(command, true);
        }

        /// <summary>
        /// Sends one command line. In auto mode, it adds the marker prefix, the suffix and the
        /// stderr redirect, then removes the echoed command from the buffer. In manual mode, it
        /// sends the text with '\r' and removes the echo. A password is sent the same way, but only
        /// one echoed line is skipped. The shell must be at the prompt, or it throws.
        /// </summary>
        private void SendCommand(string command, bool isPassword) {
            if (command == null) {
                throw new ArgumentNullException("command");
            }

            int n;
            for (n = 0; n < command.Length; n++) {
                char value = command[n];
                // C0 and C1 control characters, and DEL, are rejected, because they would be taken
                // as terminal control input rather than command text.
                if ((value >= '\u007f' && value <= '\u009f') || value < ' ') {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", (int)(command[n]), n), "command");
                }
            }

            // A trailing backslash would make the shell continue the line into the appended
            // suffix.
            if (command.EndsWith("\\")) {
                n = command.Length - 1;
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Command contains invalid character 0x{0:X2} at position {1}.", (int)(command[n]), n), "command");
            }

            BeginOperation();
            try {
                // The exit code is reset, so that a command whose status is never reported does
                // not keep the previous value.
                _exitCode = 0;
                if (_mode != ProcessingMode.Manual) {

                    if (_promptPosition != 0) {
                        throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).");
                    }
                    // The prompt the shell is sitting at is dropped before sending, so the next
                    // prompt search starts after it.
                    _buffer.Remove(0, _promptLength);
                    _promptPosition = -2;

                    // commands with empty response
                    if (!_hasPrompt) {
                        SendAndReceive(command + "\n", true);
                        if (_echoesCommands) {
                            ReadResponse(true, null);
                        }
                        return;
                    }

                    int nIndex;

                    if (_stderrRedirect != null || _commandSuffix != null) {
                        // ignore comments
                        nIndex = command.IndexOf('#');
                        if (nIndex >= 0) {
                            command = command.Substring(0, nIndex);
                        }
                    }
                    if (_commandPrefix != null) {
                        command = _commandPrefix + command;
                    }
                    if (_stderrRedirect != null) {
                        // redirect and filter stderr in the command to stdout %> - does not work on HP-UX
                        if (command.IndexOf('>') < 0) {
                            command = command + _stderrRedirect;
                        }
                    }
                    if (_commandSuffix != null) {
                        // exit code code is not susceptible to spoof - marker is clear and original command not retyped when called back
                        command = command + _commandSuffix;
                    }

                    // Stripping on this receive is off only for a DOS shell that echoes commands.
                    // Its echo goes through the skip loop below, which needs the raw escape
                    // sequences.
                    bool bEcho = (!_echoesCommands || !_dosShell);

                    SendAndReceive(command + "\n", bEcho);

                    if (bEcho) {
                        if (!_echoesCommands) {
                            return;
                        }
                        if (!_dosShell) {
                            // With an echoing Unix shell, the echo runs up to the prefix's marker.
                            // After reading it, the buffer must be at that marker, which is then
                            // dropped.
                            ReadResponse(false, null);

                            if (_promptPosition != 0) {
                                // The error is raised only while the channel can still be polled.
                                // If the connection is closed, the method returns quietly.
                                if (_channel.Poll(1000) >= 0) {
                                    throw new TerminalException(TerminalExceptionStatus.ProcessingError, "Unable to process command.");
                                }
                            } else {
                                _buffer.Remove(0, _promptLength);
                                _promptPosition = -2;
                            }
                            return;
                        }
                    }
                } else {
                    if (_promptPosition == -3) {
                        _promptPosition = -2;
                        ReadResponse(false, null);
                    }
                    if (_promptPosition != 0) {
                        throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send command while running (response of previous command or welcome message has not been read - call ReadAll method first).");
                    }
                    _buffer.Remove(0, _promptLength);
                    _promptPosition = -2;
                    // Manual mode has no marker handling, and ends the command with '\r' as typed
                    // at a terminal.
                    SendAndReceive(command + "\r", false);
                }

                // skip the echoed command
                try {
                    // Echoed lines are consumed until they account for the whole command. Each
                    // line is rebuilt on screen and removed from the front of command, so an echo
                    // wrapped over several lines is matched piece by piece.
                    while (command.Length > 0) {
                        string line = ReadResponse(true, false, false, true, null);
                        // A password is usually not echoed, so exactly one line is consumed.
                        if (isPassword) {
                            break;
                        }
                        if (line == string.Empty) {
                            continue;
                        }
                        ProcessEcho(_echoParser, _echoBuffer, line);
                        string echo;
                        if (_stripEndingChars != null && _stripEndingChars.Length > 0) {
                            echo = _echoBuffer.ToString().TrimStart(_stripEndingChars);
                        } else {
                            echo = _echoBuffer.ToString();
                        }
                        if (echo.Length > 0 && command.StartsWith(echo)) {
                            command = command.Substring(echo.Length);
                            continue;
                        }
                        // An echo that still shows the final '\r' also counts as the complete
                        // command.
                        if (command + "\r" == echo) {
                            command = string.Empty;
                            continue;
                        }
                        // A mismatch while data or the connection remains is an error. An "exit"
                        // command is allowed to end with the connection closed.
                        if (line != null || _connected) {
                            throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Unable to process command.");
                        }
                        if (command.Equals("exit", StringComparison.OrdinalIgnoreCase)) {
                            break;
                        }
                        throw new TerminalException(TerminalExceptionStatus.ReceivingError, "Connection closed.");
                    }
                    // Whatever is left is searched for the prompt again, and the buffer is
                    // stripped in every case, including when the echo check throws.
                    _promptPosition = -2;
                } finally {
                    StripBuffer();
                }
            } finally {
                EndOperation();
            }
        }

        /// <summary>
        /// Closes the connection with the Terminal server.
        /// </summary>
        public void Close() {
            _channel.Close();
            _connected = false;
        }

        /// <summary>
        /// Gets the shell exit code.
        /// </summary>
        /// <returns>The exit code of the last command.</returns>
        public int GetExitCode() {
            // DOS shells report no status after commands, so %ERRORLEVEL% is asked for, but only
            // when the shell is idle at the prompt. That query is itself a command, so the value
            // read is the errorlevel still set when it ran.
            if (_dosShell && _promptPosition == 0) {
                WriteCommand("echo %ERRORLEVEL%");
                string response = ReadResponse(false, true, null);
                int nIdx = response.IndexOf('\n');
                if (nIdx > 0) {
                    response = response.Substring(0, nIdx).TrimEnd(new char[0]);
                    _exitCode = ParseExitCode(response);
                }
            }
            // The channel has the final say on the exit code. The value parsed here is passed to
            // it.
            return _channel.GetExitCode(_exitCode);
        }

        /// <summary>
        /// Reads to the end of stream.
        /// </summary>
        /// <param name="questionPrompt">
        /// The question prompt strings to detect and automatically respond to. The strings must be in the form of raw strings (no escape sequences are permitted). 
        /// The response to the question will need to be be submitted with a call to <see cref="WriteCommand" />.
        /// </param>
        /// <returns>A <see cref="String" /> containing the read content, or <see langword="null" /> if end of the buffer.</returns>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public string ReadToEnd(params string[] questionPrompt) {
            return ReadResponse(false, true, questionPrompt);
        }

        /// <summary>
        /// Reads to the end of stream.
        /// </summary>
        /// <returns>A <see cref="String" /> containing the read content, or <see langword="null" /> if end of the buffer.</returns>
        /// <exception cref="TerminalException">The connection is closed.</exception>
        public string ReadToEnd() {
            return ReadResponse(false, true, null);
        }

        /// <summary>
        /// Reads the next line of characters from the input stream.
        /// </summary>
        /// <param name="questionPrompt">
        /// The question prompt strings to detect and automatically respond to. The strings must be in the form of raw strings (no escape sequences are permitted). 
        /// The response to the question will need to be be submitted with a call to <see cref="WriteCommand" />.
        /// </param>
        /// <returns>A <see cref="String" /> containing the read content, or <see langword="null" /> if end of the buffer.</returns>
        /// <exception cref="TerminalException">Unable to process response due to internal formatting (line length) or line spacing (a lot of output).
        /// -or-
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.</exception>
        public string ReadLine(params string[] questionPrompt) {
            return ReadResponse(true, true, questionPrompt);
        }

        /// <summary>
        /// Reads the next line of characters from the input stream.
        /// </summary>
        /// <returns>A <see cref="String" /> containing the read content, or <see langword="null" /> if end of the buffer.</returns>
        /// <exception cref="TerminalException">Unable to process response due to internal formatting (line length) or line spacing (a lot of output).
        /// -or-
        /// The connection is closed.
        /// -or-
        /// Connection has been aborted.
        /// -or-
        /// The read has timed out.
        /// -or-
        /// InputStream is closed.</exception>
        public string ReadLine() {
            return ReadResponse(true, true, null);
        }

        /// <summary>
        /// Sends a break signal to the terminal connection.
        /// </summary>
        /// <param name="breakLength">the Break signal length (ISO 1967 Annex C - 2 through 5 second value range)</param>
        /// <exception cref="TerminalException">Underlying protocol trasmission error or SSH protocol cannot accept request.</exception>
        public void SendBreak(int breakLength) {
            _channel.SendBreak(breakLength);
        }

        /// <summary>
        /// Sends a string to the underlying socket without any escape sequence processing or accounting.
        /// </summary>
        /// <param name="rawData">String to send.</param>
        /// <remarks>The string will be encoded using the '<see cref="Encoding" />' encoding.</remarks>
        /// <exception cref="ArgumentNullException">rawData is null.</exception>
        public void WriteRawData(String rawData) {
            if (rawData == null) {
                throw new ArgumentNullException("rawData");
            }
            _channel.Write(rawData);
        }

        /// <summary>
        /// Returns all raw data buffered so far.
        /// </summary>
        /// <returns>A <see cref="String" /> object containing the buffered raw data.</returns>
        /// <remarks>This function returns and removes all buffered raw data. The string is decoded using the '<see cref="Encoding" />' encoding.</remarks>
        public string ReadRawData() {
            // This reads straight from the channel, so _buffer, the prompt position and
            // escape-sequence stripping are not touched.
            StringBuilder ret = new StringBuilder();
            _channel.Read(ret);
            return ret.ToString();
        }
    }
}
