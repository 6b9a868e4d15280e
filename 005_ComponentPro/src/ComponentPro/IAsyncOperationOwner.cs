/*
 * Lets AsyncHelper set, then restore, which operation an owner is currently running.
 */
namespace ComponentPro {
	using System.ComponentModel;

	internal interface IAsyncOperationOwner {
		AsyncOperation CurrentOperation { get; set; }
	}
}
