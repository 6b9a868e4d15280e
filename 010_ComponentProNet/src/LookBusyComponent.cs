using System.ComponentModel;

namespace ComponentPro.Net
{
	/// <summary>
	/// Base of the components whose *Async methods run through AsyncHelper: it holds the operation
	/// that AsyncHelper sets for the length of a run and restores afterwards.
	/// </summary>
	public abstract class LookBusyComponent : Component, IAsyncOperationOwner
	{
		AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }
	}
}
