using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents the method that will handle the Progress event of Email Validator.
	/// </summary>
	public delegate void EmailValidatorProgressEventHandler(object sender, EmailValidatorProgressEventArgs e);
}
