/*
 * Exposes a c_XGA channel and its c_BKA session through the c_ZJA contract. Sends, receives,
 * resizes and breaks are forwarded to the channel, and the adapter traces counts and data for
 * sends, receives and resizes. Availability and wait results come from the channel's pending count
 * and state, plus a local disposed flag. The optional TerminalOptions value only changes how a
 * break is sent.
 */
using System;
using ComponentPro.Net;
using ComponentPro.Net.Terminal;
using ComponentPro.Diagnostics;
using ComponentPro.SecureShell;

internal class SshShellChannelAdapter : c_ZJA
{
    // These are the constants for terminal setup
    public const String DefaultTerminalType = "vt100";
    public const int DefaultColumns = 80;
    public const int DefaultRows = 25;

    private readonly c_XGA _channel;
    /// <summary>
    /// Set only by c_AUB; c_UXB and c_QWB report nothing available once it is set and no data is
    /// pending.
    /// </summary>
    private bool _disposed;
    private readonly c_BKA _session;
    /// <summary>
    /// May be null, in which case c_KJQ uses the channel's own break.
    /// </summary>
    private readonly TerminalOptions _options;

    internal SshShellChannelAdapter(c_XGA channel, c_BKA session) : this(channel, session, null)
    {
    }

    internal SshShellChannelAdapter(c_XGA channel, c_BKA session, TerminalOptions options)
    {
        _channel = channel;
        _session = session;
        _options = options;
    }

    #region c_ZJA implementations

    public override c_BKA c_Y7A
    {
        get { return _session; }
    }

    public override int c_TXB
    {
        get { return _channel.c_TJQ(); }
    }

    public override bool c_UXB
    {
        get
        {
            // Pending data keeps this true even after disposal; otherwise it requires state c_HHQ
            // and no disposal.
            if (_channel.c_TJQ() > 0)
                return true;
            return _channel.c_MB == c_KHA.c_HHQ && !_disposed;
        }
    }

    public override int c_CLQ
    {
        get
        {
            c_CHA info = _channel.c_DIQ;
            // A missing info object reads as 0 instead of throwing.
            return info == null ? 0 : (int)info.c_CLQ;
        }
    }

    public override int c_FIQ
    {
        get { return _channel.c_FIQ; }
    }

    public override int c_GIQ
    {
        get { return _channel.c_GIQ; }
    }

    public override c_AKA c_QWB()
    {
        // c_QWB and c_RWB both lock the channel object, so neither runs while the other holds the
        // lock.
        lock (_channel)
        {
            if (_channel.c_TJQ() > 0)
                return c_AKA.c_YOS;
            if (_channel.c_MB == c_KHA.c_HHQ && !_disposed)
                return c_AKA.c_YOS;
            return c_AKA.c_ZOS;
        }
    }

    public override c_CKA c_RWB(int timeout)
    {
        lock (_channel)
        {
            // A false result from the channel's wait within the timeout yields c_ZPS. Otherwise
            // c_ARS is returned when the channel reports a positive c_TXB, and c_CRS when it does
            // not.
            if (!_channel.c_RWB(timeout, c_W.c_J))
                return c_CKA.c_ZPS;
            if (_channel.c_TXB > 0)
                return c_CKA.c_ARS;
            return c_CKA.c_CRS;
        }
    }

    internal void TraceMessage(System.Diagnostics.TraceEventType eventType, c_OM category, String format, params Object[] args)
    {
        XTrace.WriteLine(null, this, eventType, category.ToString(), 0, format, args);
    }

    internal void TraceMessage(System.Diagnostics.TraceEventType eventType, c_OM category, String message)
    {
        XTrace.WriteLine(null, this, eventType, 0, message, category.ToString());
    }

    public override int c_HXB(byte[] buffer, int offset, int count)
    {
        int bytes = _channel.c_HXB(buffer, offset, count);
        // The count traced is the one the channel returned, which may differ from the requested
        // count.
        TraceMessage(System.Diagnostics.TraceEventType.Verbose, c_OM.c_LZ, "Sent {0} bytes of data.", bytes);
        TraceMessage(System.Diagnostics.TraceEventType.Transfer, c_OM.c_LZ,
              "Sent data: ", buffer, offset, bytes);
        return bytes;
    }

    public override int c_LXB(byte[] buffer, int offset, int count)
    {
        int bytes = _channel.c_LXB(buffer, offset, count);
        TraceMessage(System.Diagnostics.TraceEventType.Verbose, c_OM.c_LZ, "Received {0} bytes of data.", bytes);
        TraceMessage(System.Diagnostics.TraceEventType.Transfer, c_OM.c_LZ,
              "Received data: ", buffer, offset, bytes);
        return bytes;
    }

    public override void c_IJQ(int columns, int rows)
    {
        _channel.c_IJQ(columns, rows);
        TraceMessage(System.Diagnostics.TraceEventType.Verbose, c_OM.c_LZ, "Set terminal size to {0}x{1}.", columns, rows);
    }

    /// <summary>
    /// Single control bytes, sent through c_HXB so they are traced like any other send.
    /// </summary>
    private static readonly byte[] CtrlCSequence = new byte[] { 0x03 };
    private static readonly byte[] CtrlXSequence = new byte[] { 0x18 };
    private static readonly byte[] CtrlZSequence = new byte[] { 0x1a };

    public override void c_KJQ(int breakLength)
    {
        // Null options map to BreakSequence.Break, which falls to the default branch. breakLength
        // is used only in that branch; the control-byte cases ignore it.
        switch (_options == null ? BreakSequence.Break : _options.BreakSequence)
        {
            case BreakSequence.CtrlC:
                c_HXB(CtrlCSequence, 0, CtrlCSequence.Length);
                break;
            case BreakSequence.CtrlX:
                c_HXB(CtrlXSequence, 0, CtrlXSequence.Length);
                break;
            case BreakSequence.CtrlZ:
                c_HXB(CtrlZSequence, 0, CtrlZSequence.Length);
                break;
            default:
                _channel.c_KJQ(breakLength);
                break;
        }
    }

    public override bool c_N0Q
    {
        // Only c_CHQ reads as true, so any other channel value reads as false.
        get { return _channel.c_EIQ == c_EHA.c_CHQ; }
        set
        {
            if (value)
                _channel.c_EIQ = c_EHA.c_CHQ;
            else
                _channel.c_EIQ = c_EHA.c_BHQ;
        }
    }

    public override void c_AUB()
    {
        // Repeated calls return here, so the channel's c_AUB runs at most once.
        if (_disposed)
            return;
        if (_channel != null)
            _channel.c_AUB();
        // The flag is set after the channel call, so if that call throws, the adapter stays
        // undisposed.
        _disposed = true;
    }
    #endregion
}
