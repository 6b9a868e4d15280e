using System;

using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies delivery status notification type.
  /// </summary>
  [Flags()]
  public enum DeliveryStatusNotificationType {
    /// <summary>
    /// The SMTP server does not return a delivery status notification.
    /// </summary>
    None = 0,
    /// <summary>
    /// A status notification is sent if the requested action is successful.
    /// </summary>
    /// <remarks>
    /// A status notification is sent
    /// if the requested action is successful.
    /// </remarks>
    Success = 1,
    /// <summary>
    /// The recipient is sent notification if a requested action fails.
    /// </summary>
    /// <remarks>
    /// This notification requires that the recipient must notify the sender
    /// if the requested action fails.
    /// </remarks>
    Failure = 2,
    /// <summary>
    /// The recipient is sent notification in the case of the requested action is not completed.
    /// </summary>
    /// <remarks>
    /// A status notification is sent in the case of delay, as happens when the message is successfully 
    /// delivered to a relay (but not yet out of that relay) or is placed in a queue to be sent later.
    /// </remarks>
    Delay = 4,
    /// <summary>
    /// The recipient notifies the sender if the delivery action is successful, if the delivery action fails, or
    /// if the delivery action is delayed.
    /// </summary>
    /// <remarks>
    /// This notation would force the recipient to notify the sender if the
    /// delivery action was successful, if the requested action fails, or if the
    /// delivery action was delayed.
    /// </remarks>
    All = 7
  }

}
