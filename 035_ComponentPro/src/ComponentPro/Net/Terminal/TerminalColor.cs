namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Specifies colors of a <see cref="TerminalCell"/>.
	/// </summary>
	public enum TerminalColor
	{
		/// <summary>
		/// Default color of the terminal.
		/// </summary>
		/// <remarks>For background color, this is transparent.</remarks>
		Default = 0,
		/// <summary>
		/// Black.
		/// </summary>
		Black = 1,
		/// <summary>
		/// Red.
		/// </summary>
		Red = 2,
		/// <summary>
		/// Green.
		/// </summary>
		Green = 3,
		/// <summary>
		/// Yellow.
		/// </summary>
		Yellow = 4,
		/// <summary>
		/// Blue.
		/// </summary>
		Blue = 5,
		/// <summary>
		/// Magenta.
		/// </summary>
		Magenta = 6,
		/// <summary>
		/// Cyan.
		/// </summary>
		Cyan = 7,
		/// <summary>
		/// White.
		/// </summary>
		White = 8
	}
}
