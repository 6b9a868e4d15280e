namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the method that will handle the Log event of Email Validator.
	/// </summary>
	public delegate void EmailValidatorLogEventHandler(object sender, EmailValidatorLogEventArgs e);
}
