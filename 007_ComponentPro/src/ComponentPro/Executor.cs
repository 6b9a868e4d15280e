/*
 * Declares the delegate type for work that runs with an AsyncOperation, an invoke counter and
 * arguments.
 */
using System.Net.Sockets;
using System.ComponentModel;

namespace ComponentPro
{
	internal delegate object Executor(object sender, AsyncOperation opManager, int invokeCounter, params object[] args);
}
