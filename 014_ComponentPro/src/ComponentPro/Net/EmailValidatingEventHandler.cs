namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the method that will handle the Validating event of Email Validator.
	/// </summary>
	public delegate void EmailValidatingEventHandler(object sender, EmailValidatingEventArgs e);
}
