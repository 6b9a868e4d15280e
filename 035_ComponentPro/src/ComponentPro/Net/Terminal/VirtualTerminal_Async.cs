/*
 * Asynchronous versions of the VirtualTerminal operations, plus the events the terminal raises.
 * Each XxxAsync method checks some arguments on the caller's thread, then hands
 * AsyncTaskFactory.StartNew the terminal, a callback, user state, the static dispatcher
 * InvokeInternal, a numeric method id and the boxed arguments. InvokeInternal later casts those
 * arguments back and runs the matching synchronous member, so both sides must agree on the order
 * of the arguments. Overloads without a callback pass the protected OnXxxCompleted method, which
 * forwards to the public completion event. The file also raises the resize, server instruction and
 * state change events; OnStateChanged(ShellSessionState) is the only code that assigns
 * _sessionState.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using ComponentPro;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ComponentPro.Net.Terminal
{
	/// <summary/>
	public partial class VirtualTerminal : ITerminal
	{
        /// <summary>
        /// Each id is passed to AsyncTaskFactory as an int and cast back in InvokeInternal. A new
        /// value needs its own case there, or the dispatcher throws ArgumentException.
        /// </summary>
        private enum AsyncMethodIds
        {
            Attach = 0,
            WaitForData = 1,
            /// <summary>
            /// WaitForDataR carries a string response, while WaitForData carries a Regex pattern.
            /// </summary>
            WaitForDataR = 2,
            /// <summary>
            /// Serves both the explicit-timeout overloads and the no-timeout overloads, which pass
            /// 0.
            /// </summary>
            WaitForDataMaximumWaitTime = 3,
            ConsolePressKey = 4,
            ConsoleSendText = 5,
            SendData = 6,
            SendBreak = 7,
            Execute = 8,
        }

        /// <summary>
        /// methodArgs is positional and must follow the order used by the matching StartNew call.
        /// For example, SendData expects byte[], offset and count at indexes 0, 1 and 2. A mismatch
        /// fails here with an InvalidCastException inside the task. Methods that return a value
        /// give a boxed Match, bool, ShellProcessingResult or string; void methods return null.
        /// </summary>
        private static object InvokeInternal(object target, AsyncOperation asyncOp, int methodId, params object[] methodArgs)
        {
            VirtualTerminal typedTarget = (VirtualTerminal)target;

            switch ((AsyncMethodIds)methodId)
            {
                case AsyncMethodIds.Attach:
                    // Calls Bind directly rather than Attach. AttachAsync has already done the
                    // null, disposal and already-bound checks before starting the task. Bind
                    // creates the channel and raises StateChanged with Connected.
                    typedTarget.Bind((IShellConnection)methodArgs[0]);
                    return null;
                case AsyncMethodIds.WaitForData:
                    // The Match object becomes the Task<object> result, whether it succeeded or
                    // was Match.Empty.
                    return typedTarget.WaitForData((Regex)methodArgs[0], (int)methodArgs[1]);
                case AsyncMethodIds.WaitForDataR:
                    // The string overload returns a bool, boxed as the task result.
                    return typedTarget.WaitForData((string)methodArgs[0], (int)methodArgs[1]);
                case AsyncMethodIds.WaitForDataMaximumWaitTime:
                    // Returns a boxed ShellProcessingResult: DataReceived, Disconnected or
                    // NoDataAvailable.
                    return typedTarget.WaitForData((int)methodArgs[0]);
                case AsyncMethodIds.ConsolePressKey:
                    // The FunctionKey overloads of ConsolePressKeyAsync are converted to
                    // ConsoleKeyInfo before dispatch, so this single id covers all of them.
                    typedTarget.ConsolePressKey((ConsoleKeyInfo)methodArgs[0]);
                    return null;
                case AsyncMethodIds.ConsoleSendText:
                    typedTarget.ConsoleSendText((string)methodArgs[0]);
                    return null;
                case AsyncMethodIds.SendData:
                    typedTarget.SendData((byte[])methodArgs[0], (int)methodArgs[1], (int)methodArgs[2]);
                    return null;
                case AsyncMethodIds.SendBreak:
                    typedTarget.SendBreak((int)methodArgs[0]);
                    return null;
                case AsyncMethodIds.Execute:
                    // Execute sends the command plus a CR or CRLF, waits for the pattern, and
                    // returns _response as the task's string result.
                    return typedTarget.Execute((string)methodArgs[0], (Regex)methodArgs[1], (int)methodArgs[2]);
                default:
                    // Reached only when an id has no case above.
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "VirtualTerminal"));
            }
        }

        /// <summary>
        /// Occurs after a AttachAsync call has been completed.
        /// </summary>
        [Description("Occurs after a AttachAsync call has been completed.")]
        public event AsyncCompletedEventHandler AttachCompleted;

        /// <summary>
        /// Raises the AttachCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnAttachCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed after the null check
            // is still invoked from a non-null reference.
            var evt = this.AttachCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <summary>
        /// </summary>
        /// <exclude/>
        public System.Threading.Tasks.Task AttachAsync(IShellConnection connection, AsyncCompletedEventHandler callback, object userState = null)
        {
            // These checks repeat those in Attach so they throw synchronously on the caller's
            // thread instead of through the task.
            if (connection == null)
                throw new ArgumentNullException("connection");
            this.VerifyVirtualTerminalNotDisposed();
            if (this._channel != null)
            {
                throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The terminal is already bound to a channel.");
            }
            // The connection becomes methodArgs[0] in InvokeInternal.
            return AsyncTaskFactory.StartNew(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.Attach, connection);
        }

        /// <summary>
        /// </summary>
        /// <exclude/>
        public System.Threading.Tasks.Task AttachAsync(IShellConnection connection, object userState = null)
        {
            // With no explicit callback, completion is reported through OnAttachCompleted and so
            // through the AttachCompleted event.
            return AttachAsync(connection, OnAttachCompleted, userState);
        }

        /// <summary>
        /// Occurs after a WaitForDataAsync call has been completed.
        /// </summary>
        [Description("Occurs after a WaitForDataAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event ExtendedAsyncCompletedEventHandler<object> WaitForDataCompleted;

        /// <summary>
        /// Raises the WaitForDataCompleted event.
        /// </summary>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnWaitForDataCompleted(object sender, ExtendedAsyncCompletedEventArgs<object> e)
        {
            var evt = this.WaitForDataCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<object> WaitForDataAsync(Regex pattern, int timeout, ExtendedAsyncCompletedEventHandler<object> callback, object userState = null)
        {
            // Only null is checked here. The disposal check runs inside the task, in
            // InternalWaitForData, so that failure reaches the caller through the task.
            if (pattern == null)
                throw new ArgumentNullException("pattern");
            // Argument order pattern, timeout matches the casts of methodArgs[0] and methodArgs[1]
            // in the WaitForData case.
            return AsyncTaskFactory.StartNew<object>(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.WaitForData, pattern, timeout);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<object> WaitForDataAsync(Regex pattern, int timeout, object userState = null)
        {
            return this.WaitForDataAsync(pattern, timeout, OnWaitForDataCompleted, userState);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<object> WaitForDataAsync(string response, int timeout, ExtendedAsyncCompletedEventHandler<object> callback, object userState = null)
        {
            // Disposal is checked here on the caller's thread as well. The synchronous
            // WaitForData(string, int) repeats its own null and empty checks inside the task.
            ArgumentChecker.CheckString(response, "response");
            this.VerifyVirtualTerminalNotDisposed();
            return AsyncTaskFactory.StartNew<object>(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.WaitForDataR, response, timeout);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<object> WaitForDataAsync(string response, int timeout, object userState = null)
        {
            return this.WaitForDataAsync(response, timeout, OnWaitForDataCompleted, userState);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<object> WaitForDataAsync(int timeout, ExtendedAsyncCompletedEventHandler<object> callback, object userState = null)
        {
            // When nothing arrives, the synchronous WaitForData(int) sleeps 10 ms and returns
            // NoDataAvailable rather than throwing.
            return AsyncTaskFactory.StartNew<object>(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.WaitForDataMaximumWaitTime, timeout);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<object> WaitForDataAsync(int timeout, object userState = null)
        {
            return this.WaitForDataAsync(timeout, OnWaitForDataCompleted, userState);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<object> WaitForDataAsync(ExtendedAsyncCompletedEventHandler<object> callback, object userState = null)
        {
            // Passing 0 mirrors the synchronous WaitForData(), which also forwards 0 as the wait
            // time.
            return AsyncTaskFactory.StartNew<object>(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.WaitForDataMaximumWaitTime, 0);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<object> WaitForDataAsync(object userState = null)
        {
            return this.WaitForDataAsync(OnWaitForDataCompleted, userState);
        }

        /// <summary>
        /// Occurs after a ConsolePressKeyAsync call has been completed.
        /// </summary>
        [Description("Occurs after a ConsolePressKeyAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event AsyncCompletedEventHandler ConsolePressKeyCompleted;

        /// <summary>
        /// Raises the ConsolePressKeyCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnConsolePressKeyCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var evt = this.ConsolePressKeyCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task ConsolePressKeyAsync(ConsoleKeyInfo key, AsyncCompletedEventHandler callback, object userState = null)
        {
            // No checks run here. The disposal, bound-channel and connection checks happen inside
            // ConsolePressKey on the task, so those exceptions surface through the task and
            // callback.
            return AsyncTaskFactory.StartNew(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.ConsolePressKey, key); 
        }

        /// <exclude/>
        public System.Threading.Tasks.Task ConsolePressKeyAsync(ConsoleKeyInfo key, object userState = null)
        {
            return ConsolePressKeyAsync(key, OnConsolePressKeyCompleted, userState);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task ConsolePressKeyAsync(FunctionKey key, ConsoleModifiers modifiers, AsyncCompletedEventHandler callback, object userState = null)
        {
            // The key character is '\0' and the FunctionKey is cast to ConsoleKey. Each modifier
            // flag becomes its own bool; for example, Shift|Control gives shift true, alt false
            // and control true.
            return this.ConsolePressKeyAsync(new ConsoleKeyInfo('\0', (ConsoleKey)key,
                (modifiers & ConsoleModifiers.Shift) == ConsoleModifiers.Shift,
                (modifiers & ConsoleModifiers.Alt) == ConsoleModifiers.Alt,
                (modifiers & ConsoleModifiers.Control) == ConsoleModifiers.Control), callback, userState);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task ConsolePressKeyAsync(FunctionKey key, ConsoleModifiers modifiers, object userState = null)
        {
            return this.ConsolePressKeyAsync(key, modifiers, OnConsolePressKeyCompleted, userState);
        }


        /// <summary>
        /// Occurs after a ConsoleSendTextAsync call has been completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a ConsoleSendTextAsync call has been completed.")]
        public event AsyncCompletedEventHandler ConsoleSendTextCompleted;

        /// <summary>
        /// Raises the ConsoleSendTextCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnConsoleSendTextCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var evt = this.ConsoleSendTextCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task ConsoleSendTextAsync(string text, AsyncCompletedEventHandler callback, object userState = null)
        {
            // Only null is rejected up front. The binding and connection checks run later, inside
            // ConsoleSendText.
            if (text == null)
                throw new ArgumentNullException("text");

            return AsyncTaskFactory.StartNew(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.ConsoleSendText, text);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task ConsoleSendTextAsync(string text, object userState = null)
        {
            return ConsoleSendTextAsync(text, OnConsoleSendTextCompleted, userState);
        }

        /// <summary>
        /// Occurs after a SendDataAsync call has been completed.
        /// </summary>
        [Description("Occurs after a SendDataAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event AsyncCompletedEventHandler SendDataCompleted;

        /// <summary>
        /// Raises the SendDataCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnSendDataCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var evt = this.SendDataCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task SendDataAsync(byte[] data, int offset, int count, AsyncCompletedEventHandler callback, object userState = null)
        {
            // These mirror the checks in SendData so that bad arguments throw before any task
            // starts.
            if (data == null)
                throw new ArgumentNullException("data");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");
            // Example: with a 10-byte array, offset 4 and count 7 give 11, which exceeds 10 and
            // throws.
            if (offset + count > data.Length)
                throw new ArgumentException("The sum of offset and count is larger than the buffer length.");

            this.VerifyVirtualTerminalNotDisposed();

            // Three arguments are boxed in the order data, offset, count, matching
            // methodArgs[0..2] in the SendData case.
            return AsyncTaskFactory.StartNew(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.SendData, data, offset, count);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task SendDataAsync(byte[] data, int offset, int count, object userState = null)
        {
            return SendDataAsync(data, offset, count, OnSendDataCompleted, userState);
        }

        /// <summary>
        /// Occurs after a SendBreakAsync call has been completed.
        /// </summary>
        [Category("Asynchronous Events")]
        [Description("Occurs after a SendBreakAsync call has been completed.")]
        public event AsyncCompletedEventHandler SendBreakCompleted;

        /// <summary>
        /// Raises the SendBreakCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnSendBreakCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var evt = this.SendBreakCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task SendBreakAsync(int breakLength, AsyncCompletedEventHandler callback, object userState = null)
        {
            // No checks are made before dispatch. Whatever SendBreak throws is reported through
            // the task.
            return AsyncTaskFactory.StartNew(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.SendBreak, breakLength);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task SendBreakAsync(int breakLength, object userState = null)
        {
            return SendBreakAsync(breakLength, OnSendBreakCompleted, userState);
        }

        /// <summary>
        /// Occurs after a ExecuteAsync call has been completed.
        /// </summary>
        [Description("Occurs after a ExecuteAsync call has been completed.")]
        [Category("Asynchronous Events")]
        public event ExtendedAsyncCompletedEventHandler<string> ExecuteCompleted;

        /// <summary>
        /// Raises the ExecuteCompleted event.
        /// </summary>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnExecuteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            var evt = this.ExecuteCompleted;
            if (evt != null)
                evt(sender, e);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<string> ExecuteAsync(string command, Regex pattern, int timeout, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            // No checks are made before dispatch. ConsoleSendText inside Execute does the null,
            // disposal and binding checks, and the string returned by Execute becomes the
            // Task<string> result.
            return AsyncTaskFactory.StartNew<string>(this, callback, userState, InvokeInternal, (int)AsyncMethodIds.Execute, command, pattern, timeout);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<string> ExecuteAsync(string command, Regex pattern, int timeout, object userState = null)
        {
            return ExecuteAsync(command, pattern, timeout, OnExecuteCompleted, userState);
        }

        /// <exclude/>
        public virtual System.Threading.Tasks.Task<string> ExecuteAsync(string command, Regex pattern, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
        {
            // int.MaxValue is the same timeout that the synchronous Execute(command, pattern)
            // uses.
            return ExecuteAsync(command, pattern, int.MaxValue, callback, userState);
        }

        /// <exclude/>
        public System.Threading.Tasks.Task<string> ExecuteAsync(string command, Regex pattern, object userState = null)
        {
            return ExecuteAsync(command, pattern, OnExecuteCompleted, userState);
        }

        /// <summary>
        /// Occurs when the terminal emulator performs a screen resize.
        /// </summary>
        public event ScreenResizeRequestedEventHandler ScreenResizeRequested;

        /// <summary>
        /// Called from InternalTelnetTerminal.OnScreenResizeRequested before the base Terminus
        /// handling runs. The event args carry the columns and rows plus the current _asyncOp.
        /// </summary>
        private void OnScreenResizeRequested(ScreenResizeRequestedEventArgs e)
        {
            var e2 = this.ScreenResizeRequested;
            if (e2 != null)
                e2(this, e);
        }

        /// <summary>
        /// Occurs when a service command is parsed and recognized by the terminal emulator.
        /// </summary>
        public event ServerInstructionReceivedEventHandler ServerInstructionReceived;

        /// <summary>
        /// InternalTelnetTerminal overrides the Terminus hook to forward here, so subscribers see
        /// the VirtualTerminal as sender instead of the Terminus.
        /// </summary>
        private void OnServerInstructionReceived(ServerInstructionReceivedEventArgs e)
        {
            var e2 = this.ServerInstructionReceived;
            if (e2 != null)
                e2(this, e);
        }

        /// <summary>
        /// The accessors forward to _outputStream, so the handlers are stored on the
        /// CombinedOutputStream rather than on a field of this class.
        /// </summary>
        public event DataReceivedEventHandler DataReceived
        {
            add { this._outputStream.DataReceived += value; }
            remove { this._outputStream.DataReceived -= value; }
        }

        /// <summary>
        /// Occurs when the state of the terminal emulator changes. 
        /// </summary>
        public event ShellSessionStateChangedEventHandler StateChanged;

        /// <summary>
        /// Occurs when the session state changes.
        /// </summary>
        protected virtual void OnStateChanged(object sender, ShellSessionStateChangedEventArgs e)
        {
            // Raises StateChanged with this as the sender, whatever sender argument is passed in.
            if (this.StateChanged != null)
                this.StateChanged(this, e);
        }

        /// <summary>
        /// Bind, Detach, Dispose and OnDisconnected call this, as do the send and receive paths.
        /// Those paths switch briefly to Sending or ProcessingResponse and then restore the
        /// previous state.
        /// </summary>
        internal void OnStateChanged(ShellSessionState sessionState)
        {
            // A repeated state raises nothing. Example: a Connected terminal that sends text
            // raises Connected→Sending and then Sending→Connected, but if the previous state was
            // already Sending, neither event fires.
            if (this._sessionState == sessionState)
                return;

            // The old value is captured before the overwrite so the event args can report both the
            // previous and the new state.
            var oldSessionState = this._sessionState;
            this._sessionState = sessionState;
            OnStateChanged(this, new ShellSessionStateChangedEventArgs(oldSessionState, sessionState, this._asyncOp));
        }
	}
}
