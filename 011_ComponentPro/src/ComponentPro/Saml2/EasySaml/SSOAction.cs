namespace ComponentPro.Saml2.EasySaml
{
    /// <summary>
    /// The exchange a provider's session waits to complete: the response to its single sign-on request (or, at the
    /// identity provider, the response it owes), the response it owes to a logout request, or the response to its own
    /// logout request.
    /// </summary>
    internal enum SSOAction
    {
        SingleSignOn,
        Logout,
        LogoutResponse
    }
}
