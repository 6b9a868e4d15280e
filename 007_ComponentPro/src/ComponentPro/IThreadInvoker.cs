/*
 * Declares one read-only flag, InvokeFromCurrentThreads, for implementing classes to report.
 */
namespace ComponentPro
{
	internal interface IThreadInvoker
	{
		bool InvokeFromCurrentThreads { get; }
	}
}
