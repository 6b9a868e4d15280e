/*
 * Carries the bookkeeping for one transfer: a unique id, the caller's state object, a completion
 * flag, a step value and byte counters.
 */
using System.Threading;

namespace ComponentPro.Net
{
	internal class TransferState
	{
		private bool completed;

		private readonly object userState;

		private int id;
		private static int lastId;

		public int Id {
			get { return id; }
			set { id = value; }
		}

		public bool Completed {
			get { return completed; }
			set { completed = value; }
		}

		public object UserState { get { return userState; } }

		public int Step;

		public long BytesTransferred;
		public long TotalBytes;

		public TransferState(object userState)
		{
			// Interlocked.Increment on the shared static counter gives each instance a distinct id
			// under concurrency, starting at 1.
			id = Interlocked.Increment(ref lastId);

			this.userState = userState;
		}
	}
}
