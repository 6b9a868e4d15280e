namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Specifies statuses of a <see cref="TerminalException"/>.
	/// </summary>
	public enum TerminalExceptionStatus
	{
		/// <summary>
		/// An operation failed.
		/// </summary>
		OperationFailure
	}
}
