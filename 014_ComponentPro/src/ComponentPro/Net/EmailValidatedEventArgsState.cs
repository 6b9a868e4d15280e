namespace ComponentPro.Net
{
	internal enum EmailValidatedEventArgsState
	{
		/// <summary>
		/// None is zero, so a default-initialized state requests no abort.
		/// </summary>
		None = 0,
		/// <summary>
		/// Aborts the validation progress.
		/// </summary>
		AbortProcess,
	}
}
