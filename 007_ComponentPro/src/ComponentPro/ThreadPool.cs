/*
 * Runs the action on Task.Run with a null state and returns false only when scheduling itself
 * throws.
 */
using System;
using System.Threading.Tasks;

namespace ComponentPro
{
  public static class ThreadPool
  {
		public static bool QueueUserWorkItem(Action<object> action)
		{
			try
			{
				Task.Run(() => action(null));

				return true;
			}
			catch
			{
				return false;
			}
		}
  }
}
