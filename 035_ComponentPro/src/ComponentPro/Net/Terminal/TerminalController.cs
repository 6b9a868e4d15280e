/*
 * Moves terminal data between a data channel and an owning terminal object. Incoming data is read
 * from dataChannel, optionally copied to a log, and passed to parser.c_IBC between owner.c_AIE and
 * owner.c_CIE calls, while text collected in receivedText and rawText is raised through
 * DataReceived. When promptRegex is set, ProcessIncoming keeps reading until the raw text holds a
 * prompt match, then splits it into prompt and response and drops an echoed command. Outgoing keys
 * and text are encoded by keyEncoder and sent through Send, and SendMouse writes six-byte mouse
 * reports. One Options instance is shared by the parser, key encoder and data channel.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;

using ComponentPro.Diagnostics;

namespace ComponentPro.Net.Terminal
{
    internal class TerminalController
    {
        /// <summary>
        /// Polled through c_RWB for a count the code treats as pending input, read into readBuffer
        /// through c_LXB, and written to through c_HXB.
        /// </summary>
        readonly c_RJA dataChannel;
        readonly c_AMA owner;
        readonly c_XJA parser;
        readonly c_TJA keyEncoder;
        /// <summary>
        /// Holds data read from dataChannel before it is parsed; in prompt mode it is cleared only
        /// after a prompt is found, not between reads.
        /// </summary>
        readonly StringBuilder readBuffer;
        /// <summary>
        /// receivedText and rawText are cleared after DataReceived is raised and, in prompt mode,
        /// before each parse.
        /// </summary>
        internal readonly StringBuilder receivedText;
        internal readonly StringBuilder rawText;
        /// <summary>
        /// Optional external buffer that gets a copy of every AppendRawText call; null turns the
        /// copy off.
        /// </summary>
        StringBuilder captureBuffer;
        readonly c_YKA updateMode;
        TerminalOptions options;
        TextWriter logWriter;
        /// <summary>
        /// TickCount of the last timing marker written to the log; it is only read once
        /// logJustStarted is false.
        /// </summary>
        int lastLogTime;
        /// <summary>
        /// True after a new log writer is set, so the first incoming data sets lastLogTime instead
        /// of writing a marker for a meaningless gap.
        /// </summary>
        bool logJustStarted;
        internal string response;
        /// <summary>
        /// When set, ProcessIncoming switches to prompt mode and fills prompt and response from the
        /// text it parses.
        /// </summary>
        internal Regex promptRegex;
        internal string prompt;
        /// <summary>
        /// Text assumed to be echoed at the start of the output; only its length is used when
        /// response is cut out.
        /// </summary>
        internal string command;

        public TerminalOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                options = value;

                // The same instance is pushed to the parser, the key encoder and the data channel,
                // so all three always see the same settings.
                parser.c_Y7A = value;
                keyEncoder.c_Y7A = value;
                dataChannel.c_P0Q(value);
            }
        }

        public bool AutoScroll
        {
            get
            {
                return autoScroll;
            }
            set
            {
                autoScroll = value;
            }
        }

        public void SetCaptureBuffer(StringBuilder buffer)
        {
            captureBuffer = buffer;
        }

        public TextWriter LogWriter
        {
            get
            {
                return logWriter;
            }
            set
            {
                // Reassigning the current writer is ignored, so logJustStarted is not reset and
                // the parser.c_P5Q header is not written a second time.
                if (this.logWriter == value)
                {
                    return;
                }

                logWriter = value;
                logJustStarted = true;

                // A new writer starts with parser.c_P5Q; setting null writes nothing, and the
                // previous writer is neither flushed nor closed here.
                if (value != null)
                {
                    logWriter.Write(parser.c_P5Q);
                }
            }
        }

        public void SetConnection(c_ZJA connection)
        {
            // After the connection is handed to dataChannel, the log is flushed and the previous
            // prompt, response and command are cleared, so results from an earlier connection are
            // not reused.
            dataChannel.c_O0Q(connection);

            if (logWriter != null)
            {
                logWriter.Flush();
            }

            response = null;
            prompt = null;
            command = null;
        }

        public event DataReceivedEventHandler DataReceived;

        bool autoScroll = true;

        /// <summary>
        /// Reused for every mouse report: bytes 0 to 2 are ESC, '[' and 'M', and bytes 3 to 5 are
        /// the button code, column and row.
        /// </summary>
        readonly byte[] mouseReport = new byte[6];

        /// <summary>
        /// -1 means no position is recorded; SendMouse compares against these values to drop
        /// repeated positions and resets them on release.
        /// </summary>
        int lastMouseX = -1;
        int lastMouseY = -1;

        internal TerminalController(c_AMA terminal)
        {
            owner = terminal;

            dataChannel = new c_RJA();
            readBuffer = new StringBuilder();

            receivedText = new StringBuilder();
            rawText = new StringBuilder();

            parser = new c_UJA(this, terminal);
            keyEncoder = new c_SJA();

            // c_YKA.D makes GetUpdateMode choose the mode by data length.
            updateMode = c_YKA.D;
            // Set last because the Options setter uses parser, keyEncoder and dataChannel.
            Options = new TerminalOptions();
        }

        public void UpdateSize()
        {
            // Passes owner.c_S7I and owner.c_RZJ to the data channel; the cast in the log write
            // holds because the constructor always stores a c_UJA in parser.
            dataChannel.c_IJQ(owner.c_S7I, owner.c_RZJ);

            if (logWriter != null)
            {
                logWriter.Write(((c_UJA)parser).c_A6Q);
            }
        }

        public int WaitForData(int timeout)
        {
            // Polls every millisecond until data is pending or timeout milliseconds have passed,
            // then returns the pending count, which is 0 on timeout; a zero or negative timeout
            // checks only once.
            int start = Environment.TickCount;

            for (; ; )
            {
                int available = dataChannel.c_RWB();

                if (available != 0 || Environment.TickCount - start >= timeout)
                {
                    return available;
                }

                //give up remaining time slice
                Thread.Sleep(1);
            }
        }

        c_YKA GetUpdateMode(int length)
        {
            // When c_EKA.c_O9Q is false, only two modes are used, split at 1000 characters: 1000
            // gives B and 1001 gives C.
            if (!c_EKA.c_O9Q)
            {
                return (length > 1000) ? c_YKA.C : c_YKA.B;
            }

            if (updateMode != c_YKA.D)
            {
                return updateMode;
            }

            // Otherwise the length picks the mode: 0 or 1 gives A, 2 to 4 gives B, and 5 or more
            // gives C.
            switch (length)
            {
                case 0:
                case 1:
                    return c_YKA.A;
                case 2:
                case 3:
                case 4:
                    return c_YKA.B;
                default:
                    return c_YKA.C;
            }
        }

        public void Process(StringBuilder data)
        {
            // Parses caller-supplied data directly, bypassing dataChannel and the log, with a mode
            // chosen from the data's length.
            c_YKA mode = GetUpdateMode(data.Length);
            owner.c_AIE(mode);

            parser.c_IBC(data);

            owner.c_CIE();
        }

        public bool ProcessIncoming()
        {
            // Returns true when data was pending at entry, and false when none was or when prompt
            // mode gives up after 1000 ms; the finally block still runs on that early return.
            bool result = false;

            int now = Environment.TickCount;
            int processed = 0;
            int available = dataChannel.c_RWB();

            if (available > 0)
            {
                if (logWriter != null)
                {
                    if (!logJustStarted)
                    {
                        // lastLogTime moves only when a marker is written, so short gaps add up:
                        // reads 25 ms and 50 ms after a marker give one marker, ESC[37;50], on the
                        // second read.
                        int elapsed = now - lastLogTime;
                        if (elapsed >= 40 && !parser.c_O5Q)
                        {
                            logWriter.Write("\x1b[37;" + elapsed + "]");

                            //record the end time
                            lastLogTime = now;
                        }
                    }
                    else
                    {
                        logJustStarted = false;
                        lastLogTime = now;
                    }
                }

                if (autoScroll)
                {
                    owner.c_BDR(0);
                }
                c_YKA mode = GetUpdateMode(available);
                owner.c_AIE(mode);

                result = true;

                try
                {
                    if (promptRegex != null)
                    {
                        string text;
                        Match lastMatch, match;

                        // Reads until dataChannel is momentarily empty, then parses and searches;
                        // if no prompt has arrived, the loop keeps polling without sleeping until
                        // one does or 1000 ms have passed since entry.
                        for (; ; )
                        {
                            if (dataChannel.c_LXB(readBuffer) > 0)
                            {
                                if (logWriter != null)
                                {
                                    logWriter.Write(readBuffer.ToString());
                                }
                            }

                            // On timeout readBuffer is left uncleared, and prompt and response
                            // keep their earlier values.
                            if (Environment.TickCount - now > 1000)
                            {
                                return false;
                            }

                            if (dataChannel.c_RWB() <= 0)
                            {
                                // Both text buffers are reset so the prompt search and
                                // DataReceived see only the text from this parse.
                                receivedText.Length = 0;
                                rawText.Length = 0;

                                processed += readBuffer.Length;

                                parser.c_IBC(readBuffer);

                                text = rawText.ToString();
                                lastMatch = null;
                                // Each search restarts one character after the previous match, so
                                // the last match wins, overlapping ones included: for "a> b> "
                                // with the pattern ">" the matches are at 1 and 4, giving
                                // lastMatch.Index 4.
                                match = promptRegex.Match(text);

                                while (match.Success)
                                {
                                    lastMatch = match;
                                    match = promptRegex.Match(text, match.Index + 1);
                                }

                                if (lastMatch != null)
                                {
                                    break;
                                }
                            }
                        }

                        readBuffer.Length = 0;

                        // Walks back from the prompt match to the nearest CR or LF; prompt becomes
                        // everything after that break, and without a break the whole text is both
                        // prompt and response.
                        available = lastMatch.Index;
                        char ch = ' ';
                        while (available >= 0)
                        {
                            ch = text[available];
                            if (ch == '\r' ||
                                ch == '\n')
                            {
                                break;
                            }
                            available--;
                        }

                        int start;

                        if (available != -1)
                        {
                            prompt = text.Substring(available + 1);

                            // Steps back over the break, and also over its partner when the pair
                            // is CR LF or LF CR, so available ends on the last character of the
                            // response.
                            available--;
                            if (available >= 0)
                            {
                                if ((ch == '\n' && text[available] == '\r') ||
                                    (ch == '\r' && text[available] == '\n'))
                                {
                                    available--;
                                }
                            }

                            // Example: for "ls\r\nfile1\r\nfile2\r\n$ " with command "ls" and a
                            // match at 18, the break is at 17, prompt is "$ ", available ends at
                            // 15, start moves from 2 past the CR and LF to 4, and response is
                            // "file1\r\nfile2".
                            if (command != null)
                            {
                                if (text.Length > (start = command.Length))
                                {
                                    ch = text[start];

                                    if (ch == '\r')
                                    {
                                        start++;
                                        if (text[start] == '\n')
                                        {
                                            start++;
                                        }
                                    }
                                    else if (ch == '\n')
                                    {
                                        start++;
                                        if (text[start] == '\r')
                                        {
                                            start++;
                                        }
                                    }
                                }
                                else
                                {
                                    start = 0;
                                }
                            }
                            else
                            {
                                start = 0;
                            }

                            // When nothing lies between the echo and the prompt, as in "ls\r\n$ ",
                            // available ends at 1, below start at 4, and the whole raw text,
                            // prompt included, becomes the response.
                            if (available - start >= 0)
                            {
                                response = text.Substring(start, available - start + 1);

                                XTrace.WriteLine(null, this, TraceEventType.Verbose, "Execute", 0,
                                    "Found prompt: {0}.\r\nResponse has been stripped from {1} with length {2}\r\nRaw ending: {3}\r\nCommand: {4}",
                                    prompt, start, available - start + 1, text, command);
                            }
                            else
                            {
                                response = text;

                                XTrace.WriteLine(null, this, TraceEventType.Verbose, "Execute", 0,
                                    "Found prompt: {0}.\r\nResponse has not been stripped\r\nRaw ending: {1}\r\nCommand: {2}",
                                    prompt, text, command);
                            }
                        }
                        else
                        {
                            prompt = text;
                            response = text;
                        }
                    }
                    else
                    {
                        // Without a prompt pattern, data is parsed batch by batch, and the loop
                        // stops once more than 8192 characters have been processed, 1000 ms have
                        // passed or the channel is empty, which bounds the work done in one call.
                        for (; ; )
                        {
                            if (dataChannel.c_LXB(readBuffer) > 0)
                            {
                                if (logWriter != null)
                                {
                                    logWriter.Write(readBuffer.ToString());
                                }

                                processed += readBuffer.Length;

                                parser.c_IBC(readBuffer);

                                readBuffer.Length = 0;
                            }

                            if (!(processed <= 8192 &&
                                Environment.TickCount - now <= 1000 &&
                                dataChannel.c_RWB() > 0))
                            {
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    // Closes the owner.c_AIE call made above even on the early timeout return;
                    // DataReceived fires only when receivedText gathered text, and that needs a
                    // subscriber.
                    owner.c_CIE();

                    if (receivedText.Length > 0)
                    {
                        OnDataReceived();

                        receivedText.Length = 0;
                        rawText.Length = 0;
                    }
                }
            }

            return result;
        }

        void OnDataReceived()
        {
            if (DataReceived != null)
            {
                // Both buffers are copied into strings here because ProcessIncoming clears them
                // right after the event.
                DataReceived(this, new DataReceivedEventArgs(receivedText.ToString(), rawText.ToString()));
            }
        }

        public void AppendReceivedText(string data)
        {
            // Text is kept only while DataReceived has a subscriber, so without one receivedText
            // stays empty and no event is raised.
            if (DataReceived != null)
            {
                receivedText.Append(data);
            }
        }

        public void AppendRawText(string data)
        {
            // rawText is always appended because prompt matching reads it; captureBuffer gets an
            // extra copy when one is set.
            if (captureBuffer != null)
            {
                captureBuffer.Append(data);
            }
            rawText.Append(data);
        }

        public c_TKA MouseMode
        {
            get
            {
                return parser.c_TKA;
            }
        }

        public void PressKey(ConsoleKeyInfo key)
        {
            // Keys and text both go through keyEncoder.c_CCC and then Send with echo on, so
            // LocalEcho applies to both.
            string text = keyEncoder.c_CCC(key);
            Send(text, true);
        }

        public void SendText(string input)
        {
            string text = keyEncoder.c_CCC(input);
            Send(text, true);
        }

        public void Send(string data, bool echo)
        {
            // Null or empty data sends nothing and echoes nothing.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            // With local echo the outgoing text is parsed as if it had been received, inside its
            // own c_AIE(c_YKA.A) and c_CIE pair, before it is written to the channel.
            if (echo && options.LocalEcho)
            {
                owner.c_AIE(c_YKA.A);
                try
                {
                    parser.c_IBC(new StringBuilder(data));
                }
                finally
                {
                    owner.c_CIE();
                }
            }

            dataChannel.c_HXB(data);
        }

        /// <summary>
        /// Buttons already reported as held; a further press of a held button sends nothing until a
        /// c_SKA.B action clears it.
        /// </summary>
        c_UKA pressedButtons;

        public void SendMouse(int x, int y, c_UKA buttons, c_SKA action, bool shift, bool alt, bool control)
        {
            // Nothing is sent when buttons has no bit of c_UKA.E, or when the parser's mouse mode
            // is 0 or c_TKA.B.
            if ((buttons & c_UKA.E) == 0 ||
                parser.c_TKA == 0 ||
                parser.c_TKA == c_TKA.B)
            {
                return;
            }

            if ((action & c_SKA.Press) > 0)
            {
                // Actions with a c_SKA.Press bit are reported only in a mode with the MouseDrag
                // bit, and only when the position has changed since the last report.
                if ((parser.c_TKA & c_TKA.MouseDrag) == 0)
                {
                    return;
                }

                //not changed, ignored.
                if (lastMouseX == x && lastMouseY == y)
                {
                    return;
                }

                lastMouseX = x;
                lastMouseY = y;
            }

            // Coordinates are made 1-based and offset by 32, then capped at 255 so they fit in a
            // byte: column 10 becomes 43 and column 300 becomes 255.
            x = Math.Min(255, 33 + x);
            y = Math.Min(255, 33 + y);

            mouseReport[0] = 0x1b;
            mouseReport[1] = 0x5b;
            mouseReport[2] = 0x4d;
            mouseReport[4] = (byte)x;
            mouseReport[5] = (byte)y;

            //32 + 3 == 35 means un-press
            int code = 0x20;
            if (shift) code |= 0x04; // Shift was pressed.
            if (alt) code |= 0x08; // Alt was pressed.
            if (control) code |= 0x10; // Control was pressed.

            // For c_SKA.C another 0x20 is added, giving 0x40 before the modifier bits.
            if (action == c_SKA.C)
            {
                code += 0x20;
            }

            // A c_SKA.B action sends low bits 3, so with Shift the code byte is 0x27; it then
            // drops the given buttons from pressedButtons and forgets the last position.
            if (action == c_SKA.B)
            {
                mouseReport[3] = (byte)(code | 0x03);
                dataChannel.c_HXB(mouseReport);

                pressedButtons &= ~buttons;

                lastMouseX = lastMouseY = -1;

                return;
            }

            // Only the first active button in the order B, D, C is reported, with low bits 0, 1 or
            // 2, so Control with B gives 0x30; pressedButtons takes all the given buttons even
            // when no report was sent.
            if (IsButtonActive(action, buttons, c_UKA.B))
            {
                mouseReport[3] = (byte)code;
                dataChannel.c_HXB(mouseReport);
            }
            else if (IsButtonActive(action, buttons, c_UKA.D))
            {
                mouseReport[3] = (byte)(code | 0x01);
                dataChannel.c_HXB(mouseReport);
            }
            else if (IsButtonActive(action, buttons, c_UKA.C))
            {
                mouseReport[3] = (byte)(code | 0x02);
                dataChannel.c_HXB(mouseReport);
            }
            pressedButtons |= buttons;
        }

        bool IsButtonActive(c_SKA action, c_UKA buttons, c_UKA button)
        {
            // For c_SKA.C a button counts whenever it is in buttons; for other actions it must
            // also not already be held.
            return action == c_SKA.C ?
                ((buttons & button) > 0) :
                ((buttons & button) > 0 && (pressedButtons & button) == 0);
        }
    }
}
