namespace ComponentPro.Net
{
	internal class SftpServerSession { }
	internal class SshFileHandle { }
}
