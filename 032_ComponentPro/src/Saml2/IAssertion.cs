namespace ComponentPro.Saml2
{
	/// <summary>
	/// Marks the forms an assertion takes in a response: a plain Assertion or an EncryptedAssertion.
	/// </summary>
	public interface IAssertion
	{
	}
}
