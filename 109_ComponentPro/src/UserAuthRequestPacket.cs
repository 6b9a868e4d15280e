/*
 * Models an authentication request as a user name, a service name and a method name, followed by
 * method-specific fields. Parsing reads those extra fields for password, publickey and
 * gssapi-keyex, while one constructor per method fills in the matching fields for sending.
 * WritePayload branches on the method name again, so the fields a constructor sets must match the
 * branch that writes them. Any method name that WritePayload does not recognise, none included, is
 * written as the bare string "none".
 */
using System;

/// <summary>
/// User Authentication Request packet.
/// </summary>
internal class UserAuthRequestPacket : Packet
{
    private byte[] signature;
    private string methodName;
    private string newPassword;
    private byte[] oid;
    private string userName;
    private string serviceName;
    private string publicKeyAlgorithm;
    private byte[] publicKey;
    private string password;
    private string[] responses;

    /// <summary>
    /// Constructs a new UserAuthRequest object from queued data.
    /// </summary>
    /// <param name="data">The data to construct the object from.</param>
    public UserAuthRequestPacket(SshDataBuffer data) : base(SshMessageType.UserAuthRequest)
    {
        try
        {
            userName = data.ReadString();
            serviceName = data.ReadString();
            methodName = data.ReadString();
            string method = this.methodName;
            // Method none, and any method not listed below (keyboard-interactive included), reads
            // no further fields and leaves the method-specific fields null.
            if (method != null)
            {
                if (!(method == "none"))
                {
                    if (!(method == "password"))
                    {
                        if (!(method == "publickey"))
                        {
                            if (method == "gssapi-keyex")
                            {
                                oid = data.ReadBinary();
                            }
                        }
                        else
                        {
                            // The leading flag decides whether a signature blob follows the public
                            // key. Without it, only the algorithm and key are read and signature
                            // stays null.
                            bool hasSignature = data.ReadBoolean();
                            publicKeyAlgorithm = data.ReadString();
                            publicKey = data.ReadBinary();
                            if (hasSignature)
                            {
                                signature = data.ReadBinary();
                            }
                        }
                    }
                    else
                    {
                        // When the flag is set, a second string follows the current password and
                        // is stored as the new password.
                        bool passwordChanged = data.ReadBoolean();
                        password = data.ReadString();
                        if (passwordChanged)
                        {
                            newPassword = data.ReadString();
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            throw new SshServerKeyExchangeException(false, DisconnectReason.ProtocolError, "Error while parsing packet.", exception);
        }
    }

    public UserAuthRequestPacket(string username, string servicename) : base(SshMessageType.UserAuthRequest)
    {
        userName = username;
        serviceName = servicename;
        methodName = "none";
    }

    public UserAuthRequestPacket(string username, string servicename, string _password) : base(SshMessageType.UserAuthRequest)
    {
        userName = username;
        serviceName = servicename;
        methodName = "password";
        password = _password;
    }

    public UserAuthRequestPacket(string username, string servicename, byte[] _oid) : base(SshMessageType.UserAuthRequest)
    {
        userName = username;
        serviceName = servicename;
        methodName = "gssapi-keyex";
        oid = _oid;
    }

    /// <summary>
    /// Keyboard-interactive requests keep the responses array, which WritePayload sends as a name
    /// list.
    /// </summary>
    public UserAuthRequestPacket(string username, string servicename, string[] _responses) : base(SshMessageType.UserAuthRequest)
    {
        userName = username;
        serviceName = servicename;
        methodName = "keyboard-interactive";
        responses = _responses;
    }

    public UserAuthRequestPacket(string username, string servicename, string algorithm, byte[] certificate, byte[] _signature) : base(SshMessageType.UserAuthRequest)
    {
        userName = username;
        serviceName = servicename;
        methodName = "publickey";
        publicKeyAlgorithm = algorithm;
        publicKey = certificate;
        signature = _signature;
    }


    protected override void WritePayload(SshDataBuffer data)
    {
        data.Write(userName);
        data.Write(serviceName);
        string method;
        // A null method name skips every branch and falls through to the final write of "none".
        if ((method = methodName) != null)
        {
            if (!(method == "password"))
            {
                if (!(method == "publickey"))
                {
                    if (method == "keyboard-interactive")
                    {
                        data.Write(methodName);
                        // An empty string goes between the method name and the responses, which
                        // are written with WriteNameList.
                        data.Write("");
                        data.WriteNameList(responses);
                        return;
                    }
                    if (method == "gssapi-keyex")
                    {
                        data.Write(methodName);
                        data.WriteBinary(oid);
                        return;
                    }
                }
                else
                {
                    data.Write(methodName);
                    // The flag depends on whether a signature was supplied. A publickey request
                    // built with a null signature writes false and ends after the key blob.
                    data.Write(signature != null);
                    data.Write(publicKeyAlgorithm);
                    data.WriteBinary(publicKey);
                    if (signature != null)
                    {
                        data.WriteBinary(signature);
                        return;
                    }
                    return;
                }
            }
            else
            {
                data.Write(methodName);
                // No constructor sets newPassword, so this flag is true only for a request parsed
                // with a new password. For example, a parsed request with password "a" and new
                // password "b" writes true, "a", "b".
                data.Write(newPassword != null);
                data.Write(password);
                if (newPassword != null)
                {
                    data.Write(newPassword);
                    return;
                }
                return;
            }
        }
        // Reached for a null method, for "none", and for any other name not matched above, such as
        // one set through parsing. The stored method name is not written in that case.
        data.Write("none");
    }

    public byte[] PublicKey { get { return publicKey; } }
    public byte[] Signature { get { return signature; } }
    public byte[] Oid { get { return oid; } }
    public string UserName { get { return userName; } }

    public string ServiceName { get { return serviceName; } }

    public string MethodName { get { return methodName; } }

    public string Password { get { return password; } }

    public string NewPassword { get { return newPassword; } }

    public string PublicKeyAlgorithm { get { return publicKeyAlgorithm; } }
}
