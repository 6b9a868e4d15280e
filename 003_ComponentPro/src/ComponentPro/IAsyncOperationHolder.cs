/*
 * Exposes a readable, writable AsyncOperation slot on any implementing object; AsyncOperation
 * marshals callbacks to its captured SynchronizationContext.
 */
using System.ComponentModel;

namespace ComponentPro
{
	internal interface IAsyncOperationHolder
	{
		System.ComponentModel.AsyncOperation AsyncOperation { get; set; }
	}
}
