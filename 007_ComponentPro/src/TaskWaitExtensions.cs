/*
 * Blocking helpers that wait for a task and turn its final status into a return or an exception.
 * Faults are unwrapped to their base exception instead of surfacing as an AggregateException.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

static class TaskWaitExtensions
{
	public static void WaitAndCheck(this Task task)
	{
		((IAsyncResult)task).AsyncWaitHandle.WaitOne();

		task.CheckStatus();
	}

	public static T WaitForResult<T>(this Task<T> task)
	{
		task.WaitAndCheck();
		return task.Result;
	}

	/// <summary>
	/// Canceled tasks, and any state other than RanToCompletion or Faulted, throw
	/// InvalidOperationException naming the status.
	/// </summary>
	public static void CheckStatus(this Task task)
	{
		switch (task.Status)
		{
			case TaskStatus.RanToCompletion:

				return;

			case TaskStatus.Faulted:

				throw task.Exception.GetBaseException();

			default:
				throw new InvalidOperationException("Unexpected task state: " + task.Status);
		}
	}

	/// <summary>
	/// Accepts only IAsyncResult objects that are a Task&lt;T&gt;, blocks until the task is done,
	/// and returns its result.
	/// </summary>
	public static T EndOperation<T>(IAsyncResult asyncResult)
	{
		if (asyncResult == null)
			throw new ArgumentNullException("asyncResult");

		var task = asyncResult as Task<T>;

		if (task == null)
			throw new ArgumentException(
				string.Format(
					"The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", ""));

		return task.WaitForResult();
	}
}
