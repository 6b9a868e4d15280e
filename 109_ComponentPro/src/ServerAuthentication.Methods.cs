using System;
using System.Net;
using ComponentPro.Net;

/// <summary>
/// The request handlers of ServerAuthentication (RFC 4252): none, password, public key (query and signed request) and
/// keyboard-interactive; a success sends USERAUTH_SUCCESS and ends the authentication.
/// </summary>
internal partial class ServerAuthentication
{
  private bool HandleRequest(UserAuthRequestPacket request)
  {
    EndPoint endPoint = ((IClientConnection)session).EndPoint;
    if (allowedMethods == null || request.UserName != userName || request.ServiceName != serviceName) {
      userName = request.UserName;
      serviceName = request.ServiceName;
      allowedMethods = authenticator.GetAuthenticationMethods(serviceName, userName, endPoint);
    }
    if (!bannerSent && bannerText != null) {
      bannerSent = true;
      session.SendPacket(new BannerPacket(bannerText));
    }
    IUserSession result = null;
    string method = request.MethodName;
    bool allowed = Array.IndexOf(allowedMethods, method) >= 0;
    switch (method) {
    case "none":
      result = authenticator.AuthenticateNone(serviceName, userName, endPoint);
      break;
    case "password":
      if (allowed && request.NewPassword == null) {
        result = authenticator.AuthenticatePassword(serviceName, userName, endPoint, request.Password);
      }
      break;
    case "publickey":
      if (!allowed) {
        break;
      }
      SecureShellPublicKey key = new SecureShellPublicKey(request.PublicKey);
      if (request.Signature == null) {
        if (authenticator.IsPublicKeyAccepted(serviceName, userName, endPoint, key)) {
          session.SendPacket(new PublicKeyOkPacket(request.PublicKeyAlgorithm, request.PublicKey));
          return true;
        }
        break;
      }
      // The signature covers the session id and the request itself (RFC 4252 section 7).
      SshDataBuffer signed = new SshDataBuffer();
      signed.WriteBinary(session.GetSessionId());
      signed.WriteByte((byte)SshMessageType.UserAuthRequest);
      signed.Write(userName);
      signed.Write(serviceName);
      signed.Write("publickey");
      signed.Write(true);
      signed.Write(request.PublicKeyAlgorithm);
      signed.WriteBinary(request.PublicKey);
      if (SshHostKey.Verify(request.PublicKeyAlgorithm, request.PublicKey, request.Signature, signed.GetUnreadBytes())) {
        result = authenticator.AuthenticatePublicKey(serviceName, userName, endPoint, key);
      }
      break;
    case "keyboard-interactive":
      interactiveHandler = authenticator.BeginKeyboardInteractive(serviceName, userName, endPoint);
      if (interactiveHandler == null && allowed) {
        interactiveHandler = new PasswordPromptHandler(authenticator, userName, serviceName, endPoint);
      }
      if (interactiveHandler != null) {
        SendInfoRequest();
        return true;
      }
      break;
    }
    return Finish(result);
  }

  private bool HandleInfoResponse(InfoResponsePacket response)
  {
    IKeyboardInteractiveHandler handler = interactiveHandler;
    IUserSession result = null;
    if (handler.SubmitResponses(response.Responses)) {
      result = handler.GetUserSession();
    }
    interactiveHandler = null;
    if (result == null) {
      handler.Abort();
    }
    return Finish(result);
  }

  /// <summary>A user sends the success and ends the authentication (false); no user counts as a failed attempt.</summary>
  private bool Finish(IUserSession result)
  {
    if (result == null) {
      CountFailure();
      return true;
    }
    user = result;
    session.SendPacket(new UserAuthSuccessPacket());
    return false;
  }
}
