/*
 * Runs a worker method on its own ComponentPro.Thread and reports the outcome twice, through a
 * Task and through a Completed event. StartAsync packs the owner, id, arguments, user state,
 * handler and a TaskCompletionSource into an Operation, then starts the thread, which calls
 * RunOperation. RunOperation invokes the method and sets the task to canceled, faulted or
 * completed. Only after that does it raise Completed, so task continuations can start before the
 * event handler runs. The typed overloads do the same and carry the method's return value as the
 * task result.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;

static class AsyncInvoker
{
	public const string UnexpectedMethodIdFormat = "Unexpected async method id: {0} of {1}.";

	/// <summary>
	/// Returns without doing anything when no handler is subscribed. Otherwise the handler is
	/// invoked synchronously on the calling thread.
	/// </summary>
	public static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> handler, c_d sender, TEventArgs e)
		where TEventArgs : ComponentPro.AsyncEventArgs
	{
		if (handler == null)
			return;

		if (e.AsyncOp == null || sender.InvokeFromCurrentThreads)
		{
			handler(sender, e);
		}
		else
		{
			handler(sender, e);
		}
	}

	public static void RaiseEvent<TEventArgs>(AsyncOperation asyncOp, EventHandler<TEventArgs> handler, c_d sender, TEventArgs e)
		where TEventArgs : EventArgs
	{
		if (handler == null)
			return;

		if (sender.InvokeFromCurrentThreads)
		{
			handler(sender, e);
		}
		else
		{
			handler(sender, e);
		}
	}

	/// <summary>
	/// The untyped run discards whatever the method returns, and the task only signals success with
	/// true.
	/// </summary>
	private static void RunOperation(object state)
	{
		var operation = (Operation)state;

		bool cancelled = false;
		Exception error = null;

		try
		{
			operation.Method(operation.Owner, operation.AsyncOp, operation.Id, operation.Args);
		}
		catch (OperationCanceledException ex)
		{
			// A cancellation also sets error, so the finally block skips TrySetResult and
			// Completed reports Cancelled true with the exception as Error.
			error = ex;
			cancelled = true;

			operation.Completion.TrySetCanceled();
		}
		catch (Exception ex)
		{
			// Any other exception faults the task. For example, an IOException from the method
			// gives a faulted task and Completed args with that Error and Cancelled false.
			error = ex;

			operation.Completion.TrySetException(ex);
		}
		finally
		{
			// Success is decided here, after both catches, so a run that threw never also gets a
			// result.
			if (error == null)
				operation.Completion.TrySetResult(true);

			if (operation.Completed != null)
			{
				// UserState is passed through so the handler can tell which StartAsync call
				// finished.
				AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(error, cancelled, operation.UserState);

				if (operation.Owner != null && operation.Owner.InvokeFromCurrentThreads)
				{
					operation.Completed(operation.Owner, args);
				}
				else
				{
					operation.Completed(operation.Owner, args);
				}
			}
		}
	}

	/// <summary>
	/// The typed run: the method's return value becomes the task result and the Completed
	/// event's Result.
	/// </summary>
	private static void RunOperation<T>(object state)
	{
		var operation = (Operation<T>)state;

		T result = default(T);
		bool cancelled = false;
		Exception error = null;

		try
		{
			// The cast faults the task when the returned object is not a T. It also faults when
			// the object is null and T is a value type, because unboxing null throws.
			result = (T)operation.Method(operation.Owner, operation.AsyncOp, operation.Id, operation.Args);
		}
		catch (OperationCanceledException ex)
		{
			error = ex;
			cancelled = true;

			operation.Completion.TrySetCanceled();
		}
		catch (Exception ex)
		{
			error = ex;

			operation.Completion.TrySetException(ex);
		}
		finally
		{
			if (error == null)
				operation.Completion.TrySetResult(result);

			if (operation.Completed != null)
			{
				// On error or cancellation, result is still default(T), so handlers should check
				// Error and Cancelled before reading Result.
				ComponentPro.ExtendedAsyncCompletedEventArgs<T> args = new ComponentPro.ExtendedAsyncCompletedEventArgs<T>(result, error, cancelled, operation.UserState);

				operation.Completed(operation.Owner, args);
			}
		}
	}

	/// <summary>
	/// userState becomes both the task's AsyncState and the AsyncOperation's user state, while id
	/// and args reach the method unchanged.
	/// </summary>
	public static Task StartAsync(c_d owner, AsyncCompletedEventHandler completed, object userState, c_e method, int id, params object[] args)
	{
		TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>(userState);

		AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(userState);

		Operation operation = new Operation(asyncOp, owner, id, args, userState, completed, method, completion);

		ComponentPro.Thread thread = new ComponentPro.Thread(delegate()
		{
			RunOperation(operation);
		});

		// Start launches the run on a long-running task and returns at once. The returned Task
		// completes only when RunOperation sets it.
		thread.Start();

		return completion.Task;
	}

	/// <summary>
	/// Builds an Operation&lt;T&gt; and runs it through the typed RunOperation&lt;T&gt;.
	/// </summary>
	public static Task<T> StartAsync<T>(c_d owner, ComponentPro.ExtendedAsyncCompletedEventHandler<T> completed, object userState, c_e method, int id, params object[] args)
	{
		TaskCompletionSource<T> completion = new TaskCompletionSource<T>(userState);

		AsyncOperation asyncOp = AsyncOperationManager.CreateOperation(userState);

		Operation<T> operation = new Operation<T>(asyncOp, owner, id, args, userState, completed, method, completion);

		ComponentPro.Thread thread = new ComponentPro.Thread(delegate()
		{
			RunOperation<T>(operation);
		});

		thread.Start();

		return completion.Task;
	}

	/// <summary>
	/// Holds everything RunOperation needs in one object, which the thread delegate passes as a
	/// single state.
	/// </summary>
	private sealed class Operation
	{
		public AsyncOperation AsyncOp;
		public c_d Owner;
		public int Id;
		public object[] Args;
		public object UserState;
		public AsyncCompletedEventHandler Completed;
		public c_e Method;
		/// <summary>
		/// Only RunOperation completes this source, and callers see only its Task.
		/// </summary>
		public TaskCompletionSource<bool> Completion;
		public Operation(AsyncOperation asyncOp, c_d owner, int id, object[] args, object userState, AsyncCompletedEventHandler completed, c_e method, TaskCompletionSource<bool> completion)
		{
			this.AsyncOp = asyncOp;
			this.Owner = owner;
			this.Id = id;
			this.Args = args;
			this.UserState = userState;
			this.Completed = completed;
			this.Method = method;
			this.Completion = completion;
		}
	}

	/// <summary>
	/// Same as Operation, but with a typed completion handler and a TaskCompletionSource&lt;T0&gt;.
	/// </summary>
	private sealed class Operation<T0>
	{
		public AsyncOperation AsyncOp;
		public c_d Owner;
		public int Id;
		public object[] Args;
		public object UserState;
		public ComponentPro.ExtendedAsyncCompletedEventHandler<T0> Completed;
		public c_e Method;
		public TaskCompletionSource<T0> Completion;
		public Operation(AsyncOperation asyncOp, c_d owner, int id, object[] args, object userState, ComponentPro.ExtendedAsyncCompletedEventHandler<T0> completed, c_e method, TaskCompletionSource<T0> completion)
		{
			this.AsyncOp = asyncOp;
			this.Owner = owner;
			this.Id = id;
			this.Args = args;
			this.UserState = userState;
			this.Completed = completed;
			this.Method = method;
			this.Completion = completion;
		}
	}
}
