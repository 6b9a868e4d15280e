/*
 * Provides two IAsyncResult implementations that run a call on a thread-pool thread and let a
 * matching End method wait for it. SshAsyncCallResult runs a delegate given an owner, a call-type
 * enum and arguments; GetAndValidate checks owner and call type, then blocks on its event.
 * SshAsyncResult invokes a method through reflection, and ExitEnd, allowed only once, hands back
 * the return value or the thrown exception. In both, Invoke must be called after construction to
 * start the work. The result or exception is stored before the wait event is signalled and before
 * the user callback runs.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace ComponentPro.Threading
{
	internal class SshAsyncCallResult : IAsyncResult
	{
		private bool _completedSynchronously;

		private Function _beginDelegate;

		private object _owner;

		private Enum _callType;

		private object[] _parameters;

		private object _username;

		private AsyncCallback _asyncCallback;

		private object _asyncState;

		private object _result;

		private Exception _exception;

		private ManualResetEvent _asyncWaitHandle;

		private int _attemptThreadId;

		/// <summary>
		/// Set only after the delegate returns or throws, so IsCompleted turns true only once the
		/// result or exception is stored.
		/// </summary>
		private bool _started;

		public int ThreadId => _attemptThreadId;

		public bool CompletedSynchronously => _completedSynchronously;

		public Enum CallType => _callType;

		public object UserName => _username;

		public object Result => _result;

		public Exception Exception => _exception;

		public SshAsyncCallResult(bool completedSynchronously, Function beginDelegate, object owner, Enum callType, object username, AsyncCallback asyncCallback, object asyncState, object[] parameters)
		{
			_completedSynchronously = completedSynchronously;
			_beginDelegate = beginDelegate;
			_owner = owner;
			_username = username;
			_callType = callType;
			_parameters = parameters;
			_asyncCallback = asyncCallback;
			_asyncState = asyncState;
			_asyncWaitHandle = new ManualResetEvent(initialState: false);
		}

		public void Invoke()
		{
			// If QueueUserWorkItem returns false, nothing runs and NotSupportedException is
			// thrown.
			if (!ThreadPool.QueueUserWorkItem(AttemptMethod))
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		private void AttemptMethod(object state)
		{
			_attemptThreadId = Thread.CurrentThread.ManagedThreadId;
			try
			{
				_result = _beginDelegate(_owner, _callType, _parameters);
			}
			catch (Exception exception)
			{
				// The exception is stored, not rethrown, so the worker thread does not fail;
				// callers read it through Exception after GetAndValidate.
				_exception = exception;
			}
			_started = true;
			_asyncWaitHandle.Set();
			if (_asyncCallback != null)
			{
				_asyncCallback(this);
			}
		}

		public static SshAsyncCallResult GetAndValidate(IAsyncResult asyncResult, object owner, string callName, Enum[] callTypes)
		{
			SshAsyncCallResult sshAsyncResult = asyncResult as SshAsyncCallResult;
			// Rejects three cases: an IAsyncResult of another type, one created for a different
			// owner (compared by reference), or a call type not listed in callTypes.
			if (sshAsyncResult == null || sshAsyncResult._owner != owner || Array.IndexOf(callTypes, sshAsyncResult._callType) < 0)
			{
				if (callName == null)
				{
					callName = "Async";
				}
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[1] { callName }), "asyncResult");
			}
			// WaitOne with no timeout blocks until AttemptMethod sets the event, so this returns
			// only after the call has finished.
			if (!sshAsyncResult._asyncWaitHandle.WaitOne())
			{
				throw new NotSupportedException("Unable to finish asynchronous operation.");
			}
			return sshAsyncResult;
		}

		object IAsyncResult.AsyncState => _asyncState;

		WaitHandle IAsyncResult.AsyncWaitHandle => _asyncWaitHandle;

		bool IAsyncResult.CompletedSynchronously => false;

		bool IAsyncResult.IsCompleted => _started;

		public delegate object Function(object owner, Enum callType, object[] parameters);
	}

	internal class SshAsyncResult : IAsyncResult, IDisposable
	{
		private readonly object _owner;

		private readonly string _methodName;

		private readonly MethodInfo _methodInfo;

		private readonly object[] _parameters;

		private readonly AsyncCallback _asyncCallback;

		private readonly object _asyncState;

		private object _result;

		private Exception _exception;

		private int _completed;

		private int _ended;

		private ManualResetEvent _waitHandle = new ManualResetEvent(initialState: false);

		public object AsyncState => _asyncState;

		public WaitHandle AsyncWaitHandle => _waitHandle;

		public bool CompletedSynchronously => false;

		/// <summary>
		/// CompareExchange with equal values acts as an atomic read of the flag across threads.
		/// </summary>
		public bool IsCompleted => Interlocked.CompareExchange(ref _completed, 0, 0) != 0;

		public bool IsDisposed => _waitHandle == null;

		internal string MethodName => _methodName;

		public SshAsyncResult(string methodName, Delegate methodDelegate, AsyncCallback asyncCallback, object asyncState, params object[] parameters)
		{
			_methodName = methodName;
			// For the delegate form the owner is the delegate itself and the method is its Invoke,
			// so arguments go straight to the delegate; no argument count check is made here.
			_methodInfo = methodDelegate.GetType().GetMethod("Invoke");
			_owner = methodDelegate;
			_asyncCallback = asyncCallback;
			_asyncState = asyncState;
			_parameters = parameters;
		}

		public SshAsyncResult(object owner, MethodInfo methodInfo, AsyncCallback asyncCallback, object asyncState, params object[] parameters)
		{
			_methodName = methodInfo.Name;
			_methodInfo = methodInfo;
			_owner = owner;
			_asyncCallback = asyncCallback;
			_asyncState = asyncState;
			_parameters = parameters;
			// A parameter count mismatch is caught here rather than later, when the thread-pool
			// call would invoke the method.
			if (_methodInfo.GetParameters().Length != _parameters.Length)
			{
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unable to asynchronously call non-existent method {0}.", new object[1] { _methodName }));
			}
		}

		public void Invoke()
		{
			if (!ThreadPool.QueueUserWorkItem(Invoke))
			{
				throw new NotSupportedException("Unable to start asynchronous operation.");
			}
		}

		public object ExitEnd(object owner, MethodInfo methodInfo)
		{
			// Matches on method name, return type and owner reference; overloads sharing a name
			// and return type are not told apart.
			if (_methodInfo.Name != methodInfo.Name || _methodInfo.ReturnType != methodInfo.ReturnType || _owner != owner)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[1] { methodInfo.Name }));
			}
			return ExitEnd();
		}

		public object ExitEnd(object owner)
		{
			return ExitEnd();
		}

		public object ExitEnd()
		{
			// Exchange sets the flag and returns the old value atomically, so a second call on any
			// thread throws.
			if (Interlocked.Exchange(ref _ended, 1) != 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "End{0} can only be called once for each asynchronous operation.", new object[1] { _methodName }));
			}
			if (_waitHandle != null)
			{
				_waitHandle.WaitOne();
				// The handle is closed after waiting, so AsyncWaitHandle must not be waited on
				// once ExitEnd has returned.
				_waitHandle.Close();
			}
			// A failure comes back as the exception object instead of being thrown, so callers
			// must test the type of the returned value.
			if (_exception != null)
			{
				return _exception;
			}
			return _result;
		}

		private void Invoke(object state)
		{
			try
			{
				_result = _methodInfo.Invoke(_owner, _parameters);
			}
			catch (Exception ex)
			{
				// Reflection wraps the method's own exception in TargetInvocationException;
				// unwrapping keeps the original for the caller.
				if (ex is TargetInvocationException && ex.InnerException != null)
				{
					_exception = ex.InnerException;
				}
				else
				{
					_exception = ex;
				}
			}
			finally
			{
				// The completion flag and event are set in finally, so waiters are released even
				// when the method threw.
				Interlocked.Exchange(ref _completed, 1);
				_waitHandle.Set();
				if (_asyncCallback != null)
				{
					_asyncCallback(this);
				}
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !IsDisposed)
			{
				// After Dispose the handle is null, so ExitEnd skips waiting and returns whatever
				// has been stored so far.
				_waitHandle.Close();
				_waitHandle = null;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
