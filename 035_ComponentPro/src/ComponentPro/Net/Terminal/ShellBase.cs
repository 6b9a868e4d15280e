/*
 * Drives an interactive remote shell over a SocketBase: commands are sent as text lines, and the
 * decoded output collects in the shared message buffer until a marker, a prompt or a question
 * shows that the response is complete. Login probes the remote shell with echo commands carrying a
 * marker built from Environment.TickCount, and from the replies picks per-shell separators for
 * cmd-style, csh-style and sh-style shells. Writes funnel through CheckCommandSanity, and reads
 * funnel through InternalReadAll or InternalReadChar. These share lastEcho, echoLength and
 * statusReceived, which form a cursor into message that marks where the next prompt begins. A busy
 * flag guarded by syncObject lets only one synchronized operation run at a time. Each public
 * operation also has a Begin/End pair that runs it through AsyncMethodExecutor and raises a
 * matching completion event.
 */
namespace ComponentPro.Net.Terminal
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.ComponentModel;

    /// <summary>
    /// Base class that provides methods, properties, and events that
    /// allow you connect to a shell or application running on a
    /// remote machine. This class is abstract.
    /// </summary>
    public abstract class ShellBase
    {
        /// <summary>
        /// Only this many trailing characters of message (1024) are copied into receivedResponse
        /// for prompt-regex and question matching, so a long response is not rescanned in full on
        /// every poll.
        /// </summary>
        private const int QuestionCheckThreshold = 1 * 1024; // 1K
        /// <summary>
        /// After a question prompt matches with no status marker, the reader sleeps this many
        /// milliseconds and then checks the socket again, so that text which only looks like a
        /// question does not end the read early.
        /// </summary>
        private const int ShortSleepPeriod = 100;
        /// <summary>
        /// Once this many milliseconds have passed since the last receive, InternalReadChar asks
        /// ReadNext to stop at a buffered marker prefix rather than hand it out character by
        /// character.
        /// </summary>
        private const int LongSleepPeriod = 500;
        /// <summary>
        /// Pause taken after a newline in a ShellType.None session when fewer than 32 characters
        /// are buffered and no prompt has been located yet.
        /// </summary>
        private const int KeystrokeSleepPeriod = 200;
        
        /// <summary>End of response or end of file.</summary>
        public const char EndOfResponse = unchecked((char)-1);

        private bool connected;
        private SocketBase socket;
        private TerminalOptions options;
        internal ShellType type;
        private Decoder decoder;
        private Decoder stripDecoder;
        private int lastRawReceiveTime;
        private string receivedResponse;
        /// <summary>
        /// Holds either an index into message where the next marker or prompt starts (0 means it
        /// sits at the front), or a negative sentinel. -1 means a scan already failed with no new
        /// data since then, -2 means message must be rescanned, and -3 makes InternalReadAll return
        /// null and InternalReadChar return EndOfResponse at once.
        /// </summary>
        private int lastEcho;
        /// <summary>
        /// Length of the marker or prompt text that starts at lastEcho. SkipEcho and the write path
        /// remove exactly this many characters from the front of message.
        /// </summary>
        private int echoLength;
        /// <summary>
        /// Set when lastEcho points at a real status marker or prompt. It stays false when a
        /// question prompt matched, so readers can tell that the command is still running.
        /// </summary>
        private bool statusReceived;
        private int exitCode;
        private string statusPattern;
        private Regex promptPattern;
        private bool nativelyEchoing;
        private bool requiresEchoOff;
        private string echoPrefix;
        /// <summary>
        /// Text appended to every command line once Login has finished. For sh-style shells it
        /// echoes the marker followed by the exit status, for example " ; echo qz-1A2B3C4D-:$?".
        /// </summary>
        private string logicalCommandSeparator;
        private string executeSeparator;
        private bool stripEscapeSequences;
        /// <summary>
        /// One character of lookahead used by InternalReadChar to fold "\r\n" into "\n". A value of
        /// EndOfResponse means nothing is held.
        /// </summary>
        private char ungetChar;
        private bool busy;
        private object syncObject;
        private KeyEncoder keyEncoder;
        private ISynchronizeInvoke synchronizingObject;
        private ShellSessionState state;
        private string detectedPrompt;
        private bool endOfReadData;

        /// <summary>
        /// With NumberStyles.None no sign, spaces or thousands separators are accepted, and
        /// int.TryParse leaves result at 0 on failure. So "-1", " 2" and "" all yield 0, while
        /// "127" yields 127.
        /// </summary>
        private static int CvtInt(string str) {
            int result;
            int.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out result);    

            return result;
        }

        /// <summary>
        /// Each successful call must be matched by Done in a finally block, otherwise every later
        /// synchronized operation throws "Another operation is pending." syncObject is created in
        /// Initialize, so this cannot run on an instance built only with the ShellType constructor.
        /// </summary>
        private void CheckBusy() {
            lock (syncObject) {
                if (busy)
                    throw new
                        TerminalException(
                            TerminalExceptionStatus.OperationFailure, 
                            "Another operation is pending.");

                busy = true;
            }
        }

        private void Done() {
            lock (syncObject)
                busy = false;
        }

        /// <summary>
        /// Decoded but not yet consumed output from the socket. Every reader takes characters from
        /// its front, and lastEcho is an offset into it.
        /// </summary>
        private StringBuilder message = new StringBuilder();
        /// <summary>
        /// Scratch buffer into which DecodeRaw rebuilds the visible echo of a command while the
        /// write path checks that echo against the text sent.
        /// </summary>
        private StringBuilder echo = new StringBuilder();
        /// <summary>
        /// Milliseconds, 60 seconds by default. A negative value disables the read timeouts, since
        /// both read loops check timeout &gt;= 0 first.
        /// </summary>
        private int timeout = 60 * 1000;

        /// <summary>
        /// Sets only the shell type; syncObject, socket, options and the decoders stay null until
        /// Initialize runs.
        /// </summary>
        internal ShellBase(ShellType type) {
            this.type = type;
        }

        internal ShellBase(ShellOptions options) {
            Initialize(options);
        }

        /// <summary>
        /// Builds a fresh socket configured from the given options, plus two decoders that share
        /// the new TerminalOptions: one for returned data and one for stripping echoed command
        /// text.
        /// </summary>
        internal void Initialize(ShellOptions options) {
            syncObject = new object();
            connected = true;
            socket = new SocketBase();
            socket.Setup(options);

            this.options = new TerminalOptions();
            socket.SetTerminalOptions(this.options);

            decoder = new Decoder(this.options);
            stripDecoder = new Decoder(this.options);

            // With the WindowsShell option lastEcho starts at -3, so the first write in a
            // ShellType.None session first reads whatever the host sent before any command. Any
            // incoming data also lowers it to -2 in DecodeContinuous.
            if ((options.extTerminalOptions & ExtTerminalOptions.WindowsShell) != 0)
                lastEcho = -3;
            else
                lastEcho = -2;

            if ((options.extTerminalOptions & ExtTerminalOptions.EscapeForAnsiShell) != 0)
                type = ShellType.Ansi;

            stripEscapeSequences = true;
            ungetChar = EndOfResponse;
        }

        /// <summary>
        /// Clears the per-command and per-session fields and swaps in a new SocketBase that is not
        /// set up. options, promptPattern, type, timeout and keyEncoder keep their values.
        /// </summary>
        internal void Reset() {
            logicalCommandSeparator = null;
            ungetChar = unchecked((char)0);
            socket = new SocketBase();
            requiresEchoOff = false;
            nativelyEchoing = false;
            receivedResponse = null;
            decoder = new Decoder(options);
            exitCode = 0;
            lastRawReceiveTime = 0;
            busy = false;
            statusPattern = null;
            echoPrefix = null;
            echoLength = 0;
            lastEcho = 0;
            statusReceived = false;
            message = new StringBuilder();
            executeSeparator = null;
            echo = new StringBuilder();
            stripDecoder = new Decoder(options);
            stripEscapeSequences = false;
        }

        /// <summary>
        /// Probes the remote shell in a fixed order: echo handling, then how the exit status is
        /// read, then the shell name, and finally unsetting TERM. Each WriteCommand is followed by
        /// a RawRead that consumes its reply, so every step starts with a clean buffer.
        /// </summary>
        internal void Login() {
            lastEcho = 0;
            promptPattern = null;
            type = ShellType.Unknown;

            // The marker is "qz-" followed by eight hex digits of the tick count and a dash. For
            // example, a TickCount of 0x1A2B3C4D gives "qz-1A2B3C4D-", and statusPattern becomes
            // "qz-1A2B3C4D-:".
            string statusPatternStart = "qz-" + 
                Environment.TickCount.ToString("X8", CultureInfo.InvariantCulture) + "-";
                
            statusPattern = statusPatternStart + ":";
            // The shell prints "y" directly followed by the marker and ":0". IsPromptFound stops
            // at the marker, so RawRead returns just "y" in the text before it.
            WriteCommand("echo y" + statusPatternStart + ":0");
            string resp = RawRead(false, null);


            if (resp == null)                
                throw new TerminalException(
                    TerminalExceptionStatus.OperationFailure, 
                    "Unsupported shell - echo command not supported.");

            // A shell that echoes input shows the typed line "echo yqz-...:0" first, so the first
            // read returns "echo y". SkipEcho drops the marker line, and the second read must then
            // yield the real output "y".
            if (resp.EndsWith("echo y")) {
                nativelyEchoing = true;
                SkipEcho();

                resp = RawRead(false, null);
                if (resp != "y")
                    throw new TerminalException(
                        TerminalExceptionStatus.OperationFailure, 
                        "Unsupported shell - unexpected echo command output.");
            }

            // Left on only when the reply matches one of the csh error texts; every other branch
            // turns it off again.
            socket.DecodeErrors = true;

            // sh-style shells print the status "0" and then the marker line. csh-style shells
            // reject "$?" with one of the two error texts, which are passed as question prompts so
            // the read ends on them. cmd-style echo prints "$? ; echo " literally in front of the
            // marker.
            WriteCommand("echo $? ; echo " + statusPatternStart + ":0");
            resp = RawRead(
                false, 
                "Illegal variable name.", "Variable syntax");

            if (resp == "$? ; echo ") {     // Win32 shell
                socket.DecodeErrors = false;

                // cmd shows the marker as its prompt from now on. requiresEchoOff makes
                // IsPromptFound accept line breaks inside the marker and treat it as a plain
                // prompt, without reading an exit code from it.
                WriteCommand("set PROMPT=" + statusPattern);
                requiresEchoOff = true;

                resp = RawRead(false, null);

                // With a fresh session the error level is 0, so anything other than a reply
                // starting with "0\n" means the shell does not report exit codes in this form.
                WriteCommand("echo %ERRORLEVEL%");
                resp = RawRead(false, null);

                if (!resp.StartsWith("0\n"))
                    throw new TerminalException(
                        TerminalExceptionStatus.OperationFailure, 
                        "Unsupported shell - looks DOS-like but does not report exit code.");

                // cmd gets only stderr merged into stdout; its exit code is fetched separately by
                // GetExitCode.
                logicalCommandSeparator = " 2>&1";
                return;
            }

            string shell = null;
            string getStatus = "?";

            switch (resp) {
            // csh-style shells have no "$?", so the status variable becomes "status".
            // statusReceived is set so later writes append separators.
            case "Variable syntax\n":
            case "Illegal variable name.\n":
                statusReceived = true;
                shell = "-csh";
                getStatus = "status";
                break;

            default:
                socket.DecodeErrors = false;

                // An empty line means "$?" expanded to nothing, so the probe is repeated with
                // "$status" and the reply must then be "0\n".
                if (resp == "\n") {
                    WriteCommand("echo $status ; echo " + statusPatternStart + ":0");

                    resp = RawRead(false, null);

                    getStatus = "status";
                }

                if (resp != "0\n")
                    throw new TerminalException(
                        TerminalExceptionStatus.OperationFailure, 
                        "Unsupported shell - unable to determine exit code.");

                break;
            }

            // For example, with getStatus "?" each command is followed by " ; echo
            // qz-1A2B3C4D-:$?", whose output IsPromptFound parses into exitCode.
            logicalCommandSeparator = " ; echo " + statusPatternStart + ":$" + getStatus;
            
            if (!nativelyEchoing) {
                if (shell == null) {
                    // The name is expected to be a login-shell name with a leading dash. Any name
                    // not in the switch below is rejected.
                    WriteCommand("echo $0");

                    resp = RawRead(false, null);

                    shell = resp.TrimEnd(new char[]{'\n', '\r'});

                    switch (shell) {
                    case "-sh":
                    case "-ksh":
                    case "-bash":
                        // If nothing arrives on the channel, stderr is not being captured, so "
                        // 2>&1" is put in front of the separator. Any reply other than empty or
                        // "0\n" aborts Login.
                        WriteCommand("echo 0 >&2");
                        resp = RawRead(false, null);

                        if (resp.Length == 0)
                            logicalCommandSeparator = " 2>&1" + logicalCommandSeparator;
                        else if (resp != "0\n")
                            throw new TerminalException(
                                TerminalExceptionStatus.OperationFailure, 
                                "Unsupported shell - unable read response.");

                        break;

                    case "-csh":
                    case "-tcsh":
                        // Appended by CheckCommandSanity only to commands that contain no '>' of
                        // their own.
                        executeSeparator = " >& /dev/stdout";
                        break;

                    default:
                        throw new TerminalException(
                            TerminalExceptionStatus.OperationFailure, 
                            string.Format("Unsupported shell '{0}'.", resp));
                    }
                }
            }
            else {
                // For echoing shells this text is put in front of every command by
                // CheckCommandSanity. IsPromptFound skips marker copies that are followed by '$',
                // which occur in the echoed command line.
                this.echoPrefix = "echo " + statusPattern + ":$" + 
                    getStatus + " ; ";
            }

            // The reply is read only to leave message empty and the cursor at a fresh prompt.
            WriteCommand("unset TERM");
            resp = RawRead(false, null);
        }

        /// <summary>
        /// Shared write path for WriteCommand and WritePassword. It rejects control characters
        /// (below 32 and 127–159) and a trailing backslash, adds the separators chosen by Login,
        /// sends the line, and consumes any echo of it. State changes to Sending for the duration
        /// and is restored afterwards.
        /// </summary>
        private void CheckCommandSanity(string command, bool isPassword) {
            if (command == null)
                throw new ArgumentNullException("command");

            char chr;

            for (int i = 0; i < command.Length; i++) {
                chr = command[i];

                if ((chr >= 127 && chr <= 159) || chr < 32)
                    throw new ArgumentException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Command contains invalid character 0x{0:X2} at position {1}.",
                            (int)command[i], 
                            i),
                        "command");
            }

            // A trailing backslash is reported as an invalid character at its own position; for
            // "ls\" that is 0x5C at position 2.
            if (command.EndsWith("\\")) {
                int adjustedIndex = command.Length - 1;

                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Command contains invalid character 0x{0:X2} at position {1}.",
                        (int)command[adjustedIndex], 
                        adjustedIndex),
                    "command");
            }

            // Everything after this point runs under the busy flag, so the RawRead calls below
            // pass useSynchronization false and do not trip CheckBusy a second time.
            CheckBusy();

            ShellSessionState originalState = state;

            try {
                ChangeState(ShellSessionState.Sending);

                exitCode = 0;

                if (type != ShellType.None) {
                    if (lastEcho != 0)
                        throw new TerminalException(
                            TerminalExceptionStatus.OperationFailure, 
                            "Cannot send command while running.");

                    // lastEcho is 0 here, so the previous prompt or marker sits at the front of
                    // message and its echoLength characters are dropped before the new command.
                    message.Remove(0, echoLength);
                    lastEcho = -2;

                    // Stays false until IsPromptFound has matched a marker (the csh branch of
                    // Login sets it directly). Until then the command is sent unchanged.
                    if (!statusReceived) {
                        WriteRaw(command + '\n');

                        if (nativelyEchoing)
                            RawRead(true, null);

                        return;
                    }

                    if (executeSeparator != null || 
                        logicalCommandSeparator != null) 
                    {
                        // Everything from '#' on is cut, because a shell comment would also
                        // swallow the appended separator and the marker would never be printed.
                        int index = command.IndexOf('#');

                        if (index >= 0) 
                            command = command.Substring(0, index);
                    }

                    if (echoPrefix != null)
                        command = echoPrefix + command;

                    if (executeSeparator != null && command.IndexOf('>') < 0)
                        command += executeSeparator;

                    if (logicalCommandSeparator != null)
                        command += logicalCommandSeparator;

                    WriteRaw(command + '\n');

                    if (!nativelyEchoing)
                        return;

                    // For echoing shells other than cmd, the echoed command line is read first.
                    // The marker must then be at the front of message, so its echo can be dropped.
                    if (!requiresEchoOff) {
                        RawRead(false, null);

                        if (lastEcho != 0) {
                            if (socket.ReceiveRaw() >= 0)
                                throw new TerminalException(
                                    TerminalExceptionStatus.ProcessingError, 
                                    "Unable to process command.");
                        }
                        else {
                            message.Remove(0, echoLength);
                            lastEcho = -2;
                        }

                        return;
                    }
                }
                else {
                    // The -3 set by Initialize is resolved here by one read that consumes
                    // everything up to the first prompt.
                    if (lastEcho == -3) {
                        lastEcho = -2; 
                        RawRead(false, null);
                    }

                    if (lastEcho != 0)
                        throw new TerminalException(
                            TerminalExceptionStatus.OperationFailure, 
                            "Cannot send command while running.");

                    message.Remove(0, echoLength);
                    lastEcho = -2;

                    // ShellType.None sessions end each line with '\r' rather than '\n'.
                    WriteRaw(command + '\r');
                }

                // Reached for ShellType.None sessions and for echoing cmd shells. Echoed lines are
                // read and matched against the remaining command text until all of it has been
                // seen. For a password one read is taken and then the loop breaks.
                while (command.Length > 0) {
                    string result = RawRead(true, null);

                    if (isPassword)
                        break;

                    if (result == string.Empty)
                        continue;

                    // The echo is cleaned with stripDecoder so that wrap spaces and cursor escapes
                    // do not break the prefix comparison.
                    DecodeRaw(stripDecoder, echo, result);

                    if (echo.Length > 0 && 
                        command.StartsWith(echo.ToString()))
                    {
                        command = command.Substring(echo.Length);
                    }
                    else if (command + '\r' == echo.ToString()) {
                        command = string.Empty;
                    }
                    else  {                        
                        // A mismatch is an error while connected. After a disconnect only a
                        // command equal to "exit" (any case) is accepted as complete.
                        if (result != null || connected)
                            throw new TerminalException(
                                TerminalExceptionStatus.OperationFailure, 
                                "Unable to process command.");
                        
                        if (command.ToLower() == "exit")
                            break;
                        else
                            throw new TerminalException(
                                TerminalExceptionStatus.ReceivingError, 
                                "Connection closed.");
                    }
                }
                // Forces a rescan, so the next read starts looking for the command's prompt or
                // marker.
                lastEcho = -2;
            }
            finally {
                Done();
                ChangeState(originalState);
            }
        }

        /// <summary>
        /// Rebuilds the text the terminal visibly shows. A space followed by '\r' or backspace is
        /// dropped together with that character, and escape sequences recognised by the decoder are
        /// applied to strBld. changeAfter pads with spaces, and changeDelete trims from the end,
        /// for example a delete of 3 turns "abcd" into "a", while a delete of 5 on "ab" leaves it
        /// empty.
        /// </summary>
        private void DecodeRaw(Decoder decoder, StringBuilder strBld, string input) {
            decoder.ResetDelay();
            strBld.Length = 0;

            if (input == null)
                return;

            int delay = 0;

            for (int i = 0; i < input.Length; i++) {
                if (input[i] == ' ' && 
                    i + 1 < input.Length && 
                    (input[i + 1] == '\r' || input[i + 1] == 0x08))
                {
                    i++;
                    continue;
                }
                else if (decoder.IsEscapeChar(input[i])) {
                    if (decoder.changeBefore) {
                        // The next width × changeCursor plain characters are skipped. With a width
                        // of 80 and changeCursor 1, the following 80 characters are discarded.
                        delay = socket.width * decoder.changeCursor;

                        if (i + 1 < input.Length && 
                            (input[i + 1] == '\r' || input[i + 1] == 0x08))
                        {
                            i++;
                        }
                    }
                    else if (decoder.changeAfter) 
                        strBld.Append(' ', decoder.changeAfterCount);
                    else if (decoder.changeDelete) {
                        int delete = decoder.deleteCount;

                        if (delete > strBld.Length)
                            strBld.Length = 0;
                        else
                            strBld.Length -= delete;
                    }
                }
                else if (delay > 0)
                    delay--;
                else
                    strBld.Append(input[i]);
            }
        }

        /// <summary>
        /// Sending is followed by one poll, so any reply that is already waiting lands in message
        /// before the caller reads.
        /// </summary>
        private void WriteRaw(string command) {
            socket.SendRaw(command);
            DecodeContinuous();
        }

        /// <summary>
        /// Returns the number of decoded characters, 0 when nothing arrived, or -1 once the socket
        /// reports closure. In the last case connected is cleared and the state becomes
        /// Disconnected.
        /// </summary>
        private int DecodeContinuous() {
            int receivedCount = socket.ReceiveRaw();
            
            if (receivedCount > 0) {
                receivedCount = socket.Decode(message);

                lastRawReceiveTime = Environment.TickCount;
                // New data invalidates the cached tail in receivedResponse. Any negative lastEcho,
                // including -1 and -3, becomes -2 so that IsPromptFound scans again.
                receivedResponse = null;

                if (lastEcho < 0)
                    lastEcho = -2;

                return receivedCount;
            }

            if (receivedCount == 0) 
                return 0;

            connected = false;

            ChangeState(ShellSessionState.Disconnected);

            return -1;
        }        

        /// <summary>
        /// Sets lastEcho and echoLength to the next prompt, marker or question in message, and
        /// returns whether one was found. The result is cached: a non-negative lastEcho returns
        /// true and -1 returns false at once. The marker search runs only for ShellType.Unknown,
        /// the type Login sets; other types go straight to prompt-regex and question matching.
        /// </summary>
        private bool IsPromptFound(Question question) {
            if (lastEcho >= 0)
                return true;

            if (lastEcho == -1)
                return false;

            if (type == ShellType.Unknown) {
                if (statusPattern != null) {
                    int found = -1;
                    // Last start index at which the whole marker still fits. For a message of 20
                    // characters and a marker of 13, topIndex is 8, so i runs from 0 to 7.
                    int topIndex = message.Length + 1 - statusPattern.Length;
                    int skipIndex = 0;
                            
                    for (int i = 0; i < topIndex; i++) {
                        if (message[i] == statusPattern[0]) {
                            found = i;
                            skipIndex = 0;

                            for (int j = 1; j < statusPattern.Length; j++) {
                                char nextChr = message[i + j];

                                // cmd can break its prompt across lines, so '\r' and '\n' inside
                                // the marker are skipped and counted in skipIndex, which shifts
                                // the pattern index back by that many places.
                                if (requiresEchoOff && (nextChr == '\r' || nextChr == '\n')) {
                                    skipIndex++;
                                    continue;
                                }

                                if (nextChr != statusPattern[j - skipIndex]) {
                                    found = -1;
                                    break;
                                }
                            }

                            if (found >= 0) {          
                                // A match is kept unless this is an echoing, non-cmd shell and '$'
                                // follows the marker. That copy comes from the echoed command text
                                // rather than from shell output, so the search moves on.
                                if (!nativelyEchoing || 
                                    requiresEchoOff ||
                                    skipIndex != 0 || 
                                    found + statusPattern.Length >= message.Length ||
                                    message[found + statusPattern.Length] != '$') 
                                {
                                    break;   
                                }
                    
                                found = -1;
                            }
                        }
                    }

                    if (found >= 0) {
                        // For cmd the marker is the prompt itself: it spans the pattern plus any
                        // line breaks that were skipped, and no exit code is read from it.
                        if (requiresEchoOff) {
                            this.lastEcho = found;
                            this.echoLength = statusPattern.Length + skipIndex;
                            this.statusReceived = true;

                            return true;
                        }
                        else {
                            // The exit status runs up to the next '\n'. For
                            // "out\nqz-1A2B3C4D-:2\r\n", found is 4, exitCode becomes 2 and
                            // echoLength covers the marker through the newline. Without a newline
                            // yet, the marker counts as not found.
                            StringBuilder sb = new StringBuilder();

                            for (int i = found + statusPattern.Length; i < message.Length; i++) {
                                char nextChar = message[i];

                                if (nextChar != '\n') {
                                    sb.Append(nextChar);
                                    continue;
                                }

                                this.lastEcho  = found;
                                this.echoLength = i + 1 - found;
                                this.statusReceived = true;

                                if (sb.Length > 0)
                                    this.exitCode = CvtInt(sb.ToString().TrimEnd('\r'));

                                return true;
                            }
                        }    
                    }
                }

                // With no question to check, the failure is cached as -1 until new data arrives.
                if (question == null) {
                    this.lastEcho = -1;
                    return false;
                }
            }  
            
            // The tail is rebuilt when new data cleared it or when message has shrunk below its
            // length. With 3000 characters buffered, it covers indexes 1976 through 2999.
            if (receivedResponse == null || 
                receivedResponse.Length > message.Length) 
            {
                int messageLength = message.Length;
    
                receivedResponse =  message.ToString(
                    Math.Max(messageLength - QuestionCheckThreshold, 0), 
                    Math.Min(messageLength, QuestionCheckThreshold));
            }

            // Only ShellType.None uses the prompt set through SetPrompt. The last match in the
            // tail wins, found by matching again from one past each previous match.
            if (type == ShellType.None &&  promptPattern != null) {
                Match lastMatch = null;
                Match match = promptPattern.Match(receivedResponse);
                
                while (match.Success) {
                    lastMatch = match;
                    match = promptPattern.Match(receivedResponse, match.Index + 1);
                }
        
                if (lastMatch != null) {
                    // For a tail of 1024 characters whose last match starts at 1000, echoLength is
                    // 24; with 3000 characters in message, lastEcho becomes 2976.
                    echoLength = receivedResponse.Length - lastMatch.Index;
                    lastEcho = message.Length - echoLength;
                    statusReceived = true;

                    return true;
                }
            }
                        
            // Line breaks are removed before question matching, so a prompt that wrapped across
            // lines can still match.
            receivedResponse = receivedResponse.Replace("\r", "");
            receivedResponse = receivedResponse.Replace("\n", "");

            if (question != null && question.IsMatch(receivedResponse)) {
                // A question puts the cursor at the end of the buffer with no prompt text to skip.
                // statusReceived stays false, so the command is still treated as running.
                lastEcho = message.Length; 
                echoLength = 0;
                statusReceived = false;

                return true;
            }

            lastEcho = -1;
            return false;
        }

        /// <summary>
        /// Returns the next buffered character code and removes it from message. It returns -1 when
        /// the marker is at the front and a status was received. With stopOnEcho it returns -3 when
        /// message starts with the marker or with a partial prefix of it, leaving the buffer
        /// untouched.
        /// </summary>
        private int ReadNext(bool stopOnEcho) {
            if (lastEcho == 0) {
                // A question at the front of the buffer (statusReceived false) does not end
                // reading; the cursor is reset and reading continues.
                if (statusReceived)
                    return -1;

                lastEcho = -2;
            }

            if (stopOnEcho) {
                bool isEcho = true;
                
                for (int i = 0; i < message.Length; i++) {
                    if (i >= statusPattern.Length) {
                        return -3;
                    }

                    if (message[i] != statusPattern[i]) {
                        isEcho = false;
                        break;
                    }
                }
                    
                if (isEcho)
                    return -3;
            }

            char nextChar = message[0];

            message.Remove(0, 1);

            if (lastEcho > 0)
                --lastEcho;

            return nextChar;
        }

        /// <summary>
        /// Removes and returns the first charsToRead characters, records the prompt text at
        /// lastEcho as DetectedPrompt, and moves lastEcho back by the amount read; for example,
        /// lastEcho 10 minus 4 characters read leaves 6.
        /// </summary>
        private string ReadTilNewEcho(int charsToRead)  {
            // Reading past a known marker is an error. Reading past a question position just
            // forces a rescan.
            if (lastEcho >= 0 && lastEcho < charsToRead) {
                if (statusReceived) 
                    throw new 
                        TerminalException(
                            TerminalExceptionStatus.ProcessingError,
                            "Unable to process response.");


                lastEcho = -2;
            }

            if (lastEcho >= 0 && echoLength > 0)
                detectedPrompt = message.ToString(lastEcho, echoLength);
            else
                detectedPrompt = null;

            string returnValue = message.ToString(0, charsToRead);

            message.Remove(0, charsToRead);

            if (lastEcho > 0)
                lastEcho -= charsToRead;

            return returnValue;
        }

        /// <summary>
        /// Precondition: the marker or prompt must sit at the front of message. Its echoLength
        /// characters are removed, and the next read starts a new scan.
        /// </summary>
        private void SkipEcho() {
            if (lastEcho != 0) 
                throw new 
                    TerminalException(
                        TerminalExceptionStatus.ProcessingError,
                        "Unable to process response.");

            message.Remove(0, echoLength);
            lastEcho = -2;
        }

        /// <summary>
        /// Returns one character at a time and holds '\r' in ungetChar to decide what follows.
        /// "\r\n" comes out as '\n', a '\r' at the end of a response comes out as '\n', and '\r'
        /// before any other character comes out as '\r' followed by that character. So "a\r\nb"
        /// yields 'a', '\n', 'b'.
        /// </summary>
        private char InternalReadChar() {
            CheckBusy();

            try {
                if (lastEcho == -3)
                    return EndOfResponse;

                lastRawReceiveTime = Environment.TickCount;

                while (true) {
                    if (ungetChar != EndOfResponse && ungetChar != '\r') {
                        char chr = ungetChar;
                        ungetChar = EndOfResponse;
                        return chr;
                    }
                    
                    int receivedCount = DecodeContinuous();

                    if (receivedCount < 0 && message.Length == 0)
                        return EndOfResponse;

                    if (receivedCount > 0)
                        lastRawReceiveTime = Environment.TickCount;

                    IsPromptFound(null);

                    if (message.Length > 0) {
                        int read;

                        if (type == ShellType.None) {
                            read = ReadNext(false);

                            // In a ShellType.None session, a newline with fewer than 32 characters
                            // buffered and no prompt found yet leads to a short pause, giving the
                            // rest of the output time to arrive.
                            if (read == 10 && message.Length < 32 && this.lastEcho < 0)   
                                Thread.Sleep(KeystrokeSleepPeriod);   
                        }
                        else {
                            // stopOnEcho is true only after more than LongSleepPeriod of silence.
                            // A -3 result then means the buffer starts with the marker, so the
                            // loop waits and the read timeout still applies.
                            read = 
                                ReadNext(
                                    (Environment.TickCount - lastRawReceiveTime > LongSleepPeriod));

                            if (read == -3) {
                                if (receivedCount == 0 && timeout >= 0 && Environment.TickCount - lastRawReceiveTime > timeout)
                                    throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                                Thread.Sleep(1);
                                continue;
                            }
                        }


                        // A carriage return is never returned at once. The next pass decides,
                        // through the switch below, what to emit in its place.
                        if (read == 13) {
                            ungetChar = '\r';
                            continue;
                        }

                        if (ungetChar == '\r') {
                            switch (read) {
                            case -1:
                                ungetChar = EndOfResponse;
                                read = 10;
                                break;
                            case 10: 
                                ungetChar = EndOfResponse;
                                break;                            
                            default:
                                ungetChar = unchecked((char)read);
                                read = 13;
                                break;
                            }
                        }

                        return unchecked((char)read);
                    }

                    if (receivedCount == 0) {
                        if (timeout >= 0 && 
                            Environment.TickCount - lastRawReceiveTime > timeout) 
                        {
                            throw new
                                TerminalException(
                                    TerminalExceptionStatus.Timeout, 
                                    "Response reading timed out.");
                        }
                    }

                    // Sleep(0) only yields the thread, so this loop polls the socket without a
                    // fixed delay.
                    Thread.Sleep(0);
                }
            }
            finally {
                Done();
            }
        }

        /// <summary>
        /// Internal read used by Login, CheckCommandSanity and GetExitCode. It skips the busy
        /// check, because the caller either already holds it or runs before other use, and it never
        /// decodes escape sequences.
        /// </summary>
        private string RawRead(bool readLine, params string[] questionPrompt) {
            string result = InternalReadAll(readLine, false, questionPrompt);

            return TerminateReceivedData(result, readLine, false);
        }

        /// <summary>
        /// Polls the socket until a prompt, marker or question is found or the connection closes.
        /// With readLine false it returns everything before that point. With readLine true it
        /// returns one line at a time, up to and including its '\n', or the text before the prompt.
        /// </summary>
        private string InternalReadAll(
            bool readLine, 
            bool useSynchronization, 
            params string[] questionPrompt) 
        {
            if (useSynchronization)
                CheckBusy();

            ShellSessionState originalState = state;

            try {
                ChangeState(ShellSessionState.ProcessingResponse);

                // Returns null when no response is pending: the session is in its initial -3
                // state, or the prompt is already at the front of the buffer.
                if (lastEcho == -3 || lastEcho == 0) 
                    return null;

                Question question = Question.Create(this.options, questionPrompt);
                lastRawReceiveTime = Environment.TickCount;
                // Scan position for newlines in readLine mode. It persists across polls, so text
                // already checked is not scanned again.
                int found = 0;		    

                while (true) {
                    int receivedCount = DecodeContinuous();

                    if (receivedCount < 0 && message.Length == 0)
                        return null;

                    bool isQuestion = IsPromptFound(question);

                    // A question matched without a status marker. The loop waits ShortSleepPeriod
                    // and rescans if the socket has more data, so that a question-like line in the
                    // middle of the output does not end the read.
                    if (isQuestion &&
                        !statusReceived)
                    {
                        Thread.Sleep(ShortSleepPeriod);

                        if (socket.ReceiveRaw() > 0) {
                            lastEcho = -2;
                            continue;
                        }
                    }

                    if (!readLine) {
                        if (isQuestion)
                            return ReadTilNewEcho(lastEcho);
                    }
                    else {
                        // In readLine mode a question that begins before the scan position ends
                        // the line there. A question at index 0 yields null.
                        if (isQuestion && lastEcho < found) {
                            if (lastEcho == 0)
                                return null;

                            return ReadTilNewEcho(lastEcho);
                        }

                        while (found < message.Length) {
                            if (found == lastEcho) {
                                if (found == 0)
                                    return null;

                                return ReadTilNewEcho(found);
                            }

                            if (message[found] == '\n')
                                return ReadTilNewEcho(found + 1);

                            found++;
                        }

                        // A question at the very end of the buffer with no newline before it is
                        // returned as the final partial line.
                        if (isQuestion && 
                            !statusReceived && 
                            lastEcho == message.Length)
                        {
                            return ReadTilNewEcho(lastEcho);
                        }
                    }

                    // After the connection closes, whatever is left in the buffer is returned as
                    // the last piece of the response.
                    if (receivedCount < 0)
                        return ReadTilNewEcho(message.Length);
                            
                    if (receivedCount == 0) {
                        if (timeout >= 0 && 
                            Environment.TickCount - lastRawReceiveTime > timeout) 
                        {
                            throw new
                                TerminalException(
                                    TerminalExceptionStatus.Timeout, 
                                    "Response reading timed out.");
                        }

                        Thread.Sleep(0);
                    }
                }
            }
            finally {
                if (useSynchronization)
                    Done();

                ChangeState(originalState);
            } 
        }

        private string TerminateReceivedData(string data, bool readLine) {
            return TerminateReceivedData(data, readLine, true);
        }

        /// <summary>
        /// Normalises "\r\n" to "\n". In line mode one trailing '\n' is removed, so "ls output\r\n"
        /// becomes "ls output"; otherwise trailing '\r' characters are trimmed. Escapes are decoded
        /// only when StripEscapeSequences is on and decodeEscapes is true, which the public readers
        /// request and RawRead does not.
        /// </summary>
        private string TerminateReceivedData(
            string data, 
            bool readLine, 
            bool decodeEscapes)
        {
            if (data == null)
                return null;

            data = data.Replace("\r\n", "\n");

            if (readLine) {
                if (data[data.Length - 1] == '\n')
                    data = data.Substring(0, data.Length - 1);
            }
            else
                data = data.TrimEnd('\r');

            if (stripEscapeSequences)
                if (decodeEscapes)
                    return decoder.SynchronizeAndDecode(data);
    
            return data;
        }

        /// <summary>
        /// Gets or sets the ISynchronizeInvoke object to use for marshaling event handler 
        /// calls that are set up asynchronously with the Begin/End pattern.
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject {
            get { return synchronizingObject; }
            set { synchronizingObject = value; }
        }

        internal static string ValidateMethods() {
            return MethodsValidator.Validate(typeof(Methods));
        }
        
        /// <summary>
        /// Occurs when asynchronous operation WriteCommand is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> WriteCommandCompleted;

        /// <summary>Raises the WriteCommandCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnWriteCommandCompleted(IAsyncResult asyncResult) {
            // With SynchronizingObject set, the handler runs through BeginInvoke on the object's
            // thread without waiting. Otherwise it runs directly on the thread that completed the
            // operation. The other completion events below follow the same pattern.
            if (WriteCommandCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        WriteCommandCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    WriteCommandCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// Runs WriteCommand through AsyncMethodExecutor with the command as its only argument. The
        /// result must be passed to EndWriteCommand, which surfaces any exception the operation
        /// threw.
        /// </summary>
        public IAsyncResult BeginWriteCommand(
            string command, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.WriteCommand, 
                new object[] {command});
        } 

        /// <summary>
        /// The overloads without a callback route completion to OnWriteCommandCompleted, so the
        /// WriteCommandCompleted event fires. The fuller overload calls only the caller's callback.
        /// </summary>
        public IAsyncResult BeginWriteCommand(string command, object state) {
            return this.BeginWriteCommand(command, new AsyncCallback(this.OnWriteCommandCompleted), state);
        }

        public IAsyncResult BeginWriteCommand(string command) {
            return this.BeginWriteCommand(command, new AsyncCallback(this.OnWriteCommandCompleted), null);
        }

        public void EndWriteCommand(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.WriteCommand);
        }

        /// <summary>
        /// Occurs when asynchronous operation WritePassword is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> WritePasswordCompleted;

        /// <summary>Raises the WritePasswordCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnWritePasswordCompleted(IAsyncResult asyncResult) {
            if (WritePasswordCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        WritePasswordCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    WritePasswordCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// The parameter is named command but carries the password; it reaches WritePassword, which
        /// skips echo matching after the first read.
        /// </summary>
        public IAsyncResult BeginWritePassword(
            string command, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.WritePassword, 
                new object[] {command});
        } 

        public IAsyncResult BeginWritePassword(string command, object state) {
            return this.BeginWritePassword(command, new AsyncCallback(this.OnWritePasswordCompleted), state);
        }

        public IAsyncResult BeginWritePassword(string command) {
            return this.BeginWritePassword(command, new AsyncCallback(this.OnWritePasswordCompleted), null);
        }

        public void EndWritePassword(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.WritePassword);
        }

        /// <summary>
        /// Occurs when asynchronous operation ConsolePressKey is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ConsolePressKeyCompleted;

        /// <summary>Raises the ConsolePressKeyCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnConsolePressKeyCompleted(IAsyncResult asyncResult) {
            if (ConsolePressKeyCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        ConsolePressKeyCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ConsolePressKeyCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// The key is packed as the single argument for ConsolePressKey, which sends it directly
        /// without any busy check.
        /// </summary>
        public IAsyncResult BeginConsolePressKey(
            ConsoleKeyInfo keyInfo, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.ConsolePressKey, 
                new object[] {keyInfo});
        } 

        public IAsyncResult BeginConsolePressKey(ConsoleKeyInfo keyInfo, object state) {
            return this.BeginConsolePressKey(keyInfo, new AsyncCallback(this.OnConsolePressKeyCompleted), state);
        }

        public IAsyncResult BeginConsolePressKey(ConsoleKeyInfo keyInfo) {
            return this.BeginConsolePressKey(keyInfo, new AsyncCallback(this.OnConsolePressKeyCompleted), null);
        }

        public void EndConsolePressKey(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.ConsolePressKey);
        }

        /// <summary>
        /// Occurs when asynchronous operation SendBreak is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> SendBreakCompleted;

        /// <summary>Raises the SendBreakCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnSendBreakCompleted(IAsyncResult asyncResult) {
            if (SendBreakCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        SendBreakCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    SendBreakCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// The break length is passed through unchanged to SendBreak, which hands it to the socket.
        /// </summary>
        public IAsyncResult BeginSendBreak(
            int breakLength, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.SendBreak, 
                new object[] {breakLength});
        } 

        public IAsyncResult BeginSendBreak(int breakLength, object state) {
            return this.BeginSendBreak(breakLength, new AsyncCallback(this.OnSendBreakCompleted), state);
        }

        public IAsyncResult BeginSendBreak(int breakLength) {
            return this.BeginSendBreak(breakLength, new AsyncCallback(this.OnSendBreakCompleted), null);
        }

        public void EndSendBreak(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.SendBreak);
        }

        /// <summary>
        /// Occurs when asynchronous operation ReadRawData is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ReadRawDataCompleted;

        /// <summary>Raises the ReadRawDataCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnReadRawDataCompleted(IAsyncResult asyncResult) {
            if (ReadRawDataCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        ReadRawDataCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ReadRawDataCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// ReadRawData takes no arguments, so an empty argument array is passed. Its returned
        /// string is not exposed by EndReadRawData.
        /// </summary>
        public IAsyncResult BeginReadRawData(AsyncCallback callback, object state) {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.ReadRawData, 
                new object[] {});
        } 

        public IAsyncResult BeginReadRawData(object state) {
            return this.BeginReadRawData(new AsyncCallback(this.OnReadRawDataCompleted), state);
        }

        public IAsyncResult BeginReadRawData() {
            return this.BeginReadRawData(new AsyncCallback(this.OnReadRawDataCompleted), null);
        }

        public void EndReadRawData(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.ReadRawData);
        }

        /// <summary>
        /// Occurs when asynchronous operation WriteRawData is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> WriteRawDataCompleted;

        /// <summary>Raises the WriteRawDataCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnWriteRawDataCompleted(IAsyncResult asyncResult) {
            if (WriteRawDataCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        WriteRawDataCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    WriteRawDataCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// The data is sent by WriteRawData without waiting for the running command or touching the
        /// echo cursor.
        /// </summary>
        public IAsyncResult BeginWriteRawData(
            string rawData, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.WriteRawData, 
                new object[] {rawData});
        } 

        public IAsyncResult BeginWriteRawData(string rawData, object state) {
            return this.BeginWriteRawData(rawData, new AsyncCallback(this.OnWriteRawDataCompleted), state);
        }

        public IAsyncResult BeginWriteRawData(string rawData) {
            return this.BeginWriteRawData(rawData, new AsyncCallback(this.OnWriteRawDataCompleted), null);
        }

        public void EndWriteRawData(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.WriteRawData);
        }

        /// <summary>
        /// Occurs when asynchronous operation ReadLine is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ReadLineCompleted;

        /// <summary>Raises the ReadLineCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnReadLineCompleted(IAsyncResult asyncResult) {
            if (ReadLineCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        ReadLineCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ReadLineCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// The question prompts travel as one array argument; EndReadLine does not return the line
        /// that was read.
        /// </summary>
        public IAsyncResult BeginReadLine(
            string[] questionPrompt, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.ReadLine, 
                new object[] {questionPrompt});
        } 

        public IAsyncResult BeginReadLine(string[] questionPrompt, object state) {
            return this.BeginReadLine(questionPrompt, new AsyncCallback(this.OnReadLineCompleted), state);
        }

        public IAsyncResult BeginReadLine(string[] questionPrompt) {
            return this.BeginReadLine(questionPrompt, new AsyncCallback(this.OnReadLineCompleted), null);
        }

        public void EndReadLine(IAsyncResult asyncResult) {
            AsyncMethodExecutor.End(this, asyncResult, Methods.ReadLine);
        }

        /// <summary>
        /// Occurs when asynchronous operation ReadToEnd is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ReadToEndCompleted;

        /// <summary>Raises the ReadToEndCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnReadToEndCompleted(IAsyncResult asyncResult) {
            if (ReadToEndCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        ReadToEndCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ReadToEndCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// Same pattern as ReadLine, except that the operation reads up to the prompt and
        /// EndReadToEnd casts its result to a string.
        /// </summary>
        public IAsyncResult BeginReadToEnd(
            string[] questionPrompt, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.ReadToEnd, 
                new object[] {questionPrompt});
        } 

        public IAsyncResult BeginReadToEnd(string[] questionPrompt, object state) {
            return this.BeginReadToEnd(questionPrompt, new AsyncCallback(this.OnReadToEndCompleted), state);
        }

        public IAsyncResult BeginReadToEnd(string[] questionPrompt) {
            return this.BeginReadToEnd(questionPrompt, new AsyncCallback(this.OnReadToEndCompleted), null);
        }

        public string EndReadToEnd(IAsyncResult asyncResult) {
            return (string)AsyncMethodExecutor.End(this, asyncResult, Methods.ReadToEnd);
        }

        /// <summary>
        /// Occurs when asynchronous operation ExecuteCommand is completed.
        /// </summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ExecuteCommandCompleted;

        /// <summary>Raises the ExecuteCommandCompleted event.</summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        protected virtual void OnExecuteCommandCompleted(IAsyncResult asyncResult) {
            if (ExecuteCommandCompleted != null) 
                if (this.synchronizingObject != null)
                    this.synchronizingObject.BeginInvoke(
                        ExecuteCommandCompleted, 
                        new object[] {this, new AsyncMethodCompletedEventArgs(asyncResult)});
                else
                    ExecuteCommandCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
        } 

        /// <summary>
        /// ExecuteCommand performs a WriteCommand followed by a ReadToEnd, so the async operation
        /// occupies the busy flag twice in sequence.
        /// </summary>
        public IAsyncResult BeginExecuteCommand(
            string command, 
            AsyncCallback callback, 
            object state)
        {
            return AsyncMethodExecutor.Invoke(
                this, 
                callback, 
                state, 
                Methods.ExecuteCommand, 
                new object[] {command});
        } 

        public IAsyncResult BeginExecuteCommand(string command, object state) {
            return this.BeginExecuteCommand(command, new AsyncCallback(this.OnExecuteCommandCompleted), state);
        }

        public IAsyncResult BeginExecuteCommand(string command) {
            return this.BeginExecuteCommand(command, new AsyncCallback(this.OnExecuteCommandCompleted), null);
        }

        /// <summary>
        /// Casts the executor's result to the response text; any failure from the write or read
        /// surfaces here.
        /// </summary>
        public string EndExecuteCommand(IAsyncResult asyncResult) {
            return (string)AsyncMethodExecutor.End(this, asyncResult, Methods.ExecuteCommand);
        }

        /// <summary>
        /// Occurs when the state of the ShellBase object is changed.
        /// </summary>
        [Description("Occurs when the state of the ShellBase object is changed.")]
        public event EventHandler<ShellSessionStateChangedEventArgs> StateChanged;

        /// <summary>Raises the StateChanged event. </summary>
        /// <param name="e">A ShellSessionStateChangedEventArgs object.</param>
        protected virtual void OnStateChanged(ShellSessionStateChangedEventArgs e) {
            // Raised synchronously on whichever thread changes the state; it is not marshalled
            // through SynchronizingObject.
            if (StateChanged != null)
                StateChanged(this, e);
        }

        /// <summary>
        /// The event fires only on an actual change. Read and write paths switch to a working state
        /// and restore the previous one in finally, so listeners see each switch and its return.
        /// </summary>
        internal void ChangeState(ShellSessionState newState) {
            if (state == newState)
                return;

            ShellSessionState oldState = state;
            state = newState;

            OnStateChanged(new ShellSessionStateChangedEventArgs(oldState, newState));
        }

        /// <summary>
        /// Gets or sets the encoding to be used.
        /// </summary>
        /// <value>Encoding.</value>
        /// <seealso cref="ShellOptions.Encoding"/>        
        public Encoding Encoding { 
            get { return options.Encoding; }
            set { options.Encoding = value; }
        }
       
        /// <summary>
        /// Gets or sets the platform specific sequence used to send
        /// Break to the remote host.
        /// </summary>
        public BreakSequence BreakSequence {
            get { return options.BreakSequence; }
            set { options.BreakSequence = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the shell is connected to the remote host.
        /// </summary>
        /// <returns><c>true</c> if the shell is still connected, or <c>false</c> if connection terminated.</returns>
        public virtual bool IsConnected {
            // Based on state, which becomes Disconnected when a receive fails or Close runs. The
            // Connected property below reads the separate connected field instead.
            get { return state != ShellSessionState.Disconnected; }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds to wait for a message.
        /// The specified value is applied to both input and output communications.
        /// Use a value of -1 to indicate an infinite wait period.
        /// </summary>
        /// <value>Milliseconds or -1 for an infinite wait period. 
        /// Values less than 1 second are raised to 1 second.
        /// Default is 60 seconds.</value>
        public int Timeout {
            // int.MaxValue is reported as -1. The setter never stores it, so -1 is the only
            // infinite value the getter returns.
            get { return this.timeout == int.MaxValue ? -1 : this.timeout; }

            set {
                // Below -1 throws, and 0 becomes -1 (no timeout). Values from 1 to 999 are raised
                // to 1000, so 250 gives 1000, and values of 1000 and above are kept as they are.
                if (value < -1)
                    throw new ArgumentOutOfRangeException(
                        "value", value, "Timeout is out of range of valid values.");
                else if (value < 1)
                    this.timeout = -1;
                else if (value < 1000)
                    this.timeout = 1000;
                else
                    this.timeout = value;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the shell is connected to the remote host.
        /// </summary>
        /// <returns><c>true</c> if the shell is still connected, or <c>false</c> if 
        /// connection terminated.</returns>
        public bool Connected { 
            get { return this.connected; } 
        }
        
        /// <summary>
        /// Gets or sets a value that indicates whether escape sequences received from
        /// the server should be processed before being returned.
        /// </summary>
        /// <value>If <c>true</c>, the escape sequences received from the server will be 
        /// stripped before the response is returned.</value>
        public bool StripEscapeSequences { 
            get { return stripEscapeSequences; } 
            set { stripEscapeSequences = value; }
        }
        
        /// <summary>
        /// Sets a pattern that will be used to determine when
        /// response to a command is complete.
        /// </summary>
        /// <param name="prompt">Pattern to look for.</param>
        /// <param name="promptType">Indicates the type of the prompt pattern.</param>
        public void SetPrompt(string prompt, ShellPromptType promptType) {
            // A null prompt removes the pattern, so ShellType.None sessions fall back to question
            // matching only. The converted pattern is compiled with Multiline, so ^ and $ match at
            // each line of the scanned tail.
            if (prompt == null) {
                promptPattern = null;
                return;
            }
            
            switch (promptType)  {
            case ShellPromptType.RegularText:
                prompt = AsyncMethodExecutor.TextToRegex(prompt);
                break;

            case ShellPromptType.Mask:
                prompt = AsyncMethodExecutor.MaskToRegex(prompt);
                break;

            case ShellPromptType.Regex:
                prompt = AsyncMethodExecutor.Regex(prompt);
                break;
            }

            promptPattern = new Regex(prompt, RegexOptions.Multiline);
        }
        
        /// <summary>Gets last detected prompt.</summary>
        /// <value>The prompt found after the last response, or <c>null</c>.</value>
        public string DetectedPrompt { 
            get { return detectedPrompt; }
        }
        
        /// <summary>
        /// Gets a value that indicates whether a command is still running.
        /// </summary>
        /// <value><c>true</c> if a command is running on the server, 
        /// otherwise <c>false</c>.</value>
        public bool CommandRunning {
            get { 
                lock (syncObject) {
                    // True while there is a connection or buffered output, the session is not in
                    // its initial -3 state, and the cursor is not sitting on a received marker. A
                    // question at the front (statusReceived false) still counts as running.
                    return (connected || message.Length != 0) && 
                        lastEcho != -3 &&
                        (!statusReceived || lastEcho != 0) ? true : false;
                }
            }
        }
        
        /// <summary>
        /// Sends a key using specified console key information.
        /// </summary>
        /// <param name="key">Console key information to send.</param>
        public void ConsolePressKey(ConsoleKeyInfo key) {
            // The encoder is created on first use with its own new TerminalOptions rather than the
            // shell's options. The encoded key is sent straight to the socket, bypassing the busy
            // flag and echo tracking.
            if (keyEncoder == null) {
                keyEncoder = new TerminalKeyEncoder();
                keyEncoder.options = new TerminalOptions();
            }

            string str = keyEncoder.EncodeKey(key);
            socket.SendRaw(str);
        }

        /// <summary>
        /// Executes specified command. It does not return until 
        /// shell is prepared to accept another command.
        /// </summary>
        /// <param name="command">Command to be sent.</param>
        /// <returns>The command response.</returns>
        public string ExecuteCommand(string command) {
            // The write and the read each take and release the busy flag, so another operation
            // could start between them.
            this.WriteCommand(command);
            return this.ReadToEnd();
        }

        /// <summary>
        /// Gets a value indicating whether the end of the command response has reached.
        /// </summary>
        /// <value><c>true</c> if the end of the command response has reached; 
        /// otherwise, <c>false</c>.</value>
        public bool EndOfData {
            get {
                return endOfReadData;
            }
        }

        /// <summary>
        /// Reads the next character from the input communications.
        /// </summary>
        /// <returns>The next character from the input communications, or 
        /// <see cref="EndOfResponse"/> if no character is available.</returns>
        public char ReadChar() {
            // endOfReadData is set to true only when escape stripping is on and EndOfResponse is
            // reached.
            endOfReadData = false;

            if (!stripEscapeSequences)
                return InternalReadChar();
            else {
                char chr;

                // Characters the decoder treats as part of an escape sequence are read and dropped
                // until a plain character or the end of the response arrives.
                do {
                    chr = InternalReadChar();

                    if (chr == ShellBase.EndOfResponse) {
                        endOfReadData = true;
                        return chr;
                    }
                } while (decoder.IsEscapeChar(chr));

                return chr;
            }
        }

        /// <summary>
        /// Writes specified command to the shell. Does not return until 
        /// the shell is prepared to accept another command and return result.
        /// </summary>
        /// <param name="command">Command to be sent.</param>
        public void WriteCommand(string command) {
            // All validation, separator handling and echo consumption happen in
            // CheckCommandSanity; the command's output is left for the read methods.
            CheckCommandSanity(command, false);
        }

        /// <summary>
        /// Writes specified password to the shell. Does not return until 
        /// the command is sent.
        /// </summary>
        /// <param name="password">Password to be sent.</param>
        public void WritePassword(string password) {
            // Passing true makes CheckCommandSanity take a single read after sending and skip the
            // echo comparison.
            CheckCommandSanity(password, true);
        }

        /// <summary>
        /// Terminates the connection and releases all system resources.
        /// </summary>
        public void Close() {
            // Clears the connection flag before Reset, so CommandRunning and Connected report
            // false afterwards; options and the prompt pattern are kept.
            this.socket.Close();
            this.connected = false;

            Reset();
            ChangeState(ShellSessionState.Disconnected);
        }

        /// <summary>
        /// Gets the exit code of the previously executed command.
        /// </summary>
        /// <returns>The exit code.</returns>
        public int GetExitCode() {
            // cmd-style shells do not carry the status in their marker, so while at the prompt it
            // is fetched with a new command. A reply of "1\n…" gives 1; if the first line is
            // empty, the earlier exitCode is kept.
            if (requiresEchoOff && lastEcho == 0) {
                this.WriteCommand("echo %ERRORLEVEL%");
                
                string result = RawRead(false, null);
                int index = result.IndexOf('\n');
                
                if (index > 0) {
                    result = result.Substring(0, index).TrimEnd();
                    exitCode = CvtInt(result);
                }
            }

            // The stored code is passed through the socket's ExitValue before being returned to
            // the caller.
            return socket.ExitValue(exitCode);
        }
        
        /// <summary>
        /// Reads all data from the shell. Does not return until shell is 
        /// prepared to accept another command.
        /// </summary>
        /// <param name="questionPrompt">Zero or more regular expressions that may
        /// be output by the shell indicating that it needs additional information.</param>
        /// <returns>All text until new prompt or end of regular data.</returns>
        public string ReadToEnd(params string[] questionPrompt) {
            // Takes the busy flag and returns everything before the next prompt. It returns null
            // when no response is pending, with escape decoding applied when StripEscapeSequences
            // is on.
            return TerminateReceivedData(
                InternalReadAll(false, true, questionPrompt), false);
        }

        /// <summary>
        /// Reads all data from the shell. Does not return until shell is 
        /// prepared to accept another command.
        /// </summary>
        /// <returns>All text until new prompt or end of regular data.</returns>
        public string ReadToEnd() {
            return TerminateReceivedData(
                InternalReadAll(false, true, null), false);
        }

        /// <summary>
        /// Reads one line from the shell. Does not return until shell is 
        /// prepared to accept another command. 
        /// </summary>
        /// <param name="questionPrompt">Zero or more regular expressions that may
        /// be output by the shell indicating that it needs additional information.</param>
        /// <returns>The next line of text from the shell.</returns>
        public string ReadLine(params string[] questionPrompt) {
            // Returns one line without its line break, or the text before the prompt. It returns
            // null once the prompt is at the front of the buffer.
            return TerminateReceivedData(
                InternalReadAll(true, true, questionPrompt), true);
        }

        /// <summary>
        /// Reads one line from the shell. Does not return until shell is 
        /// prepared to accept another command. 
        /// </summary>
        /// <returns>The next line of text from the shell.</returns>
        public string ReadLine() {
            return TerminateReceivedData(
                InternalReadAll(true, true, null), true);
        }

        /// <summary>
        /// Sends break to remote host.
        /// </summary>
        /// <param name="breakLength">Length of the break.</param>
        public void SendBreak(int breakLength) {
            // Goes straight to the socket, with no busy check and no change to the read cursor.
            this.socket.SendBreak(breakLength);
        }
        
        /// <summary>
        /// Low level method to send a raw data to the remote host.
        /// </summary>
        /// <remarks>
        /// Unlike WriteCommand(), this method does not wait until
        /// previous commands finish.
        /// </remarks>
        /// <param name="rawData">Data to send.</param>
        public void WriteRawData(string rawData) {
            // Bypasses separators, echo consumption and the busy flag, so the read cursor does not
            // account for anything this sends.
            if (rawData == null)
                throw new ArgumentNullException("rawData");

            socket.SendRaw(rawData);
        }

        /// <summary>
        /// Low level method to read all the data currently available from 
        /// the remote host.
        /// </summary>
        /// <returns>All of the data in the receive buffer.</returns>
        public string ReadRawData() {
            // Decodes into a new builder rather than message, so this data never reaches the
            // prompt scanning or the read methods.
            StringBuilder sb = new StringBuilder();
            this.socket.Decode(sb);

            return sb.ToString();
        }
    }
}
