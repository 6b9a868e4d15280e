namespace ComponentPro.Diagnostics
{
	/// <summary>
	/// Provides the ability for a TraceSource component to customize it's filtering of property values when a property
	/// getter and setter is being used. It can be used along side XTrace TraceLevelPropertyName on the XTraceListener.
	/// </summary>
	public interface ITraceSourceFilter
	{
		#region Properties

		/// <summary>
		/// Returns whether the requested trace level is allowed to emit a trace event.
		/// </summary>
		/// <param name="source">This object should be cast to a <see cref="TraceSource"/> .</param>
		/// <returns>True if the requested trace level is allowed to emit a trace event, false otherwise.</returns>
		bool Matches(object source);

		#endregion
	}
}
