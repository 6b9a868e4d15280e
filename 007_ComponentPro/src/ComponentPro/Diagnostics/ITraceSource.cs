namespace ComponentPro.Diagnostics
{
	/// <summary>
	/// Represents traceable components that consume listeners.
	/// </summary>
	public interface ITraceSource
	{
		#region Properties

		/// <summary>
		/// Gets or sets a <see cref="XTrace"/> instance which manages the
		/// trace sources requests to trace its activity log messages.
		/// </summary>
		/// <value>A <see cref="XTrace"/> value that manages the trace sources
		/// requests to trace its activity log messages.</value>
		XTrace TraceListenerManager { get; set; }
		/// <summary>
		/// Gets or sets the trace source instance used for tracing activity log messages.
		/// </summary>
		/// <value>A <see cref="System.Diagnostics.TraceSource"/> value that specifies the
		/// trace source that sends trace log messages.</value>
		object TraceSource { get; set; }

		#endregion
	}
}
