/*
 * Turns tasks into blocking calls. Each WaitTask waits on the task's wait handle and then rethrows
 * any failure as an exception type that callers can catch. The generic overloads also return the
 * task's result.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Storage;
using System.IO;

namespace ComponentPro
{
	internal static class QCore
	{

		public static T WaitTask<T>(Task<T> task, bool throwIfAccessDenied)
		{
			((IAsyncResult)task).AsyncWaitHandle.WaitOne();
			var exp = task.Exception;
			if (exp != null)
			{
				if (exp is UnauthorizedAccessException)
					throw exp;
				// Any other failure, including the AggregateException wrapper, becomes
				// UnauthorizedAccessException with the original as its inner exception.
				throw new UnauthorizedAccessException(exp.Message, exp);
			}
			// The wait handle has already been signalled, so Result does not block here.
			return task.Result;
		}
		public static T WaitTask<T>(Task<T> task)
		{
			return WaitTask<T>(task, false);
		}

		public static void WaitTask(Task task)
		{
			WaitTask(task, false);
		}

		/// <summary>
		/// Blocks the calling thread until the task finishes. A missing file surfaces as
		/// FileNotFoundException; other failures surface as UnauthorizedAccessException.
		/// </summary>
		public static void WaitTask(Task task, bool throwIfAccessDenied)
		{
			((IAsyncResult)task).AsyncWaitHandle.WaitOne();
			var exp = task.Exception;
			if (exp != null)
			{
				if (exp.InnerException is FileNotFoundException)
					throw exp.InnerException;
				throw new UnauthorizedAccessException(exp.Message, exp);
			}
		}


	}
}
