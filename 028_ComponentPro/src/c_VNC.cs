/*
 * Wraps a c_UNC socket and, once c_YNC has run, routes sends, receives, availability counts and
 * polling through a c_USM channel built from the current SslConfig. Before that call, or after
 * c_AOC or c_S5 clears the channel, the same calls go straight to the inner socket. Endpoint,
 * c_W8, c_J5 and c_LAA calls always go to the inner socket, and accepted connections come back
 * wrapped in new, unsecured instances. Most members read the channel field once into a local, so a
 * concurrent clear between the null check and the use cannot cause a null dereference. Diagnostic
 * events reach subscribers through the c_YPM overloads after a log-level filter.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

internal class c_VNC : c_UNC
{
    /// <summary>
    /// Exposed through c_FQH; each c_C4 call yields a new, unsecured c_VNC over a fresh IPv4 TCP
    /// stream socket.
    /// </summary>
    private class SocketFactory : c_MWC
    {
        public c_UNC c_C4()
        {
            return new c_VNC();
        }
    }

    /// <summary>
    /// The factory has no fields, so one static instance is shared by every c_VNC.
    /// </summary>
    private static SocketFactory factory = new SocketFactory();

    /// <summary>
    /// Receives every unsecured data call and all endpoint, c_W8, c_J5 and c_LAA calls.
    /// </summary>
    private readonly c_UNC innerSocket;

    /// <summary>
    /// Non-null only from c_YNC until c_AOC or c_S5; while it is set, data calls take the secure
    /// path and c_DWM reports true.
    /// </summary>
    private c_USM secureChannel;

    /// <summary>
    /// Makes c_S5 act only on its first call.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Milliseconds; int.MaxValue stands for an infinite timeout and is reported as -1 by c_D5.
    /// </summary>
    private int timeout = 60000;

    /// <summary>
    /// Never null: the constructor creates a default, and the c_HUC setter replaces a null value
    /// with a new default.
    /// </summary>
    private ComponentPro.Net.SslConfig config;

    /// <summary>
    /// Defaults to c_OWC (2); events whose level is above this are dropped before any c_RWC is
    /// built.
    /// </summary>
    private c_NWC logLevel = c_NWC.c_OWC;

    private c_PWC eventHandlers;

    public event c_PWC c_UXC
    {
        // Synchronized accessors lock the instance while combining or removing delegates.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            eventHandlers = (c_PWC)System.Delegate.Combine(eventHandlers, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            eventHandlers = (c_PWC)System.Delegate.Remove(eventHandlers, value);
        }
    }

    public System.Net.Sockets.Socket c_T5
    {
        get
        {
            // Only a c_JNC inner socket exposes a raw Socket; any other c_UNC implementation gives
            // null.
            c_JNC plainSocket = innerSocket as c_JNC;
            if (plainSocket == null)
            {
                return null;
            }

            return plainSocket.c_T5;
        }
    }

    public int c_D5
    {
        get
        {
            if (timeout == int.MaxValue)
            {
                return -1;
            }

            return timeout;
        }
        // Values below -1 throw; -1 and 0 become infinite (int.MaxValue), and 1 to 999 are raised
        // to 1000. For example, 250 stores 1000, and 0 stores int.MaxValue and reads back as -1.
        set
        {
            if (value < -1)
            {
                throw new System.ArgumentOutOfRangeException("value", "Timeout is out of range of valid values.");
            }

            if (value < 1)
            {
                value = int.MaxValue;
            }
            else if (value < 1000)
            {
                value = 1000;
            }

            timeout = value;
            // An existing channel gets the new value at once; c_YNC copies the timeout into any
            // channel it creates later.
            c_USM channel = secureChannel;
            if (channel != null)
            {
                channel.c_D5 = timeout;
            }
        }
    }

    public System.Net.EndPoint c_XAA => innerSocket.c_XAA;

    public System.Net.EndPoint c_YAA => innerSocket.c_YAA;

    public bool c_ZAA
    {
        get
        {
            // When secured, the channel answers instead of the inner socket.
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_ZAA;
            }

            return innerSocket.c_ZAA;
        }
    }

    public int c_W5
    {
        get
        {
            // The channel is reread on each pass. Buffered channel bytes are returned first; if
            // c_T9K is false the result is 0; otherwise c_J1 runs and the loop checks again. The
            // inner socket's count is used only when no channel is set.
            while (true)
            {
                c_USM channel = secureChannel;
                if (channel == null)
                {
                    break;
                }

                int available = channel.c_W5;
                if (available > 0)
                {
                    return available;
                }

                if (!channel.c_T9K)
                {
                    return 0;
                }

                channel.c_J1();
            }

            return innerSocket.c_W5;
        }
    }

    public c_XWC c_WWC()
    {
        // The inner socket is checked first, so its c_ZAA wins even when a channel exists;
        // otherwise a channel with c_T9K set or buffered bytes also gives c_ZAA.
        if (innerSocket.c_WWC() == c_XWC.c_ZAA)
        {
            return c_XWC.c_ZAA;
        }

        c_USM channel = secureChannel;
        if (channel != null)
        {
            if (channel.c_T9K)
            {
                return c_XWC.c_ZAA;
            }

            if (channel.c_W5 > 0)
            {
                return c_XWC.c_ZAA;
            }
        }

        return c_XWC.c_WJA;
    }

    public bool c_YWC(int microSeconds, System.Net.Sockets.SelectMode mode)
    {
        c_USM channel = secureChannel;
        if (channel != null)
        {
            // True at once if the channel has buffered bytes or, when c_T9K is false, c_JKB equals
            // c_TGM. Otherwise the inner socket is polled with the full microSeconds and mode,
            // then c_J1 runs and the loop repeats. A true c_T9K skips the poll, and false is
            // returned only when an inner poll reports false.
            while (true)
            {
                if (channel.c_W5 > 0)
                {
                    return true;
                }

                if (!channel.c_T9K)
                {
                    if (channel.c_JKB == c_XPM.c_TGM)
                    {
                        return true;
                    }

                    if (!innerSocket.c_YWC(microSeconds, mode))
                    {
                        break;
                    }
                }

                channel.c_J1();
            }

            return false;
        }

        return innerSocket.c_YWC(microSeconds, mode);
    }

    [System.Obsolete("The SessionID property is deprecated. Please use the Session property instead.", false)]
    public string c_HUM
    {
        get
        {
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_HUM;
            }

            return null;
        }
    }

    /// <summary>
    /// Like the neighbouring channel-backed properties, this returns null when unsecured; c_X5C
    /// falls back to c_VKM.c_A1 instead.
    /// </summary>
    public c_B5C c_YSC
    {
        get
        {
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_STM();
            }

            return null;
        }
    }

    public c_VKM c_X5C
    {
        get
        {
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_X5C;
            }

            return c_VKM.c_A1;
        }
    }

    public c_CGE c_KUM
    {
        get
        {
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_KUM;
            }

            return null;
        }
    }

    public c_CGE c_MUC
    {
        get
        {
            c_USM channel = secureChannel;
            if (channel != null)
            {
                return channel.c_MUC;
            }

            return null;
        }
    }

    public bool c_DWM
    {
        get
        {
            if (secureChannel != null)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Reads config directly, which is safe from null only because the constructor and the c_HUC
    /// setter never leave config null.
    /// </summary>
    public c_DHM c_ZYD => config.c_ZYD;

    public c_YVM c_EWM => c_YVM.c_A1;

    public ComponentPro.Net.SslConfig c_HUC
    {
        get
        {
            return config;
        }
        // The current config must not report c_AZD, or the setter throws. Null becomes a fresh
        // default, and an incoming config with c_AZD set is not stored; the result of its
        // GetSslConfig is stored instead.
        set
        {
            if (config.c_AZD)
            {
                throw new System.InvalidOperationException("Cannot change parameters that are being used for a socket at the moment.");
            }

            if (value == null)
            {
                value = new ComponentPro.Net.SslConfig();
            }

            if (value.c_AZD)
            {
                config = value.GetSslConfig();
            }
            else
            {
                config = value;
            }
        }
    }

    private void DescribeEvent(c_VFM eventType, c_WFM direction, c_NWC level)
    {
        // The category is the event code shifted right by 16 bits, e.g. 0x00030001 gives category
        // 3.
        c_YFM category = (c_YFM)((int)eventType >> 16);
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        switch (category)
        {
            case c_YFM.c_AGM:
                stringBuilder.Append("Alert ");
                break;
            case c_YFM.c_BGM:
                stringBuilder.Append("State ");
                break;
            case c_YFM.c_HGA:
                stringBuilder.Append("Info ");
                break;
        }

        // InvariantCulture keeps the text independent of the current thread's culture.
        stringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", category, eventType);
        switch (direction)
        {
            case c_WFM.c_VGM:
                stringBuilder.Append(" was sent.");
                break;
            case c_WFM.c_WGM:
                stringBuilder.Append(" was received.");
                break;
        }

        if (eventType == c_VFM.c_SGM)
        {
            _ = secureChannel.c_JVM;
        }
    }

    public c_NWC c_TXC
    {
        get
        {
            return logLevel;
        }
        set
        {
            logLevel = value;
        }
    }

    /// <summary>
    /// Raises without the level filter; the delegate is copied to a local first, so an unsubscribe
    /// between the check and the call cannot null it.
    /// </summary>
    protected virtual void c_YPM(c_RWC args)
    {
        c_PWC handler = eventHandlers;
        if (handler != null)
        {
            handler(this, args);
        }
    }

    internal void c_YPM(c_VFM eventType, c_WFM direction, c_NWC level)
    {
        // Filtering comes first, so suppressed events allocate nothing. For example, with c_TXC at
        // c_OWC (2), a c_XGM (4) event is dropped while c_A1 and c_OWC events pass.
        if (level > logLevel)
        {
            return;
        }

        c_PWC handler = eventHandlers;
        if (handler == null)
        {
            return;
        }

        c_RWC args = new c_RWC(eventType, direction, level);
        handler(this, args);
    }

    /// <summary>
    /// Same filter and handler snapshot as above, with a c_XFM detail object attached to the event.
    /// </summary>
    internal void c_YPM(c_VFM eventType, c_WFM direction, c_NWC level, c_XFM details)
    {
        if (level > logLevel)
        {
            return;
        }

        c_PWC handler = eventHandlers;
        if (handler == null)
        {
            return;
        }

        c_RWC args = new c_RWC(eventType, direction, level, details);
        handler(this, args);
    }

    /// <summary>
    /// Same filter and handler snapshot; the buffer, offset and count go to c_RWC as given.
    /// </summary>
    internal void c_YPM(c_VFM eventType, c_WFM direction, c_NWC level, byte[] buffer, int offset, int count)
    {
        if (level > logLevel)
        {
            return;
        }

        c_PWC handler = eventHandlers;
        if (handler == null)
        {
            return;
        }

        c_RWC args = new c_RWC(eventType, direction, level, buffer, offset, count);
        handler(this, args);
    }

    /// <summary>
    /// The default instance wraps a new IPv4 TCP stream socket.
    /// </summary>
    public c_VNC()
        : this(System.Net.Sockets.AddressFamily.InterNetwork)
    {
    }

    public c_VNC(System.Net.Sockets.AddressFamily addressFamily)
        : this(new System.Net.Sockets.Socket(addressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
    {
    }

    public c_VNC(System.Net.Sockets.Socket socket)
        : this((c_UNC)new c_JNC(socket))
    {
        // These checks run only after the chained constructor has wrapped the socket in c_JNC;
        // each failure throws ArgumentException naming the socket parameter.
        if (socket.SocketType != System.Net.Sockets.SocketType.Stream)
        {
            throw new System.ArgumentException("Only stream sockets are supported.", "socket");
        }

        if (!socket.Blocking)
        {
            throw new System.ArgumentException("Non-blocking sockets are not supported.", "socket");
        }

        if (socket.ProtocolType != System.Net.Sockets.ProtocolType.Tcp)
        {
            throw new System.ArgumentException("Only TCP sockets are supported.", "socket");
        }
    }

    /// <summary>
    /// Accepts any c_UNC without type checks and starts with a default SslConfig and no channel.
    /// </summary>
    public c_VNC(c_UNC socket)
    {
        innerSocket = socket;
        config = new ComponentPro.Net.SslConfig();
    }

    /// <summary>
    /// These overloads forward to the four-argument c_E9 with offset 0 and, where missing, the full
    /// buffer length and SocketFlags.None.
    /// </summary>
    public int c_E9(byte[] buffer)
    {
        return c_E9(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None);
    }

    public int c_E9(byte[] buffer, System.Net.Sockets.SocketFlags socketFlags)
    {
        return c_E9(buffer, 0, buffer.Length, socketFlags);
    }

    public int c_E9(byte[] buffer, int size, System.Net.Sockets.SocketFlags socketFlags)
    {
        return c_E9(buffer, 0, size, socketFlags);
    }

    /// <summary>
    /// Receive overloads fill in the same defaults and forward to the four-argument c_JAA.
    /// </summary>
    public int c_JAA(byte[] buffer)
    {
        return c_JAA(buffer, 0, buffer.Length, System.Net.Sockets.SocketFlags.None);
    }

    public int c_JAA(byte[] buffer, System.Net.Sockets.SocketFlags socketFlags)
    {
        return c_JAA(buffer, 0, buffer.Length, socketFlags);
    }

    public int c_JAA(byte[] buffer, int size, System.Net.Sockets.SocketFlags socketFlags)
    {
        return c_JAA(buffer, 0, size, socketFlags);
    }

    public void c_YNC()
    {
        // Securing happens once per channel: it throws while a channel exists.
        if (secureChannel != null)
        {
            throw new System.InvalidOperationException("Socket is already secured.");
        }

        // Config is replaced by the result of c_G3K before validation, and that result is what the
        // channel receives.
        config = config.c_G3K();
        if (config.c_ZYD == c_DHM.c_N4 && config.c_VPM != c_BTH.c_ETH && (config.c_UPM == null || config.c_UPM.Length == 0))
        {
            throw new System.InvalidOperationException("Certificate policy set to request client certificate, but no accepted certificate authorities were specified.");
        }

        // The field is set before the channel's timeout is assigned and before its c_YNC runs, so
        // it stays set if that call throws.
        c_USM channel = secureChannel = new c_USM(this, innerSocket, config);
        channel.c_D5 = timeout;
        channel.c_YNC();
    }

    public void c_AOC()
    {
        // The field is cleared before the null check, so after this call the data methods go
        // directly to the inner socket, even if the channel's c_AOC throws.
        c_USM channel = secureChannel;
        secureChannel = null;
        if (channel == null)
        {
            throw new System.InvalidOperationException("Socket has not been secured yet.");
        }

        channel.c_AOC();
    }

    public c_MWC c_FQH => factory;

    public void c_W8(System.Net.EndPoint remoteEP)
    {
        innerSocket.c_W8(remoteEP);
    }

    public void c_W8(string host, int port)
    {
        innerSocket.c_W8(host, port);
    }

    public System.IAsyncResult c_J5(System.Net.EndPoint remoteEP, System.AsyncCallback callback, object state)
    {
        return innerSocket.c_J5(remoteEP, callback, state);
    }

    public System.IAsyncResult c_J5(string host, int port, System.AsyncCallback callback, object state)
    {
        return innerSocket.c_J5(host, port, callback, state);
    }

    public void c_P5(System.IAsyncResult asyncResult)
    {
        innerSocket.c_P5(asyncResult);
    }

    public System.Net.EndPoint c_Y8(c_UNC connection)
    {
        // A c_VNC argument is replaced by its inner socket, so the inner implementation receives
        // the wrapped c_UNC rather than the wrapper; other values pass through unchanged.
        if (connection is c_VNC secureSocket)
        {
            connection = secureSocket.innerSocket;
        }

        return innerSocket.c_Y8(connection);
    }

    public System.IAsyncResult c_N5(c_UNC connection, System.AsyncCallback callback, object state)
    {
        if (connection is c_VNC secureSocket)
        {
            connection = secureSocket.innerSocket;
        }

        return innerSocket.c_N5(connection, callback, state);
    }

    public System.Net.EndPoint c_Q5(System.IAsyncResult asyncResult)
    {
        return innerSocket.c_Q5(asyncResult);
    }

    public c_UNC c_X8()
    {
        // The accepted connection gets a default SslConfig, a 60-second timeout and no event
        // handlers, not this instance's settings.
        c_UNC accepted = innerSocket.c_X8();
        return new c_VNC(accepted);
    }

    public System.IAsyncResult c_O5(System.AsyncCallback callback, object state)
    {
        return innerSocket.c_O5(callback, state);
    }

    public c_UNC c_R5(System.IAsyncResult asyncResult)
    {
        // Completes an asynchronous accept with the same unsecured wrapping as c_X8.
        c_UNC accepted = innerSocket.c_R5(asyncResult);
        return new c_VNC(accepted);
    }

    public int c_E9(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags)
    {
        c_USM channel = secureChannel;
        if (channel == null)
        {
            return innerSocket.c_E9(buffer, offset, size, socketFlags);
        }

        channel.c_E9(buffer, offset, size);
        return size;
    }

    public int c_JAA(byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags socketFlags)
    {
        c_USM channel = secureChannel;
        if (channel == null)
        {
            return innerSocket.c_JAA(buffer, offset, size, socketFlags);
        }

        return channel.c_JAA(buffer, offset, size);
    }

    public object c_ZNC(object name)
    {
        c_USM channel = secureChannel;
        if (channel == null)
        {
            return null;
        }

        // Only "ReadStateCipher" and "WriteStateCipher" are recognised, answered from the
        // channel's c_BPM and c_APM; any other name, a non-string or an unsecured socket yields
        // null.
        if (name is string text)
        {
            switch (text)
            {
                case "ReadStateCipher":
                    return channel.c_BPM.c_X5C;
                case "WriteStateCipher":
                    return channel.c_APM.c_X5C;
            }
        }

        return null;
    }

    /// <summary>
    /// Shutdown goes straight to the inner socket even when secured.
    /// </summary>
    public void c_LAA(System.Net.Sockets.SocketShutdown how)
    {
        innerSocket.c_LAA(how);
    }

    public void c_S5()
    {
        // The closed flag makes repeat calls no-ops. The field is cleared first, and when a
        // channel existed its c_S5 is called instead of the inner socket's.
        if (!closed)
        {
            closed = true;
            c_USM channel = secureChannel;
            secureChannel = null;
            if (channel != null)
            {
                channel.c_S5();
            }
            else
            {
                innerSocket.c_S5();
            }
        }
    }
}
