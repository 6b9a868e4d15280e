using System;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Net.Terminal;

// Written from the callers of the script evaluator (VirtualTerminal's WaitFor/ReadUntilPrompt, which hand them to
// a shell writer no part holds, and 042's c_dc.WaitForCore/ReadUntilCore/TrimResponse, the obfuscated copy of that
// writer): the wait loop that feeds a terminal shell's received data through the screen (Console) and evaluates
// the script events on it after each character, on each Delay or Duration deadline, on timeout and on close.
namespace ComponentPro.Net
{
    public partial class TerminalScript
    {
        private readonly Func<int, int> poll;
        private readonly Func<string> read;
        private readonly Console console;
        private readonly StringBuilder pending = new StringBuilder();
        private readonly StringBuilder receivedData = new StringBuilder();
        private string prompt;
        private Regex promptRegex;

        /// <summary>Evaluates script events on a screen of the given size fed by the shell's received data.</summary>
        public TerminalScript(TerminalShell shell, int columns, int rows)
        {
            if (shell == null) throw new ArgumentNullException("shell");
            poll = milliseconds => shell.IsConnected ? shell.PollRawData(milliseconds) : -1;
            read = shell.ReadRawData;
            console = new Console(columns, rows);
            Timeout = 60000;
        }

        /// <summary>Evaluates script events on the given screen, fed by the data source (VirtualTerminal's ShellWriter).</summary>
        internal TerminalScript(Func<int, int> poll, Func<string> read, Console console)
        {
            this.poll = poll;
            this.read = read;
            this.console = console;
            Timeout = 60000;
        }

        internal Console Screen { get { return console; } }

        /// <summary>The prompt text that ScriptEvent.Prompt and ReadUntilPrompt look for at the end of the received line.</summary>
        public string Prompt
        {
            get { return prompt; }
            set
            {
                prompt = value;
                promptRegex = value == null ? null : new Regex(Regex.Escape(value));
            }
        }

        /// <summary>Milliseconds without received data after which a wait ends with ScriptEvent.Timeout.</summary>
        public int Timeout { get; set; }

        public ScriptMatch LastResult { get; private set; }

        /// <summary>The text received during the last wait.</summary>
        public string ReceivedData { get { return receivedData.ToString(); } }

        public ScriptMatch WaitFor(params ScriptEvent[] events)
        {
            return WaitFor(ScriptEvent.Or(events));
        }

        public ScriptMatch WaitFor(ScriptEvent scriptEvent)
        {
            if (scriptEvent == null) throw new ArgumentNullException("scriptEvent", "Value cannot be null.");
            int started = Environment.TickCount;
            int lastData = started;
            int idle = 0;
            var script = new WaitforScript(scriptEvent, promptRegex, console);
            script.ProcessStartedAt = started;
            Action<char, int, int> written = script.Events.OnCharWritten;
            console.Written += written;
            receivedData.Length = 0;
            // a line ended before this wait is not a line of it (e.g. when control sequences come first)
            console.EndReceivedLine();
            try
            {
                while (true)
                {
                    // Text left over from the previous wait is processed before polling for more.
                    while (pending.Length > 0)
                    {
                        char ch = pending[0];
                        pending.Remove(0, 1);
                        if (console.Write(ch)) receivedData.Append(ch);
                        if (script.MatchEvents()) return LastResult = script.Match;
                    }
                    int delay = script.GetNextDelayEvent(idle);
                    int expiring = script.GetNextDelayExpiring(Environment.TickCount - started);
                    int wait = Math.Min(Math.Min(delay, expiring), Math.Max(0, Timeout - idle));
                    int result = Poll(wait);
                    if (result > 0)
                    {
                        // Any data restarts the idle clock: Timeout limits silence, not the whole wait.
                        lastData = Environment.TickCount;
                        idle = 0;
                        script.ElapsedDelay = 0;
                        continue;
                    }
                    idle = Environment.TickCount - lastData;
                    bool closed = result < 0;
                    if (!closed && (wait == delay || wait == expiring))
                    {
                        script.ElapsedDelay = idle;
                        if (script.MatchEvents()) return LastResult = script.Match;
                        continue;
                    }
                    if (script.MatchOperation(closed ? ScriptEventId.Closed : ScriptEventId.Timeout)) return LastResult = script.Match;
                    if (closed) throw new TerminalException(TerminalExceptionStatus.ReceivingError, "Connection closed.");
                    throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
                }
            }
            finally
            {
                console.Written -= written;
            }
        }

        /// <summary>Waits for the prompt and returns the text received before it.</summary>
        public string ReadUntilPrompt()
        {
            if (promptRegex == null)
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot perform operation, please specify the Prompt property first.");
            WaitFor(ScriptEvent.Prompt);
            string text = ReceivedData;
            // The prompt is removed only when its match ends exactly at the end of the text.
            Match match = promptRegex.Match(text);
            while (match.Success && match.Index + match.Length != text.Length) match = match.NextMatch();
            return match.Success ? text.Substring(0, match.Index) : text;
        }

        /// <summary>Positive when data came within the time, 0 when none came, negative when the shell is closed.</summary>
        private int Poll(int milliseconds)
        {
            int result = poll(milliseconds);
            if (result > 0) pending.Append(read());
            return result;
        }
    }
}
