namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// The ShellType enumeration defines the type of shell.
	/// </summary>
	public enum ShellType
	{
		/// <summary>
		/// The default shell.
		/// </summary>
		Default = 0,

		/// <summary>
		/// The empty shell executes nothing.
		/// </summary>
		Empty,

		/// <summary>
		/// The SCP shell. 
		/// </summary>
		Scp
	}

}
