/*
 * Runs the client side of SSH user authentication as a state machine driven by the server's
 * replies, with Handle called once per incoming packet. A service-accept reply for "ssh-userauth"
 * triggers the first request. Each failure reply lists the methods the server will accept, and the
 * client tries public key, then password, then keyboard-interactive, each at most once, tracked by
 * the tried flags. When nothing is left to try, it throws an exception naming the likely missing
 * credential. Handle returns true while the exchange continues and false on success.
 */
using System;
using ComponentPro.Net;

namespace ComponentPro.Net.Secure.Ssh.Internal
{
  /// <summary>
  /// Implements SSH2 authentication channel on the client side.
  /// </summary>
  internal class AuthClientSubsystem : AuthSubsystemBase
  {
		/// <summary>
		/// Constructs an authentication subsystem instance for the client side.
		/// </summary>
    public AuthClientSubsystem(SshClient client, string serviceName, ClientAuthentication authMethods)
    {
      this.client = client;
      this.serviceName = serviceName;
      this.authMethods = authMethods;
      // The user name is read from authMethods once here, so every request in this exchange uses
      // the same name.
      userName = authMethods.UserName;
    }

    /// <summary>
    /// Returns true when the packet was consumed and authentication goes on, false on
    /// SSH_MSG_USERAUTH_SUCCESS; any packet type not handled below, or a repeated service accept,
    /// ends in the "Unexpected packet received" exception.
    /// </summary>
    public override bool Handle(PacketType commandType, Packet buffer)
    {
      switch(commandType) {
				case PacketType.SSH_MSG_USERAUTH_FAILURE: {
			    // A failure that arrives after a keyboard-interactive request is the answer to
			    // that attempt, so keyboard-interactive is marked as used and not offered again.
			    if (keyboardRequested) {
				    triedKeyboard = true;
			    }
					UserAuthFailureMessage packet = new UserAuthFailureMessage(buffer);
					if (partialAuthSucceeded && !packet.PartialSuccess) {
						throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, invalid credentials.");
					}
			    // These flags record which methods the server lists as still acceptable in this
			    // failure reply, not which ones the client has attempted; the tried* fields hold
			    // the attempts.
			    bool keysTried = Array.IndexOf(packet.AuthMethods, "publickey") >= 0;
					bool passwordTried = Array.IndexOf(packet.AuthMethods, "password") >= 0;
					bool keyboardTried = Array.IndexOf(packet.AuthMethods, "keyboard-interactive") >= 0;
					// Public key goes first; if GetPrivateKey returns null, control falls through
					// to the password branch within the same failure reply.
					if (!triedPublicKey && keysTried) {
						SecureShellPrivateKey privateKey = authMethods.GetPrivateKey();
				    if (privateKey != null) {
							string keyAlgorithmId = privateKey.KeyAlgorithmId;
							byte[] publicKey = privateKey.GetPublicKey();
							// sign: string session identifier || ...
						  Packet signature = new Packet();
						  // The signed data is the session identifier, the request type byte,
						  // user, service, method name, a true flag marking a signed request, the
						  // key algorithm and the public key blob, in that order; the server
						  // rebuilds the same bytes to verify, so a change to this order makes
						  // every signature fail.
						  signature.AddBinaryString(client.SessionId);
					    signature.Add((byte) PacketType.SSH_MSG_USERAUTH_REQUEST);
					    signature.Add(userName);
					    signature.Add(serviceName);
					    signature.Add("publickey");
					    signature.Add(true);
					    signature.Add(keyAlgorithmId);
					    signature.AddBinaryString(publicKey);
						  byte[] signatureBytes = privateKey.Sign(signature.ToPlainArray(), keyAlgorithmId, false);
							// Initiate authentication
						  UserAuthRequestMessage handshakePacket = new UserAuthRequestMessage(userName, serviceName, keyAlgorithmId, publicKey, signatureBytes);
						  client.Send(handshakePacket);
						  triedPublicKey = true;
					    return true;
				    }
					}
					// The password is kept in the field so a later keyboard-interactive prompt can
					// reuse it; a null from GetPasswordOrResponse skips to the next method.
					if (!triedPassword && passwordTried) {
						// Get password
					  password = authMethods.GetPasswordOrResponse();
				    if (password != null) {
							// Initiate authentication
						  UserAuthRequestMessage handshakePacket = new UserAuthRequestMessage(userName, serviceName, password);
						  client.Send(handshakePacket);
						  triedPassword = true;
					    return true;
				    }
					}
						// Keyboard-interactive fetches the secret now but only sends a request
						// with an empty submethod list; the secret is sent later, in reply to
						// SSH_MSG_USERAUTH_INFO_REQUEST.
						if (!triedKeyboard && keyboardTried) {
							// Get password
						  password = authMethods.GetPasswordOrResponse();
						  if (password != null) {
							  // Initiate authentication
						    UserAuthRequestMessage handshakePacket = new UserAuthRequestMessage(userName, serviceName, new string[0]);
						    client.Send(handshakePacket);
						    keyboardRequested = true;
						    return true;
						  }
						}
						// The checks run in this order so the most specific message wins: for
						// example, after a password attempt, a reply that still lists "publickey"
						// with no key tried reports that a key is needed in addition to the
						// password.
						if (triedPassword && !triedPublicKey && keysTried) {
							throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, public key authentication is required in addition to password.");
						}
						if (triedPublicKey && !triedPassword && passwordTried) {
							throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, password authentication is required in addition to public key.");
						}
						if (passwordTried && !triedPassword) {
							throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, password is required.");
						}
						if (keysTried && !triedPublicKey) {
							throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, public key is required.");
						}
						throw new SecureSessionException(true, SecureSessionExceptionState.AuthenticationFailed, "Authentication failed, none of the announced authentication methods is supported.");
			    }
		    case PacketType.SSH_MSG_USERAUTH_SUCCESS:
			    return false;
		    // Banner text is passed to the client as a notice and does not change the
		    // authentication state.
		    case PacketType.SSH_MSG_USERAUTH_WARNING: {
					UserAuthBannerMessage message = new UserAuthBannerMessage(buffer);
					client.OnNoticeReceived(message.Message);
			      return true;
		    }
		    case PacketType.SSH_MSG_USERAUTH_INFO_REQUEST: {
					UserAuthInfoRequestMessage request = new UserAuthInfoRequestMessage(buffer);
					UserAuthInfoResponseMessage response;
		        // Zero prompts get an empty answer; exactly one hidden (non-echoed) prompt
		        // containing "assword:" (matching both "Password:" and "password:") gets the
		        // stored password; anything else aborts.
		        if (request.Prompts.Length == 0) {
			        response = new UserAuthInfoResponseMessage(new string[0]);
		        } else if (request.Prompts.Length == 1 && request.Prompts[0].IndexOf("assword:") >= 0 && !request.Echo[0]) {
							// Interactive reply with password
			        response = new PasswordInfoResponseMessage(password);
		        } else {
			        throw new SecureSessionException(true, SecureSessionExceptionState.OperationFailure, "Authentication failed, unsupported keyboard-interactive structure.");
						}
						client.Send(response);
			      return true;
		    }
		    case PacketType.SSH_MSG_SERVICE_ACCEPT: {
					// Only the first service accept starts authentication; a second one breaks out
					// of the switch and reaches the unexpected-packet exception below.
					if (!authenticationStarted) {
						ServiceAcceptMessage message = new ServiceAcceptMessage(buffer);
						if (message.ServiceName != "ssh-userauth") {
							throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Service not available.");
						}
						authenticationStarted = true;
						UserAuthRequestMessage handshakePacket = new UserAuthRequestMessage(userName, serviceName);
						client.Send(handshakePacket);
						return true;
					}
			    break;
				}
      }
      throw new SecureSessionException(true, SecureSessionExceptionState.Error, "Unexpected packet received.");
    }

  	public override SshService CreateSessionChannel()
    {
      return client.CreateSession(serviceName);
    }

		/// <summary>
		/// Sends the "ssh-userauth" service request; the SSH_MSG_SERVICE_ACCEPT it draws is what
		/// Handle waits for to send the first authentication request.
		/// </summary>
		public override void Stop() {
			ServiceRequestMessage ph = new ServiceRequestMessage("ssh-userauth");
			client.Send(ph);
		}

	  private readonly ClientAuthentication authMethods;

    private bool authenticationStarted;

    private bool partialAuthSucceeded;

    private readonly string serviceName;

    private bool triedKeyboard;

    private bool triedPassword;

    private bool triedPublicKey;

    private string password;

    private bool keyboardRequested;

	  private readonly SshClient client;

	  private readonly string userName;
  }
}
