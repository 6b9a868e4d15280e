/*
 * Lets any thread queue actions for one thread to run: Enqueue adds under a lock and returns a
 * handle that is signalled once that action has run, and ExecuteAll drains the queue on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal class ActionQueue
{
	private class QueuedAction
	{
		private readonly Action action;

		private readonly ManualResetEvent completed;

		public WaitHandle SeldaniaWaitHandle => completed;

		public QueuedAction(Action action)
		{
			this.action = action;
			completed = new ManualResetEvent(initialState: false);
		}

		public void Execute()
		{
			try
			{
				action.Invoke();
			}
			finally
			{
				// Set in finally, so waiters wake even when the action throws.
				completed.Set();
			}
		}
	}

	private Queue<QueuedAction> queue;

	public ActionQueue()
	{
		queue = new Queue<QueuedAction>();
	}

	public WaitHandle Enqueue(Action action)
	{
		QueuedAction item;
		lock (queue)
		{
			item = new QueuedAction(action);
			queue.Enqueue(item);
		}
		return item.SeldaniaWaitHandle;
	}

	public void ExecuteAll()
	{
		while (true)
		{
			QueuedAction item;
			lock (queue)
			{
				if (queue.Count == 0)
				{
					break;
				}
				item = queue.Dequeue();
			}
			// Runs outside the lock, so an action may enqueue more work, which this same loop then
			// runs; an exception leaves later items queued.
			item.Execute();
		}
	}
}
