using ComponentPro.Globalization;



namespace ComponentPro.Net.Mail {
  /// <summary>
  /// Specifies the authentication type.
  /// </summary>
  public enum ImapAuthenticationMethod {
    /// <summary>
    /// Auto.
    /// </summary>
    Auto,
    /// <summary>
    /// Plain.
    /// </summary>
    Plain,
    /// <summary>
    /// Digest-MD5.
    /// </summary>
    DigestMD5,
    /// <summary>
    /// Cram-MD5.
    /// </summary>
    CramMD5,
    /// <summary>
    /// Login.
    /// </summary>
    Login,
    /// <summary>
    /// ClearText.
    /// </summary>
    ClearText,
    /// <summary>
    /// NTLM.
    /// </summary>
    Ntlm = 7,
    /// <summary>
    /// External.
    /// RFC 4422 and RFC 4459
    /// </summary>
    External,
    /// <summary>
    /// GSSAPI (Kerberos V).
    /// RFC 4752
    /// </summary>
    GssApi,
    /// <summary>
    /// OAuth (v2)
    /// </summary>
    OAuth20
  }

}
