/*
 * Pulls characters from a c_i channel and feeds each to a c_cr decoder that drives a
 * ScriptConsole. It can also copy the raw stream and inserted markers to a TextWriter log.
 * ProcessIncoming installs a c_bp handler for one read pass, and the nested ProcessorConsole
 * forwards written characters, resize notices and stop checks to that handler. Log text produced
 * while the decoder is inside an escape sequence is queued until the sequence ends.
 */
using System;
using System.Drawing;
using System.Text;
using System.IO;
using System.Collections.Generic;

internal class TerminalDataProcessor
{
    private readonly ScriptConsole console;
    private readonly c_y reporter;
    private readonly c_p decoder;
    private c_bp activeHandler;
    private bool stopRequested;
    private readonly StringBuilder reportedData;
    private readonly StringBuilder logBuffer;
    private readonly c_i channel;
    private TextWriter logWriter;
    private Nullable<int> lastLogTime;
    private readonly Queue<string> pendingLogText;
    private readonly StringBuilder writtenChars;

    public TerminalDataProcessor(c_h options, c_i channel, c_ch screen, c_y reporter)
    {
        // The console gets a back-reference so its overrides can reach activeHandler,
        // stopRequested and writtenChars.
        console = new ProcessorConsole(this, screen);
        this.channel = channel;
        this.reporter = reporter;
        decoder = new c_cr(console, options);
        logBuffer = new StringBuilder();
        writtenChars = new StringBuilder();
        reportedData = new StringBuilder();
        pendingLogText = new Queue<string>();
    }

    public void Close()
    {
        channel.c_cfa1c227();
    }

    private void FlushPendingLogText()
    {
        if (!decoder.IsInEscSequence && logWriter != null)
        {
            while (pendingLogText.Count > 0)
            {
                logBuffer.Append(pendingLogText.Dequeue());
            }
        }
    }

    public bool ProcessIncoming(c_bp handler, Action<StringBuilder> onWritten)
    {
        try
        {
            activeHandler = handler;
            console.BeginUpdate();
            ReadAvailableData();
            // The return value is read before the finally block clears stopRequested.
            return stopRequested;
        }
        finally
        {
            console.EndUpdate();
            stopRequested = false;
            activeHandler = null;
            if (reportedData.Length > 0)
            {
                reporter.c_3590764f(reportedData, writtenChars);
            }
            // onWritten gets the live writtenChars builder, which is emptied right after it
            // returns, so it must copy any text it keeps.
            if (onWritten != null)
            {
                onWritten(writtenChars);
            }
            reportedData.Length = 0;
            writtenChars.Length = 0;
        }
    }

    private void ReadAvailableData()
    {
        char ch;
        if (channel.c_32283498())
        {
            WriteToLog(c_m.c_f9a7040b(channel.Encoding));
        }
        int count;
        if (!channel.c_a7c6a539(out ch, out count))
        {
            return;
        }
        int now = Environment.TickCount;
        LogElapsedTime(now);
        // The count picks console calls before decoding. For example, 20 calls c_4595ad50 then
        // c_7c71ac0c, and 2000 calls c_4595ad50 then c_c2c3dffd.
        if (count > 16)
        {
            console.c_4595ad50();
        }
        if (count > 1024)
        {
            console.c_c2c3dffd();
        }
        else
        {
            console.c_7c71ac0c();
        }
        logBuffer.Length = 0;
        int remaining = count;
        bool stopped = false;
        do
        {
            if (logWriter != null)
            {
                logBuffer.Append(ch);
            }
            if (reporter.ReportData)
            {
                reportedData.Append(ch);
            }
            // Decoding may call back into ProcessorConsole and set stopRequested, which is checked
            // once this character is fully handled.
            decoder.c_d0bd94b1(ch);
            console.c_edca73bd();
            FlushPendingLogText();
            // Breaking here skips the next channel read, so further input waits for the next pass.
            if (stopRequested)
            {
                stopped = true;
                break;
            }
            remaining--;
        }
        while (remaining >= 0 && channel.c_a7c6a539(out ch, out count));
        if (stopped)
        {
            console.ResetReceivedLine();
        }
        if (logWriter != null)
        {
            logWriter.Write(logBuffer.ToString());
            logBuffer.Length = 0;
        }
        console.c_75173379();
        console.c_b5679179();
        console.c_4e28dffd();
    }

    public void WriteToLog(string text)
    {
        if (logWriter == null)
        {
            return;
        }
        // Queued text is not written between an escape sequence's characters. FlushPendingLogText
        // later appends it to logBuffer.
        if (!decoder.IsInEscSequence)
        {
            logWriter.Write(text);
            return;
        }
        pendingLogText.Enqueue(text);
    }

    public void LogConsoleResolution()
    {
        WriteToLog(string.Format("{0}{1}{2}", c_m.CustomSequenceMarkerStart, ((c_cr)decoder).ConsoleResolution, c_m.CustomSequenceMarkerStop));
    }

    internal void SetDecoderOptions(c_bx options)
    {
        decoder.Options = options;
    }

    public void SetLogWriter(TextWriter writer)
    {
        if (logWriter == writer)
        {
            return;
        }
        logWriter = writer;
        // The first read after a writer change records a start time instead of logging a gap
        // against the old log.
        lastLogTime = null;
        if (writer != null)
        {
            logWriter.Write(decoder.ActualState);
        }
    }

    private void LogElapsedTime(int now)
    {
        if (logWriter != null)
        {
            if (lastLogTime.HasValue)
            {
                int num = now - lastLogTime.Value;
                // Shorter gaps leave lastLogTime unchanged, so they add up. With last at 1000, now
                // at 1030 logs nothing, then now at 1050 logs 50.
                if (num >= 40)
                {
                    WriteToLog(c_m.c_7527d61b(num));
                    lastLogTime = new Nullable<int>(now);
                    return;
                }
            }
            else
            {
                lastLogTime = new Nullable<int>(now);
            }
        }
    }

    public int WaitForData(int timeout)
    {
        if (timeout == 0)
        {
            return channel.c_47a4a80e(1);
        }
        int num = Environment.TickCount + timeout;
        int num2 = timeout;
        // A negative timeout skips the loop and returns 0. Slices are at most 1000 before scaling,
        // and the rest is recomputed from TickCount, so 2500 gives about 1000, 1000, 500.
        while (num2 > 0)
        {
            int n = Math.Min(num2, 1000) * 1000;
            int num3 = channel.c_47a4a80e(n);
            if (num3 != 0)
            {
                return num3;
            }
            num2 = num - Environment.TickCount;
        }
        return 0;
    }

    public ScriptConsole Console
    {
        get { return console; }
    }

    public c_p Decoder
    {
        get { return decoder; }
    }

    public int? ExitCode
    {
        get { return channel.ExitCode; }
    }

    public bool IsConnected
    {
        get { return channel.IsConnected; }
    }

    private class ProcessorConsole : ScriptConsole
    {
        readonly TerminalDataProcessor owner;

        public ProcessorConsole(TerminalDataProcessor owner, c_ch screen) : base(screen)
        {
            this.owner = owner;
        }

        protected override void c_a359eb81()
        {
            c_bp handler = owner.activeHandler;
            if (handler != null)
            {
                // ReadAvailableData checks this flag after each character and ends the pass when
                // it is true.
                owner.stopRequested = handler.c_6e763395();
            }
        }

        protected override void c_103ebfe()
        {
            owner.LogConsoleResolution();
            if (owner.activeHandler != null)
            {
                // The resolution marker is logged even with no active handler. The size reaches a
                // handler only during ProcessIncoming.
                owner.activeHandler.Events.c_219b5d5e(new Size(Width, Height));
            }
        }

        public override void c_759a07c9(char ch)
        {
            c_bp handler = owner.activeHandler;
            if (handler != null)
            {
                // The cursor position is read before base.c_759a07c9 runs.
                handler.Events.c_311b670d(ch, CursorTop, CursorLeft);
            }
            base.c_759a07c9(ch);
            owner.writtenChars.Append(ch);
        }
    }
}
