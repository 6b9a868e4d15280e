using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies how much of the message is returned with a delivery status notification.
  /// </summary>
  public enum DeliveryStatusNotificationReturnMessageMethod {
    /// <summary>
    /// The server decides what to return.
    /// </summary>
    Default = 0,
    /// <summary>
    /// The full message is returned.
    /// </summary>
    FullMessage = 1,
    /// <summary>
    /// Only the message headers are returned.
    /// </summary>
    HeadersOnly = 2
  }

}
