namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the method that will handle the ValidatingThreadsCompleted event of Email Validator.
	/// </summary>
	public delegate void EmailValidatorThreadsCompletedEventHandler(object sender, EmailValidatorThreadsCompletedEventArgs e);
}
