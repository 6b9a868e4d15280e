/// <summary>
/// Six authentication mechanisms numbered 0 to 5, None being zero.
/// </summary>
internal enum SmtpAuthMechanism {
    None = 0,
    Basic = 1,
    Ntlm = 2,
    CramMd5 = 3,
    DigestMd5 = 4,
    GssApi = 5,
}
