internal class NetworkOperationException : System.Exception {
    public NetworkOperationException(string message) : base(message) { }
    /// <summary>
    /// Keeps the underlying failure as InnerException, so its stack trace stays reachable.
    /// </summary>
    public NetworkOperationException(string message, System.Exception innerException) : base(message, innerException) { }
}
