namespace ComponentPro.Net.Mail {
	/// <summary>
	/// Methods available to compare email messages.
	/// </summary>
	/// <remarks>
	/// When used with Pop3MessageCollection.Sort() method, messages are sorted as instructed by this enumeration.
	/// </remarks>
	public enum Pop3MessageComparisonMethod {
		/// <summary>
		/// Messages are compared by their index in the list of messages as defined in POP 3 standard.
		/// First message is the inbox has an index of 1.
		/// </summary>
		MessageInboxIndex,
		/// <summary>
		/// Messages are compared by their origination date.
		/// </summary>
		OriginationDate,
		/// <summary>
		/// Messages are compared by their "From" fields.
		/// </summary>
		From,
		/// <summary>
		/// Messages are compared by their "To" fields.
		/// </summary>
		To,
		/// <summary>
		/// Messages are compared by their subjects.
		/// </summary>
		Subject,
	}
}
