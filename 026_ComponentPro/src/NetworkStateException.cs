/// <summary>
/// Exception carrying a message, optionally wrapping the exception that caused it.
/// </summary>
internal class NetworkStateException : System.Exception {
    public NetworkStateException(string message) : base(message) { }
    public NetworkStateException(string message, System.Exception innerException) : base(message, innerException) { }
}
