/*
 * Runs client-side authentication as a state machine that is fed one incoming packet at a time
 * through c_6de2bede. c_8db453d8 starts it by requesting the "ssh-userauth" service. Once that
 * service is accepted, a first request carrying only the user and service names goes out. Each
 * failure reply lists the methods the server still allows, and HandleFailure answers with the next
 * untried method in a fixed order, or throws when none is left. The sent and failed flags persist
 * across calls, and they are what keeps any method from being tried twice.
 */
using ComponentPro;

using System;

using ComponentPro.Net;

using System.Security.Cryptography;

internal class ClientAuthenticator : c_ca
{
    /// <summary>
    /// Set once a password request has gone out. It blocks a second password attempt and helps pick
    /// the final error message.
    /// </summary>
    private bool passwordSent;

    private bool keyboardInteractiveSent;

    private readonly string serviceName;

    /// <summary>
    /// Set by the first failure reply that arrives after keyboard-interactive was sent, which rules
    /// that method out from then on.
    /// </summary>
    private bool keyboardInteractiveFailed;

    private bool failureExpected;

    /// <summary>
    /// Fetched from the credentials in HandleFailure and kept here so that the prompt handler in
    /// c_6de2bede can answer with it later.
    /// </summary>
    private string password;

    private bool publicKeySent;

    private bool serviceAccepted;

    private readonly c_he session;

    private readonly c_cj credentials;

    private readonly string userName;

    public ClientAuthenticator(c_he session, string serviceName, c_cj credentials) : base()
    {
        this.session = session;
        this.serviceName = serviceName;
        this.credentials = credentials;
        this.userName = this.credentials.get_SeldaniaString();
    }

    public override bool c_6de2bede(c_cr packetType, c_dq reader)
    {
        // A service accept is valid only once; a second one is treated as a protocol error.
        if (packetType == c_cr.f)
        {
            if (this.serviceAccepted)
            {
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
            }

            ServiceAcceptPacket accept = new ServiceAcceptPacket(reader);
            // The name must be exactly "ssh-userauth"; anything else ends the attempt.
            if (accept.ServiceName != "ssh-userauth")
            {
                throw new c_cu(true, c_cs.b, "Service not available.");
            }

            this.serviceAccepted = true;
            // The reply to this credential-less request lists the allowed methods, and that list
            // is what lets HandleFailure choose the first real attempt.
            c_fn noneRequest = new c_fn(this.userName, this.serviceName);
            this.session.c_1623a361(noneRequest);
            return true;
        }

        switch (packetType)
        {
            case c_cr.z:
                return this.HandleFailure(reader);

            case c_cr.ba:
                // Returning false marks success for the caller; every other handled case returns
                // true or throws.
                return false;

            case c_cr.bb:
                UserAuthBannerPacket banner = new UserAuthBannerPacket(reader);
                this.session.c_9e1eb3a8(banner.Message);
                return true;

            // UserAuthBannerPacket declares type bc; here a packet of that type is always parsed
            // as a prompt request.
            case c_cr.bc:
                c_fl infoRequest = new c_fl(reader);
                UserAuthInfoResponsePacket response;
                // A prompt round with zero prompts is answered with an empty response list.
                if (infoRequest.get_SeldaniaString__().Length == 0)
                {
                    response = new UserAuthInfoResponsePacket(new string[0]);
                }
                else
                {
                    // Only a single prompt is supported. Its text must contain "assword:", which
                    // matches both "Password:" and "password:", and its flag must be false. Any
                    // other shape fails authentication.
                    if (infoRequest.get_SeldaniaString__().Length != 1 || infoRequest.get_SeldaniaString__()[0].IndexOf("assword:") < 0 || infoRequest.get_SeldaniaBoolean__()[0])
                    {
                        throw new c_cu(true, c_cs.k, "Authentication failed, unsupported keyboard-interactive structure.");
                    }

                    // Answers the prompt with the password stored during the keyboard-interactive
                    // branch of HandleFailure.
                    response = new PasswordInfoResponsePacket(this.password);
                }

                this.session.c_1623a361(response);
                return true;

            default:
                throw new c_cu(true, c_cs.b, "Unexpected packet received.");
        }
    }

    private bool HandleFailure(c_dq reader)
    {
        // This flag is recorded before the reply is parsed, so the keyboard-interactive branch
        // below will not retry that method.
        if (this.keyboardInteractiveSent)
        {
            this.keyboardInteractiveFailed = true;
        }

        UserAuthFailurePacket failure = new UserAuthFailurePacket(reader);
        if (this.failureExpected && !failure.PartialSuccess)
        {
            throw new c_cu(true, c_cs.m, "Authentication failed, invalid credentials.");
        }

        // Method names are matched exactly against the server's list.
        bool publicKeyAllowed = System.Array.IndexOf(failure.AuthenticationMethods, "publickey") >= 0;
        bool passwordAllowed = System.Array.IndexOf(failure.AuthenticationMethods, "password") >= 0;
        bool keyboardInteractiveAllowed = System.Array.IndexOf(failure.AuthenticationMethods, "keyboard-interactive") >= 0;

        // The order of preference is public key, then password, then keyboard-interactive. Each
        // branch returns after sending one request, so one failure reply triggers at most one new
        // attempt.
        if (!this.publicKeySent && publicKeyAllowed)
        {
            ComponentPro.Net.SecureShellPrivateKey privateKey = this.credentials.c_eb86247d();
            // With no key configured, control falls through to the password branch.
            if (privateKey != null)
            {
                string keyAlgorithm = privateKey.KeyAlgorithmId;
                byte[] publicKey = privateKey.GetPublicKey();
                // The signed block holds the session bytes, the byte 50, user, service,
                // "publickey", true, the algorithm and the public key, in that order. The request
                // built below repeats the user, service, algorithm and key, so both must change
                // together.
                c_dq signedData = new c_dq();
                signedData.c_daf67898(this.session.get_SeldaniaByte__());
                signedData.c_22057165(50);
                signedData.c_759a07c9(this.userName);
                signedData.c_759a07c9(this.serviceName);
                signedData.c_759a07c9("publickey");
                signedData.c_759a07c9(true);
                signedData.c_759a07c9(keyAlgorithm);
                signedData.c_daf67898(publicKey);
                byte[] signature = privateKey.c_2e12aab4(signedData.c_8a13c405(), keyAlgorithm, false);
                c_fn publicKeyRequest = new c_fn(this.userName, this.serviceName, keyAlgorithm, publicKey, signature);
                this.session.c_1623a361(publicKeyRequest);
                this.publicKeySent = true;
                return true;
            }
        }

        if (!this.passwordSent && passwordAllowed)
        {
            this.password = this.credentials.c_cc4ade4c();
            // A null password skips this method.
            if (this.password != null)
            {
                c_fn passwordRequest = new c_fn(this.userName, this.serviceName, this.password);
                this.session.c_1623a361(passwordRequest);
                this.passwordSent = true;
                return true;
            }
        }

        // Keyboard-interactive reuses the credential password; the request itself carries an empty
        // string array.
        if (!this.keyboardInteractiveFailed && keyboardInteractiveAllowed)
        {
            this.password = this.credentials.c_cc4ade4c();
            if (this.password != null)
            {
                c_fn keyboardInteractiveRequest = new c_fn(this.userName, this.serviceName, new string[0]);
                this.session.c_1623a361(keyboardInteractiveRequest);
                this.keyboardInteractiveSent = true;
                return true;
            }
        }

        // No attempt could be sent, so these checks pick the most specific message. Example: the
        // password was already sent and public key is allowed but was never sent because no key is
        // configured; that case yields the "in addition to password" message.
        if (this.passwordSent && !this.publicKeySent && publicKeyAllowed)
        {
            throw new c_cu(true, c_cs.m, "Authentication failed, public key authentication is required in addition to password.");
        }

        if (this.publicKeySent && !this.passwordSent && passwordAllowed)
        {
            throw new c_cu(true, c_cs.m, "Authentication failed, password authentication is required in addition to public key.");
        }

        // Reached when password is allowed but the credentials returned null.
        if (passwordAllowed && !this.passwordSent)
        {
            throw new c_cu(true, c_cs.m, "Authentication failed, password is required.");
        }

        if (publicKeyAllowed && !this.publicKeySent)
        {
            throw new c_cu(true, c_cs.m, "Authentication failed, public key is required.");
        }

        // Covers a method list that holds none of the three known methods, or one whose known
        // methods have all been used.
        throw new c_cu(true, c_cs.m, "Authentication failed, none of the announced authentication methods is supported.");
    }

    public override c_bz c_91993f62()
    {
        return this.session.c_1932d1df(this.serviceName);
    }

    public override void c_8db453d8()
    {
        // Starts the exchange; the service accept branch at the top of c_6de2bede handles the
        // reply.
        ServiceRequestPacket request = new ServiceRequestPacket("ssh-userauth");
        this.session.c_1623a361(request);
    }
}
