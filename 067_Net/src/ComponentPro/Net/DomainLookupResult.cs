namespace ComponentPro.Net
{
  /// <summary>
  /// Represents a discrete Domain Lookup result.
  /// </summary>
  public class DomainLookupResult
  {
    /// <summary>
    /// Both fields are readonly; a result is fixed once built, and only internal code can create
    /// one.
    /// </summary>
    private readonly string result;
    private readonly WhoIsServer server;

    internal DomainLookupResult(string result, WhoIsServer whoIsServer)
    {
      this.result = result;
      // Keeps the server that answered, so callers can tell which server produced the text.
      server = whoIsServer;
    }

    /// <summary>
    /// Gets the result returned by the WhoIs server.
    /// </summary>
    /// <value>The result.</value>
    public string Result
    {
      get { return result; }
    }

    /// <summary>
    /// Gets the Domain Lookup server where the query was submitted to.
    /// </summary>
    /// <value>The Domain Lookup server.</value>
    public WhoIsServer WhoIsServer
    {
      get { return server; }
    }
  }
}
