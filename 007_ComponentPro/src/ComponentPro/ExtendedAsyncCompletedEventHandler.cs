namespace ComponentPro
{
	/// <summary>
	/// Represents the method that will handle the <b>Completed</b> event of a <b>QFileInfo</b> or <b>QDirectoryInfo</b>
	/// component.
	/// </summary>
	/// <typeparam name="TResult">The type of the result of the completed operation.</typeparam>
	/// <param name="sender">The event source.</param>
	/// <param name="e">An object that contains the event data.</param>
	public delegate void ExtendedAsyncCompletedEventHandler<TResult>(object sender, ExtendedAsyncCompletedEventArgs<TResult> e);
}
