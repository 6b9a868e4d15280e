/*
 * Links a terminal view to a connection and a parser, moving data both ways. Incoming data is read
 * in bounded batches, optionally copied to a record writer with delay and code-page markers, and
 * passed to the parser between the terminal's begin-update and end-update calls. Outgoing keys and
 * text pass through a keyboard translator, may be echoed locally through the parser, and are then
 * sent on the connection. Mouse input is encoded as six-byte reports. Parser text is collected and
 * delivered through the data-received event once per read batch, and only while a handler is
 * attached.
 */
using System.Text;
using System.IO;

using ComponentPro.Net.Terminal;
using System;

namespace ComponentPro.Net.Compatible {
internal class c_KOX
{
  private readonly c_HNX _connection;
  private readonly c_MOX _terminal;
  private readonly c_JOX _parser;
  private readonly c_KYX _keyboard;
  private readonly StringBuilder _readBuffer;
  private readonly StringBuilder _receivedData;
  internal StringBuilder c_G1X;
  private StringBuilder _capture;
  private c_U0X _forcedUpdateMode = c_U0X.c_V0X;
  private c_KNX _settings;
  public c_KNX c_PMD
  {
    get
    {
      return _settings;
    }

    // Pushes the same settings object to the parser, keyboard and connection. The constructor
    // relies on this by assigning settings only after those objects exist.
    set
    {
      _settings = value;
      _parser.c_PMD = value;
      _keyboard.c_PMD = value;
      _connection.c_XNX(value);
    }
  }
  public void c_T1X(StringBuilder builder)
  {
    _capture = builder;
  }
  private TextWriter _recordWriter;
  public TextWriter c_L2X
  {
    get
    {
      return _recordWriter;
    }

    // Assigning the current writer again does nothing. A new writer gets the parser's header text
    // written first, and _recordStarted makes the next read reset the timing base instead of
    // writing a delay marker.
    set
    {
      if(_recordWriter == value) {
        return;
      }
      _recordWriter = value;
      _recordStarted = true;
      if(value != null) {
        _recordWriter.Write(_parser.c_CYX);
      }
    }
  }
  public void c_WNX(c_JNX option)
  {
    _connection.c_WNX(option);
    if(_recordWriter != null) {
      _recordWriter.Flush();
    }
  }
  private int _lastRecordTime;
  private bool _recordStarted;
  public event DataReceivedEventHandler c_B1X;
  private bool _scrollOnData = true;
  public bool c_M2X
  {
    get
    {
      return _scrollOnData;
    }

    set
    {
      _scrollOnData = value;
    }
  }
  private readonly byte[] _mouseReport = new byte[6];
  private int _lastMouseX = -1;
  private int _lastMouseY = -1;
  private c_W0X _pressedButtons;
  internal c_KOX(c_MOX terminal)
  {
    _terminal = terminal;
    _connection = new c_HNX();
    _readBuffer = new StringBuilder();
    _receivedData = new StringBuilder();
    c_G1X = new StringBuilder();
    _parser = new c_HOX(this, terminal);
    _keyboard = new c_JYX();
    _forcedUpdateMode = c_U0X.c_V0X;
    c_PMD = new c_KNX();
  }
  public void c_U1X()
  {
    _connection.c_RNX(_terminal.c_Y9H, _terminal.c_ZNO);
    if (_recordWriter != null)
    {
      _recordWriter.Write("{0}{1}{2}", c_BSX.c_V1X, ((c_HOX)_parser).c_HYX, c_BSX.c_W1X);
    }
  }
  /// <summary>
  /// Converts seconds to milliseconds, so 3 becomes 3000. Zero or a negative value becomes a 1 ms
  /// poll.
  /// </summary>
  public int c_X1X(int timeout)
  {
    if(timeout > 0) {
      timeout *= 1000;
    }
    else {
      timeout = 1;
    }
    return _connection.c_V1(timeout);
  }
  /// <summary>
  /// When c_SZX.c_K0X is false, only the 1000-character threshold matters. Otherwise a forced mode
  /// other than c_V0X wins, and lengths 0–1, 2–4 and 5 or more map to three modes.
  /// </summary>
  private c_U0X GetUpdateMode(int length)
  {
    if(!c_SZX.c_K0X) {
      if(length > 1000) {
        return c_U0X.c_EJF;
      }
      return c_U0X.c_DJF;
    }
    if(_forcedUpdateMode != c_U0X.c_V0X) {
      return _forcedUpdateMode;
    }
    switch(length) {
       case 0:
       case 1:
      return c_U0X.c_J0;
       case 2:
       case 3:
       case 4:
      return c_U0X.c_DJF;
       default:
      return c_U0X.c_EJF;
    }
  }
  /// <summary>
  /// The finally block keeps every begin-update paired with an end-update, even when parsing
  /// throws.
  /// </summary>
  public void c_O4(StringBuilder data)
  {
    var mode = GetUpdateMode(data.Length);
    _terminal.c_LME(mode);
    try {
      _parser.c_DLA(data);
    }
    finally {
      _terminal.c_PME();
    }
  }
  /// <summary>
  /// Waits up to 1000 ms for data and returns false if none arrives.
  /// </summary>
  public bool c_WY()
  {
    bool received = false;
    int startTime = Environment.TickCount;
    int total = 0;
    int available = _connection.c_V1(1000);
    if(available > 0) {
      int elapsed;
      if(_recordWriter != null) {
        if(!_recordStarted) {
          elapsed = startTime - _lastRecordTime;
          // Example: if the last record time was 5000 and a read starts at 5100, a 100 ms delay
          // marker is written. Gaps under 40 ms are folded into the previous chunk.
          if(elapsed >= 40 && !_parser.c_BYX) {
            _recordWriter.Write(c_BSX.c_Y0X(elapsed));
            _lastRecordTime = startTime;
          }
        }
        else {
          _recordStarted = false;
          _lastRecordTime = startTime;
        }
      }
      if(_scrollOnData) {
        _terminal.c_Z0X(0);
      }
      var mode = GetUpdateMode(available);
      _terminal.c_LME(mode);
      received = true;
      try {
        bool encodingChanged;
        do {
          // This is checked before each read, so a code-page marker goes ahead of the text read
          // under the connection's encoding whenever it differs from the settings.
          encodingChanged = _connection.c_DBA != _settings.c_DBA;
          if(_connection.c_O2(_readBuffer) > 0) {
            if(_recordWriter != null) {
              if(encodingChanged && !_parser.c_BYX) {
                _recordWriter.Write(c_BSX.c_VW(_connection.c_DBA.CodePage));
              }
              _recordWriter.Write(_readBuffer.ToString());
            }
            total += _readBuffer.Length;
            _parser.c_DLA(_readBuffer);
            // Clears the shared buffer so the next read starts empty.
            _readBuffer.Length = 0;
          }
        }while(total <= 8192 && Environment.TickCount - startTime <= 1000 && _connection.c_V1(1000) > 0);
      }
      finally {
        _terminal.c_PME();
        // Fires at most once per batch, after the terminal update has ended. Both buffers are then
        // cleared so the next batch starts fresh.
        if(_receivedData.Length > 0) {
          RaiseDataReceived();
          _receivedData.Length = 0;
          c_G1X.Length = 0;
        }
      }
    }
    return received;
  }
  private void RaiseDataReceived()
  {
    if (c_B1X != null)
    {
      c_B1X(this, new DataReceivedEventArgs(_receivedData.ToString(), c_G1X.ToString()));
    }
  }
  public bool c_A2X
  {
    get
    {
      return c_B1X != null;
    }
  }
  /// <summary>
  /// Text is kept only while a handler exists, so nothing builds up when no one listens.
  /// </summary>
  public void c_CPX(StringBuilder text)
  {
    if(c_A2X) {
      _receivedData.Append(text);
    }
  }
  public void c_ASX(string text)
  {
    if(_capture != null) {
      _capture.Append(text);
    }
    if (c_B1X != null)
    {
      c_G1X.Append(text);
    }
  }
  public c_ZOX c_LVX
  {
    get
    {
      return _parser.c_LVX;
    }
  }
  public void c_B2X(ConsoleKeyInfo key)
  {
    var text = _keyboard.c_MNA(key);
    c_YME(text, true);
  }
  public void c_C2X(string text)
  {
    text = _keyboard.c_MNA(text);
    c_YME(text, true);
  }
  /// <summary>
  /// Null or empty text is ignored. Local echo happens only when the caller asks and c_E2X is set,
  /// and it is parsed before the text is sent.
  /// </summary>
  public void c_YME(string text, bool echo)
  {
    if(text == null || text.Length == 0) {
      return;
    }
    if(echo && _settings.c_E2X) {
      _terminal.c_LME(c_U0X.c_J0);
      try {
        _parser.c_DLA(new StringBuilder(text));
      }
      finally {
        _terminal.c_PME();
      }
    }
    _connection.c_L2(text);
  }
  public void c_F2X(int x, int y, c_W0X buttons, c_C1X action, bool shift, bool alt, bool control)
  {
    // Input is dropped unless a c_C1E bit is set and the parser's c_LVX mode is neither c_J0 nor
    // c_LRX. For c_B1X actions, the parser must have c_HRX or c_E1X set, and repeats at the same
    // cell are skipped.
    if((buttons & c_W0X.c_C1E) == 0) {
      return;
    }
    if(c_LVX == c_ZOX.c_J0 || c_LVX == c_ZOX.c_LRX) {
      return;
    }
    if(((action & c_C1X.c_B1X) > 0)) {
      if(((_parser.c_LVX & (c_ZOX.c_HRX | c_ZOX.c_E1X)) == c_ZOX.c_J0)) {
        return;
      }
      if(_lastMouseX == x && _lastMouseY == y) {
        return;
      }
      _lastMouseX = x;
      _lastMouseY = y;
    }
    // Offsets by 33 and caps at 255 so each coordinate fits in one byte; x = 10 gives 43.
    x = Math.Min(255, 33 + x);
    y = Math.Min(255, 33 + y);
    _mouseReport[0] = 27;
    _mouseReport[1] = 91;
    _mouseReport[2] = 77;
    _mouseReport[4] = (byte)x;
    _mouseReport[5] = (byte)y;
    // Modifier bits sit on top of base 32. For example, shift plus control gives 52, and a c_A7S
    // action adds another 32.
    int code = 32;
    if(shift) {
      code |= 4;
    }
    if(alt) {
      code |= 8;
    }
    if(control) {
      code |= 16;
    }
    if(action == c_C1X.c_A7S) {
      code += 32;
    }
    // Sends button code 3, clears the listed buttons from the pressed set, and resets the last
    // position so the next motion is reported.
    if(action == c_C1X.c_D1X) {
      _mouseReport[3] = (byte)(code | 3);
      _connection.c_L2(_mouseReport);
      _pressedButtons &= ~buttons;
      _lastMouseX = _lastMouseY = -1;
      return;
    }
    // Only the first matching button is reported, with code 0, 1 or 2. It is sent when the action
    // is c_A7S or when that button was not already held.
    if((action == c_C1X.c_A7S && (buttons & c_W0X.c_TCF) > 0)
      || ((buttons & c_W0X.c_TCF) > 0 && (_pressedButtons & c_W0X.c_TCF) == 0)) {
      _mouseReport[3] = (byte)code;
      _connection.c_L2(_mouseReport);
    }
    else if(action == c_C1X.c_A7S && (buttons & c_W0X.c_F1X) > 0
      || ((buttons & c_W0X.c_F1X) > 0 && (_pressedButtons & c_W0X.c_F1X) == 0)) {
      _mouseReport[3] = (byte)(code | 1);
      _connection.c_L2(_mouseReport);
    }
    else if(action == c_C1X.c_A7S && (buttons & c_W0X.c_UCF) > 0
      || ((buttons & c_W0X.c_UCF) > 0 && (_pressedButtons & c_W0X.c_UCF) == 0)) {
      _mouseReport[3] = (byte)(code | 2);
      _connection.c_L2(_mouseReport);
    }
    _pressedButtons |= buttons;
  }
}
}
