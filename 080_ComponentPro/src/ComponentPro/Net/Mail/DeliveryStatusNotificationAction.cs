using System;

namespace ComponentPro.Net.Mail
{

	/// <summary>
	/// Specifies type of <b>Action</b> field that appear in <see cref="DeliveryStatusNotification">delivery status notification</see> group.
	/// </summary>
	public enum DeliveryStatusNotificationAction
	{

		/// <summary>
		/// Action type is unknown.
		/// </summary>
		Unknown = 0,


		/// <summary>
		/// Indicates that the message could not be delivered to the recipient. The MTA has abandoned 
		/// any attempts to transfer the message.
		/// It should also be used when future delivery failures occur for a recipient previously reported as
		/// delayed and when failure occurs due to a DNS lookup failure.
		/// </summary>
		Failed = 1,


		/// <summary>
		/// Indicates that the mail transfer agent (MTA) has failed to deliver the message after a period of 
		/// time within the time interval set by the message originator. The MTA 
		/// will continue its attempts. Additional notifications may subsequently be issued that 
		/// may indicate success or failure. 
		/// </summary>
		Delayed = 2,


		/// <summary>
		/// Indicates a message has been successfully delivered to the recipient.
		/// </summary>
		Delivered = 3,


		/// <summary>
		/// Indicates recipient was an alias, and multiple additional addresses which refer to the 
		/// recipient were added to the recipients list.
		/// </summary>
		Expanded = 4,


		/// <summary>
		/// Indicates that the message has been relayed or gatewayed into an environment that does not 
		/// accept responsibility for generating DSNs on failure or success. Delivery notifications indicating 
		/// only relaying should never be issued because there is no point in MTAs sending 
		/// delivery notifications to other MTAs.
		/// </summary>
		Relayed = 5

	} // DeliveryStatusNotificationAction

} // namespace ComponentPro.Net.Mail
