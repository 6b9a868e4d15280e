/*
 * Handler signature for events whose payload is an EmailValidatedEventArgs.
 */
namespace ComponentPro.Net
{
	public delegate void EmailValidatedEventHandler(object sender, EmailValidatedEventArgs e);
}
