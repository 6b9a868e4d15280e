/*
 * A Windows Forms terminal control that opens a Telnet session by building a TelnetClient from its
 * stored server, port, timeout, proxy and threading settings, then attaching it to the base
 * terminal. Connect validates its arguments and calls ConnectImpl. InvokeMethod routes the
 * ConnectAsync id back to ConnectImpl, and the public ConnectAsync passes OnConnectCompleted as
 * its completion handler. The tc field holds the live client, and the Timeout and
 * InvokeFromCurrentThreads setters forward their values to it while it exists. Both events use
 * lock-free compare-and-swap accessors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Threading.Tasks;

using ComponentPro.Net;
using ComponentPro.Threading;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// TelnetTerminalControl is a Telnet Terminal Emulation control.
    /// </summary>
    [ToolboxItem(true)]
    [Description("Telnet Terminal Emulation control.")]
    [ToolboxBitmap(typeof(ComponentPro.Net.Terminal.TelnetTerminalControl), "TelnetTerminalControl.bmp")]
    public partial class TelnetTerminalControl : TerminalControl
    {
        /// <summary>
        /// Backing delegate for Connected, changed only through the compare-and-swap accessors.
        /// </summary>
        EventHandler connected;

        string serverName = "";
        /// <summary>
        /// 23 is the standard Telnet port and the value ServerPort starts with.
        /// </summary>
        int serverPort = 23;
        /// <summary>
        /// Stored value kept within the range that the Timeout setter enforces, and copied into
        /// every new client.
        /// </summary>
        int timeout = 60000;
        WebProxyEx webProxy = null;

        /// <summary>
        /// The current client. It is null before the first connect, after a failed attach and after
        /// Disconnect.
        /// </summary>
        TelnetClient tc;

        AsyncOperation m_AsyncOperation;

        /// <summary>
        /// Copied into each client created by ConnectImpl, so a value set while disconnected still
        /// applies to the next connection.
        /// </summary>
        bool InvokeFromCurrentThread;

        AsyncCompletedEventHandler connectCompleted;

        /// <summary>
        /// Method ids understood by InvokeMethod. ConnectAsync is the only member, with value 0.
        /// </summary>
        private enum AsyncOperationID { ConnectAsync};

        /// <summary>
        /// Initializes a new instance of the <c>TelnetTerminalControl</c> class.
        /// </summary>
        public TelnetTerminalControl()
        {
            // Line endings sent by this control default to carriage return plus line feed.
            NewLineType = TerminalNewLineType.CRLF;
        }
        /// <summary>
        /// Connects to telnet and associates with a copy of the active <see cref="T:ComponentPro.Net.Terminal.TelnetTerminalControl"/> instance.
        /// </summary>
        /// <param name="serverName">The name of the server.</param>
        /// <param name="serverPort">The server port.</param>
        private void ConnectImpl(string serverName, int serverPort)
        {
            // A fresh client is built on every call and takes the current field values at that
            // moment.
            tc = new TelnetClient(serverName, serverPort);
            tc.Timeout = timeout;
            tc.SetSocketFactory(webProxy);
            tc.InvokeFromCurrentThreads = InvokeFromCurrentThread;
            // The flag becomes true only after Attach returns, so the finally block clears tc and
            // marks the session Disconnected when Attach throws. The exception still propagates,
            // so Connected is not raised.
            bool ex = false;
            try
            {
                base.Attach(tc);
                ex = true;
            }
            finally
            {
                if (!ex)
                {
                    tc = null;
                    SetState(ShellSessionState.Disconnected);
                }
            }
            // Connected handlers run on the control's thread, and a call arriving from another
            // thread, such as the async path, is marshalled there with Invoke.
            if(InvokeRequired)
            {
                Invoke((Action<EventArgs>)OnConnected, EventArgs.Empty);
            }
            else
                OnConnected(EventArgs.Empty);
        }

        /// <summary>
        /// Disconnects from Telnet.
        /// </summary>
        public void Disconnect()
        {
            // The base terminal detaches first, then tc is cleared so later Timeout or threading
            // changes only update the stored fields.
            Detach();
			if (tc != null)
			{
				tc = null;
			}
        }

        /// <summary>
        /// Raises the <see cref="Connected"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnConnected(EventArgs e)
        {
            // Copying to a local keeps a handler removed on another thread between the check and
            // the call from producing a null call.
            EventHandler h = connected;
            if (h != null)
                h(this, e);
        }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        [DefaultValue("")]
        [Description("Gets or sets the server address - either a hostname or a dotted string IP address.")]
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                // Null is rejected, but an empty string, the default, is accepted here.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                serverName = value;
            }
        }

        /// <summary>
        /// Specifies the server port to use for Telnet connections. Default value is 23.
        /// </summary>
        [DefaultValue(23)]
        [Description("Gets or sets the server port. Default value is 23.")]
        public int ServerPort
        {
            get
            {
                return serverPort;
            }
            set
            {
                // The setter applies no range check, so values are not validated until connect
                // time.
                serverPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// This event is raised when the terminal is connected.
        /// </summary>
        public event EventHandler Connected
        {
            add
            {
                // Read, combine and swap, retrying when another thread changed connected in
                // between, so concurrent subscriptions are not lost.
                EventHandler x = connected;
                EventHandler y;
                do
                {
                    y = x;
                    x = System.Threading.Interlocked.CompareExchange<EventHandler>(ref connected, (EventHandler)Delegate.Combine(y, value), y);
                } while (x != y);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                EventHandler x = connected;
                EventHandler y;
                do
                {
                    y = x;
                    x = System.Threading.Interlocked.CompareExchange<EventHandler>(ref connected, (EventHandler)Delegate.Remove(y, value), y);
                } while (x != y);
            }
        }
        public void Connect(string serverName, int serverPort)
        {
            // The server name is passed by ref, so validation may replace it before ConnectImpl
            // uses it.
            ValidateConnectParameters(ref serverName, serverPort);
            ConnectImpl(serverName, serverPort);
        }
        public void Connect(string serverName)
        {
            // The port is the literal 23, not the ServerPort property.
            Connect(serverName, 23);
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WebProxyEx Proxy
        {
            get
            {
                return webProxy;
            }
            set
            {
                webProxy = value;
            }
        }
        /// <summary>
        /// Specifies the length of time before the operation times out.
        /// </summary>
        [DefaultValue(60000)]
        [Category("Behavior")]
        [Description("Specifies the length of time before the operation times out.")]
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                // Example values: -5 throws, -1 and 0 both become -1, 500 is raised to 1000, and
                // 1500 is kept as is.
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
                if (value < 1)
                    value = -1;
                else if (value < 1000)
                    value = 1000;
                timeout = value;
                // A live client receives the new value immediately.
                if (tc != null)
                    tc.Timeout = value;
            }
        }

        internal override AsyncOperation AsyncOperationContext
        {
            get { return m_AsyncOperation; }
            set { m_AsyncOperation = value; }
        }

        /// <summary>
        /// Gets or sets whether events are invoked from the current thread.
        /// </summary>
        public bool InvokeFromCurrentThreads
        {
            // While a client exists, its own setting is reported, otherwise the stored field.
            get { return tc == null ? InvokeFromCurrentThread : tc.InvokeFromCurrentThreads; }
            set
            {
                if (tc != null)
                    tc.InvokeFromCurrentThreads = value;
                // Stored even when a client exists, so the next ConnectImpl copies the same value.
                InvokeFromCurrentThread = value;
            }
        }

        /// <summary>
        /// Invokes async methods
        /// </summary>
        static object InvokeMethod(object instance, AsyncOperation asyncOperation, int methodId, params object[] args)
        {
            // The arguments are expected as a string followed by an int, matching ConnectImpl, and
            // other types fail at the casts.
            TelnetTerminalControl _this = (TelnetTerminalControl)instance;
            // An id outside the enum still converts, and the default branch then throws.
            AsyncOperationID id = (AsyncOperationID)methodId;
            switch (id)
            {
                case AsyncOperationID.ConnectAsync:
                    _this.ConnectImpl((string)args[0], (int)args[1]);
                    return null;
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "TelnetTerminalControl"));
            }
        }
        /// <summary>
        /// Occurs after a ConnectAsync call has been completed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs after a ConnectAsync call has been completed.")]
        [Category("Asynchronous Events")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler ConnectCompleted
        {
            add
            {
                // Same compare-and-swap pattern as the Connected accessors.
                AsyncCompletedEventHandler v = connectCompleted;
                AsyncCompletedEventHandler w;
                do
                {
                    w = v;
                    v = System.Threading.Interlocked.CompareExchange(ref connectCompleted, (AsyncCompletedEventHandler)Delegate.Combine(w, value), w);
                } while (v != w);
            }
            remove
            {
                AsyncCompletedEventHandler v = connectCompleted;
                AsyncCompletedEventHandler w;
                do
                {
                    w = v;
                    v = System.Threading.Interlocked.CompareExchange(ref connectCompleted, (AsyncCompletedEventHandler)Delegate.Remove(w, value), w);
                } while (v != w);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A local copy protects against a concurrent unsubscribe leaving the field null before
            // the call.
            AsyncCompletedEventHandler h = connectCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Connects to Telnet for an active <see cref="T:ComponentPro.Net.Terminal.TelnetTerminalControl"/> instance.
        /// </summary>
        /// <param name="serverName">The name of the server.</param>
        /// <param name="serverPort">The server port.</param>
        /// <param name="userState">An object containing state information about the connect operation.</param>
        public Task ConnectAsync(string serverName, int serverPort, object userState = null)
        {
            // OnConnectCompleted is handed to the four-argument ConnectAsync as the completion
            // callback, and userState defaults to null.
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }
    }
}
