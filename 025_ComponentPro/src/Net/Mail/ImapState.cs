using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the state of IMAP client.
  /// </summary>
  public enum ImapState {
  
    /// <summary>
    /// IMAP client is disconnected.
    /// </summary>
    Disconnected,
    /// <summary>
    /// IMAP client is connecting to the server.
    /// </summary>
    Connecting,
    /// <summary>
    /// IMAP client is connected but not busy.
    /// </summary>
    Ready,
    /// <summary>
    /// IMAP client is sending data to the server.
    /// </summary>
    Sending,
    /// <summary>
    /// IMAP client is receiving data to the server.
    /// </summary>
    Reading, 
    /// <summary>
    /// IMAP client is disposed.
    /// </summary>
    Disposed = 6
  }
}
