/*
 * Enumerations for SCP message codes, SFTP attribute bit masks, SFTP status codes and a two-valued
 * on/off switch.
 */
namespace ComponentPro.Net
{
    #region ScpMessage

    internal enum ScpMessage : byte
    {
        Ok = 0,
        Warning = 1,
        Error = 2,
        File = 67,
        Directory = 68,
        EndDirectory = 69,
        Time = 84
    }
    #endregion ScpMessage

    #region FxpAttr

    internal enum FxpAttributes : uint
    {
        None = 0x00000000,
        Size = 0x00000001,
        UidGid = 0x00000002,
        Permissions = 0x00000004,

        AcModTime = 0x00000008,
        /// <summary>
        /// AccessTime shares AcModTime's value, so the two are interchangeable and converting 0x8
        /// to a name may yield either.
        /// </summary>
        AccessTime = 0x00000008,
        CreateTime = 0x00000010,
        ModifyTime = 0x00000020,

        Acl = 0x00000040,
        OwnerGroup = 0x00000080,

        SubsecondTimes = 0x00000100,

        Extended = 0x80000000,

        /// <summary>
        /// 0xbf is every flag from Size to OwnerGroup except Acl (0x40).
        /// </summary>
        Common = 0x000000bf,

        /// <summary>
        /// Evaluates to 0xb5, which leaves out UidGid, AcModTime and Acl.
        /// </summary>
        Version4Common = Size | Permissions | CreateTime | ModifyTime | OwnerGroup,

        /// <summary>
        /// Sets every defined bit, including SubsecondTimes and Extended.
        /// </summary>
        All = 0x800001ff,
    }
    #endregion FxpAttr

    #region FxpStatus

    internal enum FxpStatus : uint
    {
        Eof = 0x00000001,

        NoSuchFile = 0x00000002,

        PermissionDenied = 0x00000003,

        Failure = 0x00000004,

        BadMessage = 0x00000005
    }
    #endregion FxpStatus

    internal enum SwitchState : int
    {
        Off = 0,
        On = 1
    }
}
