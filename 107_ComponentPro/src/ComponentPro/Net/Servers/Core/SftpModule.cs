/*
 * SFTP module that builds an SftpSubsystem for a user. It returns null with no error when the user
 * has no file system provider, and null with an error message when the provider has no "/"
 * directory.
 */
namespace ComponentPro.Net.Servers.Core
{
	public class SftpModule : SshSubsystemModule
	{
		public SftpModule()
			: base("SFTP", "sftp", FileServerProtocol.Sftp)
		{
		}

		internal override SshSubsystem CreateSubsystem(ServerUser user, out string errorMessage)
		{
			errorMessage = null;
			FileSystemProvider provider = user.FileSystemProvider;
			if (provider == null)
				return null;
			if (provider.GetDirectory("/") == null)
			{
				errorMessage = "Virtual root directory does not exist.";
				return null;
			}
			return new SftpSubsystem(user, provider);
		}
	}
}
