/// <summary>
/// The security context of an integrated (SSPI/GSSAPI) login, which Pop3.Login takes; no authentication method of the
/// built clients uses one, and every call passes null. Written from its caller.
/// </summary>
internal class IntegratedLoginContext
{
}
