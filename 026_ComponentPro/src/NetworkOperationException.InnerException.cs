internal partial class NetworkOperationException : System.Exception {
    /// <summary>
    /// Keeps the underlying failure reachable through InnerException while supplying its own
    /// message.
    /// </summary>
    public NetworkOperationException(string message, System.Exception innerException) : base(message, innerException) { }
}
