namespace ComponentPro.Diagnostics
{
  /// <summary>  
  /// Represents a filter based on a simple event source.  
  /// </summary>  
  public class TraceSourceFilter : ITraceSourceFilter
  {
    object filterSource;
    bool ignoreSource;

    /// <summary>  
    /// Constructs a new TraceSourceFilter based on a single source.  
    /// </summary>  
    /// <param name="source">An arbitrary data source.</param>  
    /// <param name="ignore">Ignore or not the event which the same source value as the one same as 'source'.</param>  
    public TraceSourceFilter(object source, bool ignore)
    {
      filterSource = source;
      ignoreSource = ignore;
    }

    /// <summary>
    /// Determine whether the event source matches our required source.
    /// </summary>
    /// <param name="source">The event source to check.</param>
    /// <returns>Return 'true' if the event source matches our required source, otherwise return 'false'.</returns>
    public bool Matches(object source)
    {
      // Compares by reference, so equal but distinct values do not match.
      if (!ignoreSource)
        return filterSource == source;
      else
        return !(filterSource == source);
    }
  }
}
