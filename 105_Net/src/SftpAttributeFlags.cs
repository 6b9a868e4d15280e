/// <summary>
/// Implicit values give Size 1 and UidGid 2; AccessModifyTime and AccessTime share 8.
/// </summary>
internal enum SftpAttributeFlags : uint
{
	None,
	Size,
	UidGid,
	Permissions = 4u,
	AccessModifyTime = 8u,
	AccessTime = 8u,
	CreateTime = 16u,
	ModifyTime = 32u,
	Acl = 64u,
	OwnerGroup = 128u,
	SubsecondTimes = 256u,
	Extended = 2147483648u,
	Basic = 191u,
	All = 2147484159u
}
