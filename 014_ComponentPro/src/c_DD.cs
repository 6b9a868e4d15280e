/*
 * Tracks one asynchronous operation for an owner object: it keeps the caller's callback and state,
 * holds either a result or an exception, and signals completion through a manual-reset event. The
 * owner records the outcome with c_XSB or c_YSB and then calls c_VSB. The End caller reads it back
 * through c_WSB, which permits only one retrieval.
 */
using System;
using System.Threading;

internal class c_DD : IAsyncResult {

	// Fields
	private readonly object owner;
	private readonly object asyncState;
	private readonly ManualResetEvent waitHandle = new ManualResetEvent(false);
	private object result;
	private Exception exception;
	private readonly AsyncCallback callback;
	private readonly string methodName;
	private bool isCompleted;
	private bool endCalled;

	// Methods
	public c_DD(object owner, string methodName, AsyncCallback callback, object state) {
		this.owner = owner;
		this.callback = callback;
		this.asyncState = state;
		this.methodName = methodName;
	}

	/// <summary>
	/// Polls IsCompleted every millisecond instead of using a wait handle, so it works with any
	/// IAsyncResult. A timeout of 0 or below waits without limit; with 500 it returns false once
	/// more than 500 ms have passed since the call.
	/// </summary>
	public static bool c_USB(IAsyncResult result, int timeout) {
		int tickCount = Environment.TickCount;
		while (!result.IsCompleted) {
			if (timeout > 0 && Environment.TickCount - tickCount > timeout) {
				return false;
			}
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	public bool c_USB(int timeout) {
		return c_USB(this, timeout);
	}

	// Properties
	public object AsyncState {
		get { return this.asyncState; }
	}

    public WaitHandle AsyncWaitHandle {
        get { return this.waitHandle; }
    }

	public bool CompletedSynchronously {
		get { return false; }
	}

	public bool IsCompleted {
		get { return this.isCompleted; }
	}

    public object c_SSB {
        get { return this.owner; }
    }

	public AsyncCallback c_CBA {
		get { return this.callback; }
	}

    public string c_TSB {
        get { return this.methodName; }
    }
	/// <summary>
	/// The flag and the event are set before the callback runs, so a callback that calls the End
	/// method finds the operation already complete and does not block.
	/// </summary>
	public void c_VSB() {
		this.isCompleted = true;
		this.waitHandle.Set();
		if (this.callback != null) {
			this.callback(this);
		}
	}

	/// <summary>
	/// A second call throws even if the first one returned normally. A recorded exception is
	/// rethrown to the End caller instead of returning a value.
	/// </summary>
	public object c_WSB(string methodName) {
		if (this.endCalled) {
			throw new InvalidOperationException(string.Format("End{0} can only be called once for each asynchronous operation.", methodName));
		}
		this.endCalled = true;
		if (this.exception != null) {
			throw this.exception;
		}
		return this.result;
	}

	/// <summary>
	/// Each of these setters clears the other slot, so only the last recorded outcome counts.
	/// </summary>
	public void c_XSB(object result) {
		this.result = result;
		this.exception = null;
	}

	public void c_YSB(Exception exception) {
		this.result = null;
		this.exception = exception;
	}
}
