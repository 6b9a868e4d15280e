/*
 * Wraps a socket and an identifier for a handler that reports the name direct-tcpip and a window
 * of 0x10000 (65536) bytes. c_d177d635 starts an asynchronous receive into sq with c_a736ad48 as
 * the callback, unless ss is set. A disconnected socket or a failing BeginReceive goes to
 * c_a545af6d instead, with null or the exception. The terminal-size member does nothing, and
 * c_8db45fd8 also ends in c_a545af6d(null).
 */
using System;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Diagnostics;

internal partial class c_es : c_ch 
{
    private EventHandler<c_y<Exception>> a;
    private readonly int so;
    private readonly System.Net.Sockets.Socket sp;
    private byte[] sq;
    private c_cf sr;
    private volatile bool ss;
    internal object st;
    internal XTrace su;
    private readonly object b;

    public c_es(System.Net.Sockets.Socket socket, int identifier)
    {
        this.so = identifier;
        this.b = new object();
        this.sp = socket;
    }

    private void c_d177d635()
    {
        // ss is volatile, so this check reads the latest value written by any thread.
        if (!this.ss)
        {
            if (!this.sp.Connected)
            {
                this.c_a545af6d(null);
            }
            else
            {
                try
                {
                    this.sp.BeginReceive(this.sq, 0, this.sq.Length, SocketFlags.None, new AsyncCallback(this.c_a736ad48), null);
                }
                catch (Exception exception)
                {
                    this.c_a545af6d(exception);
                }
            }
        }
    }

    void c_ch.c_cfbb6ac(string terminalType, int columns, int rows)
    {
    }

    void c_ch.c_8db45fd8()
    {
        this.c_a545af6d(null);
    }

    int c_ch.SeldaniaInt32
    {
        get
        {
            return 0x10000;
        }
    }

    string c_ch.Name
    {
        get
        {
            return "direct-tcpip";
        }
    }

    public event EventHandler<c_y<Exception>> Event_0
    {
        add
        {
            EventHandler<c_y<Exception>> handler;
            EventHandler<c_y<Exception>> comparand = this.a;
            // Lock-free add: combine with the current list and swap it in only if the field still
            // holds what was read, retrying otherwise, so concurrent subscribers are not lost.
            do
            {
                handler = comparand;
                EventHandler<c_y<Exception>> handler3 = (EventHandler<c_y<Exception>>) Delegate.Combine(handler, value);
                comparand = Interlocked.CompareExchange<EventHandler<c_y<Exception>>>(ref this.a, handler3, handler);
            }
            while (comparand != handler);
        }
        remove
        {
            EventHandler<c_y<Exception>> handler;
            // The same retry loop is used for removal.
            EventHandler<c_y<Exception>> comparand = this.a;
            do
            {
                handler = comparand;
                EventHandler<c_y<Exception>> handler3 = (EventHandler<c_y<Exception>>) Delegate.Remove(handler, value);
                comparand = Interlocked.CompareExchange<EventHandler<c_y<Exception>>>(ref this.a, handler3, handler);
            }
            while (comparand != handler);
        }
    }
}
