namespace ComponentPro
{
	/// <summary>
	/// Auto is 0, so an unset field defaults to Auto.
	/// </summary>
	public enum OptionValue
	{
		/// <summary>
		/// Automatically sets to true or false.
		/// </summary>
		Auto,
		/// <summary>
		/// Indicates that this option is enabled.
		/// </summary>
		Yes = 1,
		/// <summary>
		/// Indicates that this option is disabled.
		/// </summary>
		No = 2,
	}
}
