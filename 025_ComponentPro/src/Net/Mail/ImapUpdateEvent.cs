using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the kind of update event.
  /// </summary>
  public enum ImapUpdateEvent {
    /// <summary>
    /// No any event.
    /// </summary>
    None,

    /// <summary>
    /// Message count was received from the server.
    /// </summary>
    MessageCount,

    /// <summary>
    /// Recent messages was received from server.
    /// </summary>
    RecentMessages,

    /// <summary>
    /// A message was removed from the server.
    /// </summary>
    MessageRemoved,

    /// <summary>
    /// Message info received.
    /// </summary>
    MessageInfo,

    /// <summary>
    /// Failure event that probably because root folder has some problems.
    /// </summary>
    Failure,

    /// <summary>
    /// Network or command protocol error. 
    /// Server doesn't accept the given command.
    /// If exception is thrown then connection will be aborted.
    /// </summary>
    ProtocolError,

    /// <summary>
    /// Connected successfully.
    /// </summary>
    Success,
    
    /// <summary>
    /// Be ready for closing the connection.
    /// </summary>
    ClosingConnection,

    /// <summary>
    /// Server sent alert message.
    /// </summary>
    Alert,

    /// <summary>
    /// ValidityId changed.
    /// </summary>
    ValidityId

  };
}
