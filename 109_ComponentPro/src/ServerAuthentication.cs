/*
 * Runs the server side of user authentication for one transport. HandlePacket accepts
 * authentication requests, and keyboard-interactive responses while an interactive handler is
 * active. When it returns false, SshTransport.ProcessPacket starts the requested service through
 * CreateService. Each failure counted by CountFailure sends a failure message listing the allowed
 * methods until the attempt budget runs out; at that point it throws a disconnect exception
 * instead. PasswordPromptHandler presents password authentication as a single keyboard-interactive
 * prompt.
 */
using System;
using System.Net;

internal partial class ServerAuthentication : AuthSubsystemBase
{
  private IKeyboardInteractiveHandler interactiveHandler;
  private string[] allowedMethods;
  private bool bannerSent;
  private string serviceName;
  private IUserSession user;
  private string userName;
  private string bannerText;
  private readonly ServerTransport session;
  private readonly IAuthenticator authenticator;
  private int remainingAttempts;
  private readonly SspiContext settings;

  public ServerAuthentication(ServerTransport owner, IServerConfiguration provider, SspiContext options)
  : base()
  {
    session = owner;
    authenticator = provider.CreateAuthenticator(owner);
    settings = options;
    remainingAttempts = owner.MaxAuthenticationAttempts;
    // A zero or negative limit from the transport is replaced by a cap of 32767 attempts.
    if (remainingAttempts <= 0) {
      remainingAttempts = 32767;
    }
    if (authenticator == null) {
      throw new SshServerKeyExchangeException(true, DisconnectReason.ByApplication, "Authentication is not possible.");
    }
  }

  public void SetBanner(string banner)
  {
    if (banner != null) {
      // Carriage returns are removed and the text is trimmed, then one newline is appended: "
      // Welcome\r\n " becomes "Welcome\n". Null, empty or blank text clears the banner.
      banner = banner.Replace("\r", "").Trim();
    }
    if (string.IsNullOrEmpty(banner)) {
      bannerText = null;
      return;
    }
    bannerText = banner + "\n";
  }

  private void CountFailure()
  {
    // With a limit of 3, the first two failures each send a failure message and the third throws
    // without sending one.
    remainingAttempts--;
    if (remainingAttempts <= 0) {
      throw new SshServerKeyExchangeException(true, true, DisconnectReason.ByApplication, "Too many authentication attempts.");
    }
    SendFailure();
  }

  public override bool HandlePacket(SshMessageType packetType, SshDataBuffer packet)
  {
    UserAuthRequestPacket request;
    if (packetType != SshMessageType.UserAuthRequest) {
      // Info responses are accepted only while a keyboard-interactive handler is set; any other
      // message type is a protocol error.
      if (packetType == SshMessageType.UserAuthInfoResponse && interactiveHandler != null) {
        InfoResponsePacket response = new InfoResponsePacket(packet);
        return HandleInfoResponse(response);
      }
      throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet.");
    }
    request = new UserAuthRequestPacket(packet);
    return HandleRequest(request);
  }

  public override SshService CreateService()
  {
    return session.CreateService(serviceName, user);
  }

  private void SendFailure()
  {
    session.SendPacket(new UserAuthFailurePacket(false, allowedMethods));
  }

  private void SendInfoRequest()
  {
    string name;
    string instruction;
    string[] prompts;
    bool[] echoes;
    interactiveHandler.GetPrompts(out name, out instruction, out prompts, out echoes);
    session.SendPacket(new InfoRequestPacket(name, instruction, prompts, echoes));
  }

  public override string Name {
    get {
      return userName;
    }
  }

  private class PasswordPromptHandler : IKeyboardInteractiveHandler
  {
    private readonly string serviceName;
    private IUserSession user;
    private bool prompted;
    private readonly IAuthenticator authenticator;
    private readonly EndPoint remoteEndPoint;
    private readonly string userName;

    public PasswordPromptHandler(IAuthenticator passwordAuthenticator, string name, string service, EndPoint endPoint)
    : base()
    {
      authenticator = passwordAuthenticator;
      userName = name;
      serviceName = service;
      remoteEndPoint = endPoint;
    }

    IUserSession IKeyboardInteractiveHandler.GetUserSession()
    {
      return user;
    }

    /// <summary>
    /// Only the first call yields a prompt: a single non-echoed "Password: " with empty name and
    /// instruction. Later calls return nulls for every output.
    /// </summary>
    void IKeyboardInteractiveHandler.GetPrompts(out string name, out string instruction, out string[] prompts, out bool[] echoes)
    {
      if (prompted) {
        name = null;
        instruction = null;
        prompts = null;
        echoes = null;
        return;
      }
      prompted = true;
      name = "";
      instruction = "";
      prompts = new string[1] {
        "Password: "
      };
      bool[] echoFlags = new bool[1] {
        false
      };
      echoes = echoFlags;
    }

    bool IKeyboardInteractiveHandler.SubmitResponses(string[] responses)
    {
      // Accepts exactly one response, and only until a user has been authenticated. A non-null
      // result from the password check is kept and reported as success.
      if (responses.Length == 1 && user == null) {
        string password = responses[0];
        user = authenticator.AuthenticatePassword(serviceName, userName, remoteEndPoint, password);
        return user != null;
      }
      return false;
    }

    void IKeyboardInteractiveHandler.Abort()
    {
      user = null;
    }
  }
}
