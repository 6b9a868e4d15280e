/*
 * Wraps an SSH client object, the readonly client field of type c_IMA, in a virtual terminal, so a
 * caller can connect, log in and then get an interactive shell sized from the terminal's Columns
 * and Rows. The synchronous path goes straight to the client: Connect marks the state Connecting,
 * Authenticate or AuthenticateGssApi runs the client's login step, and OpenShell then builds the
 * shell command and marks the state Opened. The Begin and End methods run the same operations
 * through BeginAsyncCall and EndAsyncCall, each carrying a c_FMA MethodInfo value and an argument
 * array in the target method's parameter order. The overloads that take no callback route
 * completion to the matching Completed event. Four SSH events are forwarded from the client, which
 * is subscribed to only while this object has handlers of its own, and most settings are plain
 * pass-throughs to client members.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using ComponentPro.Net.Terminal;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Implements ISshIntegration and ISecureShellClient over a single client instance. The
    /// terminal side (screen size, history length, encoding, timeout and state changes) comes from
    /// VirtualTerminalBase, and each SSH member is delegated to the client one by one.
    /// </summary>
    public class SshVirtualTerminal : VirtualTerminalBase, ISshIntegration, ISecureShellClient
    {
        /// <summary>
        /// The standard SSH port. It is used whenever no port is given: by Connect(string), by the
        /// BeginConnect overloads without a port, and as the port handed to the client when the
        /// client is built.
        /// </summary>
        public const int DefaultPort = 22;

        /// <summary>
        /// Every connection, login and setting goes through this one object. It is created once in
        /// each constructor and, being readonly, is never replaced for the life of the terminal.
        /// </summary>
        readonly c_IMA client;

        /// <summary>
        /// Backing delegates for the three Completed events. Their add and remove accessors update
        /// them with a compare-and-swap loop rather than a lock, and the matching On...Completed
        /// methods read them to raise the events.
        /// </summary>
        EventHandler<AsyncMethodCompletedEventArgs> connectCompleted;
        EventHandler<AsyncMethodCompletedEventArgs> disconnectCompleted;
        EventHandler<AsyncMethodCompletedEventArgs> authenticateCompleted;

        /// <summary>
        /// Both constructors build the client the same way: with DefaultPort and a c_IMA.c_JMA
        /// delegate wrapping this object's c_IIE. Connect and OpenShell call that same c_IIE with a
        /// ShellSessionState, so the client holds a path back into this terminal's state handling.
        /// </summary>
        public SshVirtualTerminal(int columns, int rows) : base(columns, rows)
        {
            client = new c_IMA(DefaultPort, new c_IMA.c_JMA(c_IIE));
        }

        /// <summary>
        /// Matches the two-argument constructor but also passes historyMaxLength to the base
        /// terminal. The client setup is written out twice, so a change to it has to be made in
        /// both constructors.
        /// </summary>
        public SshVirtualTerminal(int columns, int rows, int historyMaxLength) : base(columns, rows, historyMaxLength)
        {
            client = new c_IMA(DefaultPort, new c_IMA.c_JMA(c_IIE));
        }

        protected override void OnStateChanged(ShellSessionStateChangedEventArgs e)
        {
            // Base handling runs first, so listeners see the Closed state before any disconnect
            // starts.
            base.OnStateChanged(e);
            // Disconnect is only called while the client's c_R2D member is non-null. OpenShell,
            // StartIntegration and ServerId all dereference that same member, and when it is null
            // a Closed state leaves the client untouched.
            if (e.State == ShellSessionState.Closed && client.c_R2D != null)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// This terminal's own Banner subscribers. The client's Banner event is hooked only while
        /// this list is non-empty.
        /// </summary>
        event BannerEventHandler _banner;

        /// <summary>
        /// OnBanner is subscribed to the client only on the change from no handlers to some, and
        /// unsubscribed only on the change back to none, so the client holds at most one link to
        /// OnBanner. Example: adding A attaches, adding B does nothing, removing A does nothing,
        /// and removing B detaches. Adding null leaves the list null, so nothing is attached.
        /// </summary>
        public event BannerEventHandler Banner {
            add {
                bool wasEmpty = _banner == null;
                _banner += value;
                if (wasEmpty && _banner != null && client != null)
                    client.Banner += OnBanner;
            }
            remove {
                bool wasEmpty = _banner == null;
                _banner -= value;
                if (!wasEmpty && _banner == null && client != null)
                    client.Banner -= OnBanner;
            }
        }

        /// <summary>
        /// Re-raises the client's event with this terminal as the sender instead of the client,
        /// passing the same BannerEventArgs on unchanged.
        /// </summary>
        protected virtual void OnBanner(object sender, BannerEventArgs e)
        {
            if (_banner != null)
                _banner(this, e);
        }

        /// <summary>
        /// HostKeyVerifying subscribers, hooked to the client lazily in the same way as Banner.
        /// </summary>
        event HostKeyVerifyingEventHandler _hostKeyVerifying;

        /// <summary>
        /// Same attach-on-first, detach-on-last rule as Banner. While no handler is subscribed
        /// here, OnHostKeyVerifying is not attached to the client's event at all.
        /// </summary>
        public event HostKeyVerifyingEventHandler HostKeyVerifying {
            add {
                bool wasEmpty = _hostKeyVerifying == null;
                _hostKeyVerifying += value;
                if (wasEmpty && _hostKeyVerifying != null && client != null)
                    client.HostKeyVerifying += OnHostKeyVerifying;
            }
            remove {
                bool wasEmpty = _hostKeyVerifying == null;
                _hostKeyVerifying -= value;
                if (!wasEmpty && _hostKeyVerifying == null && client != null)
                    client.HostKeyVerifying -= OnHostKeyVerifying;
            }
        }

        /// <summary>
        /// Forwards the client's host key check to this terminal's handlers with this terminal as
        /// the sender. The handlers give their answer through e.Accept on the same arguments object
        /// the client passed in.
        /// </summary>
        protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e)
        {
            if (_hostKeyVerifying != null)
                _hostKeyVerifying(this, e);
            else
            {
                e.Accept = true;
            }
        }

        /// <summary>
        /// PasswordChangeRequest subscribers, hooked to the client only while at least one is
        /// present.
        /// </summary>
        event PasswordChangeRequestEventHandler _passwordChangeRequest;

        /// <summary>
        /// OnPasswordChangeRequest is attached on the first subscriber and detached when the last
        /// one leaves. Removing a handler that was never added leaves the list unchanged, so no
        /// detach happens, and removing from an empty list is also a no-op.
        /// </summary>
        public event PasswordChangeRequestEventHandler PasswordChangeRequest {
            add {
                bool wasEmpty = _passwordChangeRequest == null;
                _passwordChangeRequest += value;
                if (wasEmpty && _passwordChangeRequest != null && client != null)
                    client.PasswordChangeRequest += OnPasswordChangeRequest;
            }
            remove {
                bool wasEmpty = _passwordChangeRequest == null;
                _passwordChangeRequest -= value;
                if (!wasEmpty && _passwordChangeRequest == null && client != null)
                    client.PasswordChangeRequest -= OnPasswordChangeRequest;
            }
        }

        /// <summary>
        /// Relays to this terminal's handlers with this terminal as the sender. With none attached,
        /// the arguments are left exactly as the client set them.
        /// </summary>
        protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e)
        {
            if (_passwordChangeRequest != null)
                _passwordChangeRequest(this, e);
        }

        /// <summary>
        /// AuthenticationRequest subscribers. The client's event is hooked only while this is
        /// non-null.
        /// </summary>
        event SshAuthenticationRequestEventHandler _authenticationRequest;

        /// <summary>
        /// Same attach-on-first, detach-on-last rule as the other forwarded events. Whether to
        /// attach or detach depends only on whether this list was empty before and after the
        /// change, not on which handler was added.
        /// </summary>
        public event SshAuthenticationRequestEventHandler AuthenticationRequest {
            add {
                bool wasEmpty = _authenticationRequest == null;
                _authenticationRequest += value;
                if (wasEmpty && _authenticationRequest != null && client != null)
                    client.AuthenticationRequest += OnAuthenticationRequest;
            }
            remove {
                bool wasEmpty = _authenticationRequest == null;
                _authenticationRequest -= value;
                if (!wasEmpty && _authenticationRequest == null && client != null)
                    client.AuthenticationRequest -= OnAuthenticationRequest;
            }
        }

        /// <summary>
        /// Passes authentication prompts from the client on to this terminal's handlers, swapping
        /// in this terminal as the sender. The same SshAuthenticationRequestEventArgs object is
        /// handed on, so changes made by handlers are seen by the client.
        /// </summary>
        protected virtual void OnAuthenticationRequest(object sender, SshAuthenticationRequestEventArgs e)
        {
            if (_authenticationRequest != null)
                _authenticationRequest(this, e);
        }

        /// <summary>
        /// The client is released through Dispose(true) before base.Dispose runs. Finalization is
        /// then suppressed, so the finalizer's Dispose(false) does not run as well. A derived class
        /// that overrides Dispose(bool) must call this base version, or the client is never
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            base.Dispose();
            GC.SuppressFinalize(this);
        }

        ~SshVirtualTerminal()
        {
            // Runs only when Dispose() was not called, and passes false through to the client's
            // Dispose.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Forwards the disposing flag to the client unchanged. This is the only place in the
            // class that releases the client.
            client.Dispose(disposing);
        }

        public void Connect(string serverName)
        {
            // Uses DefaultPort, 22.
            Connect(serverName, DefaultPort);
        }

        public void Connect(string serverName, int serverPort)
        {
            // The state becomes Connecting before the client is called, so state listeners hear of
            // the attempt even if c_TWB throws. Nothing here resets the state when that call
            // fails.
            c_IIE(ShellSessionState.Connecting);
            client.c_TWB(serverName, serverPort);
        }

        public void Disconnect()
        {
            // Delegates to the client's c_RQE. OnStateChanged also calls this when the state
            // becomes Closed.
            client.c_RQE();
        }

        public void Authenticate(string userName, string password)
        {
            // Password-only login, so the key string, key stream and passphrase are all null.
            // Every public Authenticate overload funnels into the private five-argument one, and
            // each fills either the key string or the key stream, never both.
            Authenticate(userName, password, null, (Stream) null, null);
        }

        public void Authenticate(string userName, Stream privateKeyStream, string privateKeyPasspharse)
        {
            // Key read from a stream, with no password.
            Authenticate(userName, null, null, privateKeyStream, privateKeyPasspharse);
        }

        public void Authenticate(string userName, string privateKey, string privateKeyPasspharse)
        {
            // Key given as a string, with no password.
            Authenticate(userName, null, privateKey, (Stream) null, privateKeyPasspharse);
        }

        public void Authenticate(string userName, string password, Stream privateKeyStream, string privateKeyPasspharse)
        {
            // Password and key stream are passed to the client together, and the key string slot
            // is null.
            Authenticate(userName, password, null, privateKeyStream, privateKeyPasspharse);
        }

        public void Authenticate(string userName, string password, string privateKey, string privateKeyPasspharse)
        {
            // Password and key string together, and the stream slot is null.
            Authenticate(userName, password, privateKey, (Stream) null, privateKeyPasspharse);
        }

        void Authenticate(string userName, string password, string privateKey, Stream pkeyStream, string privateKeyPasspharse)
        {
            // The client's login step runs first, and the shell is opened only after it returns.
            // If c_O6B throws, OpenShell never runs and the state is not set to Opened. The
            // parameter order here (userName, password, privateKey, stream, passphrase) is the
            // same order the BeginAuthenticate overloads put into their argument arrays.
            client.c_O6B(userName, password, privateKey, pkeyStream, privateKeyPasspharse);
            OpenShell();
        }

        public void AuthenticateGssApi(string userName, string password, string domain)
        {
            // Same shape as Authenticate: client.c_ZOE with the three values, then OpenShell. An
            // exception from c_ZOE skips the shell entirely.
            client.c_ZOE(userName, password, domain);
            OpenShell();
        }

        void OpenShell()
        {
            try {
                // The steps run in a fixed order. A new c_XGA is taken from client.c_R2D, c_FJQ is
                // given c_Y7A's terminal name and the current Columns and Rows, c_LJQ is called, a
                // c_GMA built on the command is handed to c_X1B, and only then is Opened reported.
                // Columns and Rows are read once here, so they reflect the size at the moment the
                // shell is set up.
                c_XGA command = client.c_R2D.c_XQQ();
                command.c_FJQ(c_Y7A.TerminalName, Columns, Rows);
                command.c_LJQ();
                c_X1B(new c_GMA(command, c_BKA.Command, c_Y7A));
                // Reached only when every earlier step succeeded. If any of them throws, the state
                // is never set to Opened.
                c_IIE(ShellSessionState.Opened);
            } catch (System.Net.Sockets.SocketException ex) {
                // A SocketException is passed to client.c_VIE, and the exception that c_VIE
                // returns is thrown in its place. This catch must stay before the general one, or
                // the compiler rejects it as unreachable.
                throw client.c_VIE(ex);
            } catch (Exception ex) {
                // Any other exception is also passed to c_VIE, but its return value is dropped.
                // The original exception is rethrown with a bare throw, which keeps its stack
                // trace.
                client.c_VIE(ex);
                throw;
            }
        }

        public WebProxyEx Proxy {
            get {
            // Stored only on the client; the base terminal keeps no copy.
            return client.c_XM;
            }
            set {
            client.c_XM = value;
            }
        }

        public Encoding Encoding {
            get {
            // Read from the client, but the setter writes both the client and the base terminal,
            // so the two agree as long as this setter is used. This property hides the base
            // member, so setting Encoding through a VirtualTerminalBase reference updates only the
            // base.
            return client.c_R1B;
            }
            set {
            // The client is written first, then the base, in a single setter call.
            client.c_R1B = value; base.Encoding = value;
            }
        }

        public int Timeout {
            get {
            // Kept in step the same way as Encoding: the getter reads the client, and the setter
            // writes the client and then the base terminal. The value is passed through
            // unconverted to both.
            return client.c_SXB;
            }
            set {
            client.c_SXB = value; base.Timeout = value;
            }
        }

        public string Fingerprint {
            get {
            // Fingerprint, the two endpoints, ServerName, ServerPort and UserName are read from
            // the client on every access, and this class caches none of them.
            return client.c_WNQ;
            }
        }

        public EndPoint LocalEndPoint {
            get {
            return client.c_VXB;
            }
        }

        public EndPoint RemoteEndPoint {
            get {
            return client.c_WXB;
            }
        }

        public string ServerName {
            get {
            return client.c_FYB;
            }
        }

        public int ServerPort {
            get {
            return client.c_GYB;
            }
        }

        public string UserName {
            get {
            return client.c_EYB;
            }
        }

        /// <summary>Changes the password on the SSH server.</summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>The result of the password change.</returns>
        public SshPasswordChangeResult ChangePassword(string userName, string oldPassword, string newPassword)
        {
            // Returns the client's result directly and touches neither the shell nor the terminal
            // state.
            return client.c_LPQ(userName, oldPassword, newPassword);
        }

        /// <summary>Specifies whether the server can send welcome message.</summary>
        public bool WaitForServerWelcomeMessage {
            get {
            // Stored on the client alone; this class only reads and writes it through the client.
            return client.c_DQR;
            }
            set {
            client.c_DQR = value;
            }
        }

        public SshMacAlgorithm MacAlgorithms {
            get {
            // The algorithm, mode and method sets from here down to EnableCompression are stored
            // on the client only. This class does not read them itself.
            return client.c_SCQ;
            }
            set {
            client.c_SCQ = value;
            }
        }

        public SshEncryptionAlgorithm EncryptionAlgorithms {
            get {
            return client.c_JCQ;
            }
            set {
            client.c_JCQ = value;
            }
        }

        public SshEncryptionMode EncryptionModes {
            get {
            return client.c_LCQ;
            }
            set {
            client.c_LCQ = value;
            }
        }

        public SshAuthenticationMethod AuthenticationMethods {
            get {
            return client.c_ANQ;
            }
            set {
            client.c_ANQ = value;
            }
        }

        public SshKeyExchangeAlgorithm KeyExchangeAlgorithms {
            get {
            return client.c_ICQ;
            }
            set {
            client.c_ICQ = value;
            }
        }

        public SshHostKeyAlgorithm HostKeyAlgorithms {
            get {
            return client.c_QCQ;
            }
            set {
            client.c_QCQ = value;
            }
        }

        public bool EnableCompression {
            get {
            return client.c_EQR;
            }
            set {
            client.c_EQR = value;
            }
        }

        public void KeepAlive()
        {
            // Delegates straight to the client's c_EIG. There is no state check at this level.
            client.c_EIG();
        }

        object ISshIntegration.StartIntegration()
        {
            // Explicit interface member, so it can only be reached through an ISshIntegration
            // reference. It takes a fresh c_XGA from client.c_R2D, the same source OpenShell uses.
            // client.c_R2D is dereferenced without a null test, so it must be set before this is
            // called.
            c_XGA command = client.c_R2D.c_XQQ();
            // Passes the literal "sftp" to c_OJQ, then returns c_SJQ's result typed as object.
            command.c_OJQ("sftp");
            return command.c_SJQ();
        }

        public string ServerId {
            get {
            // Also dereferences client.c_R2D directly, so it needs the same non-null c_R2D as
            // StartIntegration.
            return client.c_R2D.c_XNQ;
            }
        }

        public bool IsConnected {
            get {
            // Calls client.c_QWB() on every read and returns the c_UXB flag of the c_EMA it gives
            // back. No value is cached here.
            c_EMA connectionState = client.c_QWB();
            return connectionState.c_UXB;
            }
        }

        internal static string ValidateMethods()
        {
            // Hands this class's Type to MethodsValidator.Validate and returns its string
            // unchanged.
            return MethodsValidator.Validate(typeof(SshVirtualTerminal));
        }


        internal IAsyncResult BeginAsyncCall(AsyncCallback callback, object state, MethodInfo method, params object[] args)
        {
            // A null args array is replaced by a one-element array holding null, not by an empty
            // array. A caller that passes null therefore gets one null argument. Disconnect avoids
            // this by passing an explicit empty array.
            if (args == null)
                args = new object[1];
            // The c_A is built with this terminal, the target MethodInfo, the callback, the state
            // and the arguments. c_QBB is called on it, and that same object is returned as the
            // IAsyncResult that the End methods must be given back.
            c_A asyncResult = new c_A(this, method, callback, state, args);
            asyncResult.c_QBB();
            return asyncResult;
        }


        internal object EndAsyncCall(IAsyncResult pendingResult, MethodBase method)
        {
            // Both casts use as, so a wrong type gives null rather than an exception. The single
            // test below then reports either mismatch with the same ArgumentException, whose
            // message names the method.
            c_A asyncResult = pendingResult as c_A;
            MethodInfo methodInfo = method as MethodInfo;
            if (asyncResult == null || methodInfo == null)
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.", method.Name), "asyncResult");
            // c_SBB receives this terminal and the MethodInfo, and its result is returned as is
            // unless it is an Exception.
            object result = asyncResult.c_SBB(this, methodInfo);
            Exception ex = result as Exception;
            // An Exception result is thrown wrapped in an SshException that carries the same
            // message and keeps the original as the inner exception. Callers of the End methods
            // therefore catch SshException whatever the underlying error type was.
            if (ex != null)
                throw new SshException(ex.Message, ex);

            return result;
        }
        
        /// <summary>Occurs after a BeginConnect call has been completed.</summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> ConnectCompleted
        {
            add
            {
                // Lock-free add. The accessor reads the current delegate, builds the combined one,
                // and installs it with CompareExchange only if the field still holds the value it
                // read. If another thread changed the field in between, CompareExchange returns
                // that newer value and the loop retries with it, so no handler is lost. Example:
                // thread 1 reads A and builds A+X while thread 2 installs A+Y; thread 1's exchange
                // fails, so it retries from A+Y and installs A+Y+X.
                var oneTime = connectCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Combine(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref connectCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
            remove
            {
                // Same retry loop using Delegate.Remove. Removing a handler that is not present
                // yields the same delegate, and the exchange simply stores it back.
                var oneTime = connectCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Remove(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref connectCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
        }

        /// <summary>Raises the ConnectCompleted event.</summary>
        /// <param name="asyncResult">The IAsyncResult of the completed operation.</param>
        /// <remarks>
        /// <para>If a form or control handles events, use this method to provide safe access to the ConnectCompleted event.</para>
        /// <para>The OnConnectCompleted method allows derived classes to handle the ConnectCompleted event without attaching a delegate. This is the preferred technique for handling the event in a derived class.</para>
        /// <para><b>Notes to Inheritors</b>: When overriding OnConnectCompleted in a derived class, be sure to call the base class's OnConnectCompleted method so that registered delegates receive the event.</para>
        /// </remarks>
        protected virtual void OnConnectCompleted(IAsyncResult asyncResult)
        {
            // Used as the AsyncCallback by the BeginConnect overloads that take no callback. This
            // method does not call EndConnect itself; the IAsyncResult only travels on inside the
            // event arguments.
            if (connectCompleted != null)
            {
                // When a SynchronizingObject is set, the handlers are queued through BeginInvoke
                // and this method returns without waiting for them. Otherwise the handlers run on
                // the thread that calls this method.
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(
                        connectCompleted,
                        new object[2] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    connectCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        
        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Connect method.
        /// </summary>
        /// <param name="serverName">
        /// A String that is specified by the Connect method.
        /// </param>
        /// <param name="serverPort">
        /// A Int32 that is specified by the Connect method.
        /// </param>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
        {
            // The checks run before anything starts, in this order: null name, then a name that is
            // blank after Trim, then a port outside 1 to 65535. Example: "  " fails the second
            // check, port 0 or 65536 fails the third, and "host" with port 22 passes.
            if (serverName == null)
            {
                throw new ArgumentNullException("serverName", "Hostname cannot be null.");
            }
            if (serverName.Trim().Length == 0)
            {
                throw new ArgumentException("Hostname cannot be empty.", "serverName");
            }
            if (serverPort < 1 || serverPort > 0xFFFF)
            {
                throw new ArgumentOutOfRangeException("serverPort", (object)serverPort, "Port is out of range of valid values.");
            }
            // The array holds the name and then the port, the same order as Connect(string, int).
            // EndConnect later passes the same c_FMA.c_PQR value to EndAsyncCall.
            return BeginAsyncCall(callback, state, c_FMA.c_PQR, new object[]{serverName, serverPort});
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Connect method.
        /// </summary>
        /// <param name="serverName">
        /// A String that is specified by the Connect method.
        /// </param>
        /// <param name="serverPort">
        /// A Int32 that is specified by the Connect method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginConnect(string serverName, int serverPort, object state)
        {
            // Supplying OnConnectCompleted as the callback is what makes ConnectCompleted fire.
            // The overload that takes an explicit callback does not raise the event.
            return BeginConnect(serverName, serverPort, new AsyncCallback(OnConnectCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Connect method.
        /// </summary>
        /// <param name="serverName">
        /// A String that is specified by the Connect method.
        /// </param>
        /// <param name="serverPort">
        /// A Int32 that is specified by the Connect method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginConnect(string serverName, int serverPort)
        {
            return BeginConnect(serverName, serverPort, new AsyncCallback(OnConnectCompleted), null);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Connect method.
        /// </summary>
        /// <param name="serverName">
        /// A String that is specified by the Connect method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginConnect(string serverName, object state)
        {
            // Falls back to DefaultPort, 22, and still goes through all the checks of the
            // four-argument overload.
            return BeginConnect(serverName, DefaultPort, new AsyncCallback(OnConnectCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Connect method.
        /// </summary>
        /// <param name="serverName">
        /// A String that is specified by the Connect method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginConnect(string serverName)
        {
            return BeginConnect(serverName, DefaultPort, new AsyncCallback(OnConnectCompleted), null);
        }

        /// <summary>Occurs after a BeginDisconnect call has been completed.</summary>
        public event EventHandler<AsyncMethodCompletedEventArgs> DisconnectCompleted
        {
            add
            {
                // Same compare-and-swap loop as ConnectCompleted's add accessor, applied to
                // disconnectCompleted.
                var oneTime = disconnectCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Combine(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref disconnectCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
            remove
            {
                // Remove counterpart, retried until no other thread has changed the field in
                // between.
                var oneTime = disconnectCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Remove(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref disconnectCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
        }

        /// <summary>Raises the DisconnectCompleted event.</summary>
        /// <param name="asyncResult">The IAsyncResult of the completed operation.</param>
        /// <remarks>
        /// <para>If a form or control handles events, use this method to provide safe access to the DisconnectCompleted event.</para>
        /// <para>The OnDisconnectCompleted method allows derived classes to handle the DisconnectCompleted event without attaching a delegate. This is the preferred technique for handling the event in a derived class.</para>
        /// <para><b>Notes to Inheritors</b>: When overriding OnDisconnectCompleted in a derived class, be sure to call the base class's OnDisconnectCompleted method so that registered delegates receive the event.</para>
        /// </remarks>
        protected virtual void OnDisconnectCompleted(IAsyncResult asyncResult)
        {
            // Raised the same way as ConnectCompleted, for the BeginDisconnect overloads that
            // supply no callback. It is marshalled through SynchronizingObject when one is set.
            if (disconnectCompleted != null)
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(
                        disconnectCompleted,
                        new object[2] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    disconnectCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Disconnect method.
        /// </summary>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
        {
            // Disconnect takes no arguments, so an empty array is passed. Because that array is
            // not null, BeginAsyncCall keeps it and does not substitute its one-element array.
            return BeginAsyncCall(callback, state, c_FMA.c_QQR, new object[0]);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Disconnect method.
        /// </summary>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginDisconnect(object state)
        {
            // Routes completion to OnDisconnectCompleted, which raises DisconnectCompleted.
            return BeginDisconnect(new AsyncCallback(OnDisconnectCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Disconnect method.
        /// </summary>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginDisconnect()
        {
            return BeginDisconnect(new AsyncCallback(OnDisconnectCompleted), null);
        }

        /// <summary>
        /// Ends an asynchronous connect operation.
        /// </summary>
        /// <param name="asyncResult">
        /// The pending asynchronous connect.
        /// </param>
        public void EndConnect(IAsyncResult asyncResult)
        {
            // The result of EndAsyncCall is discarded, so only a thrown SshException reaches the
            // caller. The same c_FMA.c_PQR value that BeginConnect passed in is used here.
            EndAsyncCall(asyncResult, c_FMA.c_PQR);
        }

        /// <summary>
        /// Ends an asynchronous disconnect operation.
        /// </summary>
        /// <param name="asyncResult">
        /// The pending asynchronous disconnect.
        /// </param>
        public void EndDisconnect(IAsyncResult asyncResult)
        {
            // Paired with BeginDisconnect through c_FMA.c_QQR. As with EndConnect, only a failure
            // reaches the caller.
            EndAsyncCall(asyncResult, c_FMA.c_QQR);
        }

        /// <summary>Occurs after a BeginAuthenticate call has been completed.</summary>
        [Description("Occurs after a BeginAuthenticate call has been completed.")]
        public event EventHandler<AsyncMethodCompletedEventArgs> AuthenticateCompleted
        {
            add
            {
                // Same lock-free add loop, applied to authenticateCompleted.
                var oneTime = authenticateCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Combine(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref authenticateCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
            remove
            {
                // Same lock-free remove loop, applied to authenticateCompleted.
                var oneTime = authenticateCompleted;
                EventHandler<AsyncMethodCompletedEventArgs> currentDelegate;
                do
                {
                    currentDelegate = oneTime;
                    var newDelegate = (EventHandler<AsyncMethodCompletedEventArgs>) Delegate.Remove(currentDelegate, value);
                    oneTime = System.Threading.Interlocked.CompareExchange(ref authenticateCompleted, newDelegate, currentDelegate);
                }
                while (!ReferenceEquals(oneTime, currentDelegate));
            }
        }

        /// <summary>Raises the AuthenticateCompleted event.</summary>
        /// <param name="asyncResult">The IAsyncResult of the completed operation.</param>
        /// <remarks>
        /// <para>If a form or control handles events, use this method to provide safe access to the AuthenticateCompleted event.</para>
        /// <para>The OnAuthenticateCompleted method allows derived classes to handle the AuthenticateCompleted event without attaching a delegate. This is the preferred technique for handling the event in a derived class.</para>
        /// <para><b>Notes to Inheritors</b>: When overriding OnAuthenticateCompleted in a derived class, be sure to call the base class's OnAuthenticateCompleted method so that registered delegates receive the event.</para>
        /// </remarks>
        protected virtual void OnAuthenticateCompleted(IAsyncResult asyncResult)
        {
            // Shared by the BeginAuthenticate and BeginAuthenticateGssApi overloads that take no
            // callback, so a single event reports either kind of login.
            if (authenticateCompleted != null)
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(
                        authenticateCompleted,
                        new object[2] { this, new AsyncMethodCompletedEventArgs(asyncResult) });
                }
                else
                {
                    authenticateCompleted(this, new AsyncMethodCompletedEventArgs(asyncResult));
                }
            }
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKey">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, string privateKey, string privateKeyPasspharse, AsyncCallback callback, object state)
        {
            // userName must be non-null and non-empty, and at least one of password and privateKey
            // must be non-null. An empty string counts as given, and the passphrase may be null.
            // Example: ("user", null, keyText, null) passes, while ("user", null, null, "x")
            // throws.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "userName");
            }
            if (password == null && privateKey == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }
            // The five-element array follows the private Authenticate's parameter order with the
            // stream slot null. It is handed to c_DMA.c_Q3B together with this terminal, the
            // callback, the state and c_FMA.c_RQR.
            return global::c_DMA.c_Q3B(this, callback, state, c_FMA.c_RQR, new object[]{userName, password, privateKey, (Stream) null, privateKeyPasspharse});
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKey">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, string privateKey, string privateKeyPasspharse, object state)
        {
            return BeginAuthenticate(userName, password, privateKey, privateKeyPasspharse, new AsyncCallback(OnAuthenticateCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKey">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, string privateKey, string privateKeyPasspharse)
        {
            return BeginAuthenticate(userName, password, privateKey, privateKeyPasspharse, new AsyncCallback(OnAuthenticateCompleted), null);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyStream">
        /// A Stream that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, Stream privateKeyStream, string privateKeyPasspharse, AsyncCallback callback, object state)
        {
            // Same rules as the string-key overload, with privateKeyStream taking the place of
            // privateKey in the either-or test.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "userName");
            }
            if (password == null && privateKeyStream == null)
            {
                throw new ArgumentException("Either private key or password must be specified.");
            }
            // Here the key string slot is null and the stream fills the fourth position.
            return global::c_DMA.c_Q3B(this, callback, state, c_FMA.c_RQR, new object[]{userName, password, null, privateKeyStream, privateKeyPasspharse});
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyStream">
        /// A Stream that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, Stream privateKeyStream, string privateKeyPasspharse, object state)
        {
            return BeginAuthenticate(userName, password, privateKeyStream, privateKeyPasspharse, new AsyncCallback(OnAuthenticateCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyStream">
        /// A Stream that is specified by the Authenticate method.
        /// </param>
        /// <param name="privateKeyPasspharse">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, Stream privateKeyStream, string privateKeyPasspharse)
        {
            return BeginAuthenticate(userName, password, privateKeyStream, privateKeyPasspharse, new AsyncCallback(OnAuthenticateCompleted), null);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, AsyncCallback callback, object state)
        {
            // A password is required outright here. Both null checks run before the length check,
            // so ("", null) reports the null password rather than the empty user name.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            if (userName.Length == 0)
            {
                throw new ArgumentException("String cannot have zero length.", "userName");
            }
            // The key string, stream and passphrase slots are all null, which matches
            // Authenticate(userName, password).
            return BeginAsyncCall(callback, state, c_FMA.c_RQR, new object[]{userName, password, null, null, null});
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password, object state)
        {
            // Routes completion to OnAuthenticateCompleted, so AuthenticateCompleted fires.
            return BeginAuthenticate(userName, password, new AsyncCallback(OnAuthenticateCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the Authenticate method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the Authenticate method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticate(string userName, string password)
        {
            return BeginAuthenticate(userName, password, new AsyncCallback(OnAuthenticateCompleted), null);
        }

        
        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the AuthenticateGssApi method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="domain">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="callback">
        /// This callback is called when every asynchronous operation is complete.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticateGssApi(string userName, string password, string domain, AsyncCallback callback, object state)
        {
            // The three values go in the same order as AuthenticateGssApi's parameters and are
            // tagged with c_FMA.c_SQR, the value that EndAuthenticateGssApi passes later.
            return BeginAsyncCall(callback, state, c_FMA.c_SQR, new object[]{userName, password, domain});
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the AuthenticateGssApi method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="domain">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="state">
        /// An object is specified by the caller, to be passed as one of the calling arguments for every asynchronous operation completes.  
        /// This is useful for tracking asynchronous operations as this object can be something like a request id which is then mapped 
        /// to the result of the asyn operation in callback.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticateGssApi(string userName, string password, string domain, object state)
        {
            // Uses OnAuthenticateCompleted as the callback, so a GSSAPI login is also reported
            // through AuthenticateCompleted.
            return BeginAuthenticateGssApi(userName, password, domain, new AsyncCallback(OnAuthenticateCompleted), state);
        }

        /// <summary>
        /// Starts a new asynchronous call to the method that is specified by the AuthenticateGssApi method.
        /// </summary>
        /// <param name="userName">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="password">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <param name="domain">
        /// A String that is specified by the AuthenticateGssApi method.
        /// </param>
        /// <returns>
        /// An IAsyncResult that represents the new asychronous call.
        /// </returns>
        public IAsyncResult BeginAuthenticateGssApi(string userName, string password, string domain)
        {
            return BeginAuthenticateGssApi(userName, password, domain, new AsyncCallback(OnAuthenticateCompleted), null);
        }

        /// <summary>
        /// Ends an asynchronous AuthenticateGssApi operation.
        /// </summary>
        /// <param name="asyncResult">
        /// The pending asynchronous AuthenticateGssApi.
        /// </param>
        public void EndAuthenticateGssApi(IAsyncResult asyncResult)
        {
            // Paired with BeginAuthenticateGssApi through c_FMA.c_SQR. A failure comes back as an
            // SshException from EndAsyncCall.
            EndAsyncCall(asyncResult, c_FMA.c_SQR);
        }

        /// <summary>
        /// Ends an asynchronous Authenticate operation.
        /// </summary>
        /// <param name="asyncResult">
        /// The pending asynchronous Authenticate.
        /// </param>
        public void EndAuthenticate(IAsyncResult asyncResult)
        {
            // Ends any BeginAuthenticate overload, since all of them are tagged with c_FMA.c_RQR.
            // The result is discarded, and only a failure surfaces, as an SshException.
            EndAsyncCall(asyncResult, c_FMA.c_RQR);
        }
    }
}
