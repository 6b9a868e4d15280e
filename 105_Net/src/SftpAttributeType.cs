/// <summary>
/// Regular is 1, so Directory, Symlink, Special and Unknown take 2 through 5.
/// </summary>
internal enum SftpAttributeType : uint
{
	Regular = 1u,
	Directory,
	Symlink,
	Special,
	Unknown
}
