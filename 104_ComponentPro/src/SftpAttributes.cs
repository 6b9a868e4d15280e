/*
 * Bit flags for file attribute fields. AccessModifyTime and AccessTime share bit 0x8, Basic comes
 * to 0xBF, and All comes to 0x800001FF.
 */
using ComponentPro;

internal enum SftpAttributes : uint
{
    None = 0x0u,
    Size = 0x1u,
    UidGid = 0x2u,
    Permissions = 0x4u,
    AccessModifyTime = 0x8u,
    AccessTime = 0x00000008u,
    CreateTime = 0x00000010u,
    ModifyTime = 0x00000020u,
    Acl = 0x00000040u,
    OwnerGroup = 0x00000080u,
    SubsecondTimes = 0x00000100u,
    Extended = 0x80000000u,

    Basic = (Size | UidGid | Permissions | AccessModifyTime | CreateTime | ModifyTime | OwnerGroup),
    All = (Extended | Basic | Acl | SubsecondTimes)
}
