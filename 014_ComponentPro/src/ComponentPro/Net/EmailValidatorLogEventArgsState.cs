namespace ComponentPro.Net
{
	/// <summary>
	/// Contains states for validation process log events.
	/// </summary>
	internal enum EmailValidatorLogEventArgsState : int
	{
		/// <summary>
		/// Explicit int values keep the numbering stable when members are added.
		/// </summary>
		Info = 0x00,
		Command = 0x01,
		Response = 0x02,
		Proxy = 0x03,
	}
}
