/*
 * Drives a terminal session by moving text between a channel object, a parser that draws onto a
 * screen object, and a key encoder that turns keystrokes into outgoing text. Incoming data flows
 * through c_TSB: it is read from the channel in batches, optionally copied to a recording writer
 * with timing and encoding markers, and parsed inside a c_CNF/c_FNF screen update bracket.
 * Outgoing keystrokes, local echo and xterm-style mouse reports go through c_UPF or straight to
 * the channel. Text collected during parsing is handed to DataReceived subscribers once per batch.
 */
using System;
using System.Text;
using System.IO;

#region Using directives

using ComponentPro.Net.Terminal;

#endregion

internal class c_ORA {
    internal c_ORA(ComponentPro.Net.Terminal.c_KSA terminal) {
      screen = terminal;
      channel = new c_VQA();
      readBuffer = new StringBuilder();
      receivedData = new StringBuilder();
      c_K4U = new StringBuilder();
      parser = new c_XQA(this, terminal);
      keyEncoder = new c_BRA();
      updateMode = c_FSA.D;
      // Assigned through the property rather than the field so the parser, key encoder and channel
      // all receive the same settings instance.
      c_LGB = new c_MSA();
    }

    private readonly c_VQA channel;
    private readonly c_KSA screen;
    private readonly c_ARA parser;
    private readonly c_CRA keyEncoder;
    private readonly StringBuilder readBuffer;
    private bool scrollOnData = true;


    /// <summary>
    /// Reused for every report, so bytes 0 to 2 are constant and only bytes 3 to 5 change per
    /// event.
    /// </summary>
    private readonly byte[] mouseReport = new byte[6];
    private int lastMouseX = -1;
    private int lastMouseY = -1;
    private c_BSA pressedButtons;

    public c_MSA c_LGB {
      get { return settings; }
      set {
        settings = value;
        parser.c_LGB = value;
        keyEncoder.c_LGB = value;
        channel.c_MTU(value);
      }
    }

    public bool c_W4U {
      get { return scrollOnData; }
      set { scrollOnData = value; }
    }

    public void c_A5U() {
      channel.c_PTU(screen.c_RQH, screen.c_U5L);
      if (recorder != null) {
        recorder.Write("{0}{1}{2}",
          c_XRA.c_B5U, ((c_XQA) parser).c_UYU, c_XRA.c_C5U);
      }
    }

    internal StringBuilder c_K4U;

    /// <summary>
    /// A positive count is converted to milliseconds (3 becomes 3000); zero or a negative count
    /// becomes a 1 ms wait.
    /// </summary>
    public int c_D5U(int seconds) {
      if (seconds > 0) {
        seconds *= 1000;
      } else {
        seconds = 1;
      }
      return channel.c_NVB(seconds);
    }

    /// <summary>
    /// Without the c_KRA.c_Y3U flag, more than 1000 characters gives C and anything else B.
    /// </summary>
    private c_FSA GetUpdateMode(int charCount) {
      if (!c_KRA.c_Y3U) {
        if (charCount > 1000) {
          return c_FSA.C;
        }
        return c_FSA.B;
      }
      // A stored mode other than D takes precedence over the size-based choice.
      if (updateMode != c_FSA.D) {
        return updateMode;
      }
      // Batch size picks the mode: 0 or 1 gives A, 2 to 4 gives B, and 5 or more (for example 200)
      // gives C.
      switch (charCount) {
        case 0:
        case 1:
          return c_FSA.A;
        case 2:
        case 3:
        case 4:
          return c_FSA.B;
        default:
          return c_FSA.C;
      }
    }

    /// <summary>
    /// The try/finally guarantees c_FNF ends the screen update even if parsing throws.
    /// </summary>
    public void c_CYB(StringBuilder text) {
      c_FSA c = GetUpdateMode(text.Length);
      screen.c_CNF(c);
      try {
        parser.c_PBC(text);
      } finally {
        screen.c_FNF();
      }
    }

    /// <summary>
    /// Returns true only when the first wait found data; the loop then keeps reading until 8192
    /// characters are parsed, a second has passed, or the channel has nothing more within its wait.
    /// </summary>
    public bool c_TSB()
    {

      bool result = false;
      int start = Environment.TickCount;
      int charCount = 0;
      int available = channel.c_NVB(1000);

      if (available > 0) {

        int elapsed;

        // The first batch after a new recorder is attached only resets the clock; later batches
        // record a delay marker when at least 40 ticks have passed since the last one.
        if (recorder != null) {
          if (!recordingStarted) {
            elapsed = start - lastRecordTick;
            if (elapsed >= 40 && !((c_XQA)parser).c_HYU) {
              recorder.Write(c_XRA.c_G5U(elapsed));
              lastRecordTick = start;
            }
          } else {
            recordingStarted = false;
            lastRecordTick = start;
          }
        }

        if (scrollOnData) {
          screen.c_H5U(0);
        }

        c_FSA mode = GetUpdateMode(available);
        screen.c_CNF(mode);
        result = true;
        try {
          do {
            // Compared before the read so that the recording gets an encoding marker ahead of text
            // decoded with a changed code page.
            bool encodingChanged = channel.c_R2B != settings.c_R2B;
            if (channel.c_FWB(readBuffer) > 0) {
              if (recorder != null) {
                if (encodingChanged && !((c_XQA)parser).c_HYU) {
                  recorder.Write(c_XRA.c_MQB(channel.c_R2B.CodePage));
                }
                recorder.Write(readBuffer.ToString());
              }
              charCount += readBuffer.Length;
              parser.c_PBC(readBuffer);
              readBuffer.Length = 0;
            }
          } while (charCount <= 8192 && (Environment.TickCount - start <= 1000) &&
            channel.c_NVB(1000) > 0);
        } finally {
          // Subscribers are notified once per batch, and both collection buffers are cleared
          // afterwards so the next batch starts empty.
          screen.c_FNF();
          if (receivedData.Length > 0) {
            OnDataReceived();
            receivedData.Length = 0;
            c_K4U.Length = 0;
          }
        }

      }
      return result;
    }

    private void OnDataReceived() {
      DataReceivedEventHandler handler = DataReceived;
      if (handler != null) {
        handler(this, new DataReceivedEventArgs(receivedData.ToString(), c_K4U.ToString()));
      }
    }

    private readonly StringBuilder receivedData;
    public bool c_Y4U {
      get { return DataReceived != null; }
    }

    /// <summary>
    /// Text is kept only while DataReceived has subscribers, so nothing accumulates when no one is
    /// listening.
    /// </summary>
    public void c_VYU(StringBuilder data) {
      if (c_Y4U) {
        receivedData.Append(data);
      }
    }

    public void c_D2U(string data) {
      if (captureBuffer != null) {
        captureBuffer.Append(data);
      }
      if (DataReceived != null) {
        c_K4U.Append(data);
      }
    }

    private StringBuilder captureBuffer;

    public void c_Z4U(StringBuilder buffer) {
      captureBuffer = buffer;
    }

    private c_FSA updateMode;

    public c_ASA c_ASA {
      get { return parser.c_ASA; }
    }

    private TextWriter recorder;

    public TextWriter c_X4U {
      get { return recorder; }
      set {
        if (recorder == value) {
          return;
        }
        recorder = value;
        // Setting this flag makes the next c_TSB call reset the timing base instead of recording
        // the gap since an older writer.
        recordingStarted = true;
        if (value != null) {
          recorder.Write(parser.c_JYU);
        }
      }
    }

    private int lastRecordTick;
    private bool recordingStarted;

    public void c_KTU(c_ERA options) {
      channel.c_KTU(options);
      if (recorder != null) {
        recorder.Flush();
      }
    }

    public void c_M5U(ConsoleKeyInfo key) {
      String c = keyEncoder.c_LCC(key);
      c_UPF(c, true);
    }

    public void c_L5U(String text) {
      String c = keyEncoder.c_LCC(text);
      c_UPF(c, true);
    }

    /// <summary>
    /// Local echo is parsed onto the screen before the data is written to the channel.
    /// </summary>
    public void c_UPF(String data, bool echo) {
      if (data == null || data.Length == 0) {
        return;
      }
      if (echo && settings.c_O5U) {
        screen.c_CNF(c_FSA.A);
        try {
          parser.c_PBC(new StringBuilder(data));
        } finally {
          screen.c_FNF();
        }
      }
      channel.c_DWB(data);
    }

    public void c_P5U(int x, int y, c_BSA buttons, c_ZRA eventType, bool shift, bool alt,
        bool control) {
      // Ignored unless the buttons include E and the parser's mode is neither 0 nor B.
      if ((buttons & c_BSA.E) == 0 || parser.c_ASA == 0 || parser.c_ASA == c_ASA.B) {
        return;
      }
      // Events with bit 2 set are reported only when the mode has bit 4 or 8, and only when the
      // position differs from the last reported one.
      if (((int)eventType & 2) > 0) {
        if ((parser.c_ASA & (c_ASA)12) == 0) {
          return;
        }
        if (lastMouseX == x && lastMouseY == y) {
          return;
        }
        lastMouseX = x;
        lastMouseY = y;
      }
      // Coordinates are offset by 33 and capped at 255 to fit one byte, so x = 10 is sent as 43.
      x = Math.Min(255, 33 + x);
      y = Math.Min(255, 33 + y);
      mouseReport[0] = 0x1B;
      mouseReport[1] = (Byte) '[';
      mouseReport[2] = (Byte) 'M';
      mouseReport[4] = (Byte) x;
      mouseReport[5] = (Byte) y;
      // The button byte starts at 32; shift adds 4, alt 8 and control 16. For example, shift with
      // a new B press gives 36.
      int flags = 32;
      if (shift) {
        flags |= 4;
      }
      if (alt) {
        flags |= 8;
      }
      if (control) {
        flags |= 16;
      }
      if (eventType == c_ZRA.C) {
        flags += 32;
      }
      // A B event sends button code 3, clears those buttons from the held set and forgets the last
      // position.
      if (eventType == c_ZRA.B) {
        mouseReport[3] = (Byte) (flags | 3);
        channel.c_DWB(mouseReport);
        pressedButtons &= ~buttons;
        lastMouseX = lastMouseY = -1;
        return;
      }
      // Only the first newly pressed button in the order B, D, C is reported, with codes 0, 1 and
      // 2.
      if (IsNewButtonPress(eventType, buttons, c_BSA.B)) {
        mouseReport[3] = (Byte) flags;
        channel.c_DWB(mouseReport);
      } else if (IsNewButtonPress(eventType, buttons, c_BSA.D)) {
        mouseReport[3] = (Byte) (flags | 1);
        channel.c_DWB(mouseReport);
      } else if (IsNewButtonPress(eventType, buttons, c_BSA.C)) {
        mouseReport[3] = (Byte) (flags | 2);
        channel.c_DWB(mouseReport);
      }
      pressedButtons |= buttons;
    }

    /// <summary>
    /// For C events any held button matches; for other events the button must not already be
    /// recorded as pressed.
    /// </summary>
    private bool IsNewButtonPress(c_ZRA eventType, c_BSA buttons, c_BSA button) {
      if (eventType == c_ZRA.C) {
        return ((int)buttons & (int)button) > 0;
      }
      return ((int)buttons & (int)button) > 0 && (pressedButtons & button) == 0;
    }

    public event DataReceivedEventHandler DataReceived;

    private c_MSA settings;
  }
