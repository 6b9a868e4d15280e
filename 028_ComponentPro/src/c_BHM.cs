/// <summary>
/// Zero is Accept; two named cases are negative, and the others lie between 42 and 48.
/// </summary>
internal enum c_BHM
{
    Accept = 0,
    CommonNameMismatch = -1,
    RevocationCheckFailed = -2,
    Bad = 42,
    Unsupported = 43,
    Revoked = 44,
    Expired = 45,
    UnknownAuthority = 48,
    Other = 46
}
