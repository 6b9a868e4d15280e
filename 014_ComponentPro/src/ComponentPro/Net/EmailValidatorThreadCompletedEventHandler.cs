namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the method that will handle the ValidatingThreadCompleted event of Email Validator.
	/// </summary>
	public delegate void EmailValidatorThreadCompletedEventHandler(object sender, EmailValidatorThreadCompletedEventArgs e);
}
