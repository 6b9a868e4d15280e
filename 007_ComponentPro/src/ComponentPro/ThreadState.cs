/*
 * Four lifecycle states: unstarted, started, aborted and stopped.
 */
namespace ComponentPro
{
	public enum ThreadState
	{
		Unstarted,
		Started,
		Aborted,
		Stopped
	}
}
