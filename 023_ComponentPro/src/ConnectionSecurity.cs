/// <summary>
/// Four connection security modes numbered 0 to 3, None being zero.
/// </summary>
internal enum ConnectionSecurity {
    None = 0,
    Implicit = 1,
    Explicit = 2,
    Auto = 3,
}
