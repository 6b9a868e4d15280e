/*
 * Builds, serializes and parses the SSH key-exchange messages and the user-auth banner message. A
 * KexInitMessage is made either from local configuration, where each offered list is filtered by
 * enabled flags and by the peer's identification string, or by parsing a received packet. The
 * Negotiate methods are then called on one instance with the other as argument. Each picks the
 * first name in the argument's list that this instance also lists, and maps it to the objects the
 * transport uses. The DH and group-exchange classes carry raw byte values, and subclasses reuse
 * base parsing and writing by changing only the message type byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ComponentPro.Security;

namespace ComponentPro.Net
{
  class KexInitMessage : SshMessage
  {
    /// <summary>
    /// Sixteen bytes, filled from SecureRandom when built locally or read as a fixed-length field
    /// when parsed.
    /// </summary>
    byte[] cookie;
    string[] kexAlgorithms;
    string[] hostKeyAlgorithms;
    string[] encryptionAlgorithmsClientToServer;
    string[] encryptionAlgorithmsServerToClient;
    string[] macAlgorithmsClientToServer;
    string[] macAlgorithmsServerToClient;
    string[] compressionAlgorithmsClientToServer;
    string[] compressionAlgorithmsServerToClient;
    string[] languagesClientToServer;
    string[] languagesServerToClient;
    bool firstKexPacketFollows;

    internal bool FirstKexPacketFollows
    {
      get
      {
        return this.firstKexPacketFollows;
      }
    }

    /// <summary>
    /// Reports whether both sides put the same key-exchange and host-key algorithm first; an empty
    /// list on either side counts as a wrong guess. Callers can use this together with
    /// FirstKexPacketFollows.
    /// </summary>
    internal bool IsGuessCorrect(KexInitMessage other)
    {
      if (this.kexAlgorithms.Length == 0 || other.kexAlgorithms.Length == 0) return (false);
      if (this.hostKeyAlgorithms.Length == 0 || other.hostKeyAlgorithms.Length == 0) return (false);
      if (this.kexAlgorithms[0] != other.kexAlgorithms[0]) return (false);
      if (this.hostKeyAlgorithms[0] != other.hostKeyAlgorithms[0]) return (false);

      return (true);
    }

    /// <summary>
    /// Walks preferred in order and, for each name, scans supported, so the preferred list's order
    /// decides. For example, preferred [b, a] against supported [a, b] gives b. It returns null
    /// when there is no common name or when preferred is empty.
    /// </summary>
    static string FindMatch(string[] preferred, string[] supported)
    {
      for (int i = 0; i < preferred.Length; i++)
      {
        for (int j = 0; j < supported.Length; j++)
        {
          if (preferred[i] == supported[j]) return (supported[j]);
        }
      }

      return (null);
    }

    /// <summary>
    /// The other message's lists set the order of preference. No common name sets both outputs to
    /// None and returns null. An unsupported host-key name throws. An unknown key-exchange name
    /// returns null with a null hash.
    /// </summary>
    internal KeyExchangeMethod NegotiateKeyExchange(KexInitMessage other, out SecureShellKeyExchangeAlgorithm keyExchangeAlgorithm, out SecureShellHostKeyAlgorithm hostKeyAlgorithm, out HashProvider hash)
    {
      string kexName = FindMatch(other.kexAlgorithms, this.kexAlgorithms);
      string hostKeyName = FindMatch(other.hostKeyAlgorithms, this.hostKeyAlgorithms);
      // This check must come before the switches, because a null name would otherwise reach the
      // host-key default and throw instead of returning null.
      if (kexName == null || hostKeyName == null)
      {
        keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.None;
        hostKeyAlgorithm = SecureShellHostKeyAlgorithm.None;
        hash = null;
        return (null);
      }
      switch (hostKeyName)
      {
        case "ssh-rsa":
          hostKeyAlgorithm = SecureShellHostKeyAlgorithm.RSA;
          break;
        case "ssh-dss":
          hostKeyAlgorithm = SecureShellHostKeyAlgorithm.DSS;
          break;
        default:
          throw (new System.NotSupportedException());
      }

      // SHA-1 is the default, and only the sha256 group-exchange name changes it. The group stays
      // 0 for both group-exchange names, and that 0 picks GroupExchangeMethod below. For example,
      // "diffie-hellman-group14-sha1" sets group 14 and returns a FixedGroupMethod.
      HashType hashType = HashType.Sha1;
      int group = 0;
      switch (kexName)
      {
        case "diffie-hellman-group1-sha1":
          keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1;
          group = 2;
          break;
        case "diffie-hellman-group14-sha1":
          keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1;
          group = 14;
          break;
        case "diffie-hellman-group-exchange-sha1":
          keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1;
          break;
        case "diffie-hellman-group-exchange-sha256":
          keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256;
          hashType = HashType.Sha256;
          break;
        default:
          keyExchangeAlgorithm = SecureShellKeyExchangeAlgorithm.None;
          hash = null;
          return (null);
      }

      // The hash is created and returned through the out parameter in both branches, but only
      // GroupExchangeMethod receives it.
      hash = new HashProviderFactory(hashType).Create();
      if (group == 0)
      {
        // group exchange
        return (new GroupExchangeMethod(hostKeyName, hash));
      }
      else
      {
        // one of the default groups
        return (new FixedGroupMethod(group, hostKeyName));
      }
    }

    /// <summary>
    /// FindMatch may return null here. A null name, or any name for which CipherInfo yields no
    /// Cipher, makes the method return null.
    /// </summary>
    internal CipherInfo NegotiateEncryptionClientToServer(KexInitMessage other)
    {
      string name = FindMatch(other.encryptionAlgorithmsClientToServer, this.encryptionAlgorithmsClientToServer);
      // The boolean is the only difference from the server-to-client version, which passes false.
      CipherInfo cipher = new CipherInfo(name, true);
      if (cipher.Cipher == null)
        return (null);
      return (cipher);
    }

    internal CipherInfo NegotiateEncryptionServerToClient(KexInitMessage other)
    {
      string name = FindMatch(other.encryptionAlgorithmsServerToClient, this.encryptionAlgorithmsServerToClient);
      CipherInfo cipher = new CipherInfo(name, false);
      if (cipher.Cipher == null)
        return (null);
      return (cipher);
    }

    internal MacInfo NegotiateMacClientToServer(KexInitMessage other)
    {
      // A null or unrecognized match gives a null MacInfo.
      string name = FindMatch(other.macAlgorithmsClientToServer, this.macAlgorithmsClientToServer);
      return (GetMac(name));
    }

    internal MacInfo NegotiateMacServerToClient(KexInitMessage other)
    {
      string name = FindMatch(other.macAlgorithmsServerToClient, this.macAlgorithmsServerToClient);
      return (GetMac(name));
    }

    internal string NegotiateCompressionClientToServer(KexInitMessage other)
    {
      string name = FindMatch(other.compressionAlgorithmsClientToServer, this.compressionAlgorithmsClientToServer);
      return (GetCompression(name));
    }

    internal string NegotiateCompressionServerToClient(KexInitMessage other)
    {
      string name = FindMatch(other.compressionAlgorithmsServerToClient, this.compressionAlgorithmsServerToClient);
      return (GetCompression(name));
    }

    /// <summary>
    /// Only the two zlib names pass through. "none", a null match and any other name all give null,
    /// so a null result does not show whether negotiation failed.
    /// </summary>
    static string GetCompression(string name)
    {
      switch (name)
      {
        case "zlib":
        case "zlib@openssh.com":
          return (name);
      }
      return (null);
    }

    /// <summary>
    /// The fourth argument is the hash's full digest length (16 for MD5, 20 for SHA-1). The fifth
    /// equals it except for the -96 names, which use 12.
    /// </summary>
    static MacInfo GetMac(string name)
    {
      switch (name)
      {
        case "hmac-md5":
          return new MacInfo(name, HashType.Md5, SecureShellMacAlgorithm.MD5, 16, 16);
        case "hmac-md5-96":
          return new MacInfo(name, HashType.Md5, SecureShellMacAlgorithm.MD5, 16, 12);
        case "hmac-sha1":
          return new MacInfo(name, HashType.Sha1, SecureShellMacAlgorithm.SHA1, 20, 20);
        case "hmac-sha1-96":
          return new MacInfo(name, HashType.Sha1, SecureShellMacAlgorithm.SHA1, 20, 12);
      }
      return (null);
    }

    /// <summary>
    /// The field order must match the parsing constructor below, since both follow the same KEXINIT
    /// layout.
    /// </summary>
    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.KexInit);
      SshMessage.Write(writer, cookie, true);
      SshMessage.Write(writer, kexAlgorithms);
      SshMessage.Write(writer, hostKeyAlgorithms);
      SshMessage.Write(writer, encryptionAlgorithmsClientToServer);
      SshMessage.Write(writer, encryptionAlgorithmsServerToClient);
      SshMessage.Write(writer, macAlgorithmsClientToServer);
      SshMessage.Write(writer, macAlgorithmsServerToClient);
      SshMessage.Write(writer, compressionAlgorithmsClientToServer);
      SshMessage.Write(writer, compressionAlgorithmsServerToClient);
      SshMessage.Write(writer, languagesClientToServer);
      SshMessage.Write(writer, languagesServerToClient);
      SshMessage.Write(writer, firstKexPacketFollows);
      // This is the reserved uint32 that the parsing constructor reads and discards.
      SshMessage.Write(writer, (uint)0);
    }

    /// <summary>
    /// Keeps every name whose paired flag value shares a bit with enabled. It uses names' own order
    /// when order is null, otherwise the order given. Example: names [a, b], values [X, Y], order
    /// [b, c, b, a] and enabled X|Y give [b, a]. The unknown c is skipped and the repeated b is
    /// dropped.
    /// </summary>
    static string[] FilterAlgorithms(Enum enabled, string[] names, Enum[] values, string[] order)
    {
      // names and values are paired by index, so unequal lengths would misalign them.
      if (names.Length != values.Length) throw new ArgumentException(string.Format("Array length mismatch ({0}).", string.Join(",", names)));
      if (order == null) order = names;

      List<string> result = new List<string>();
      for (int i = 0; i < order.Length; i++)
      {
        int index;
        // Reference equality tells whether order was replaced by names above. In that case the
        // index is the loop position and no lookup or duplicate check is needed.
        if (order == names) index = i;
        else
        {
          string name = order[i];
          index = Array.IndexOf(names, name);
          if (index < 0 || result.Contains(name)) continue;
        }
        // Both enum values are converted to Int64 so that flags of any enum type can be compared
        // with a bitwise AND.
        if ((Convert.ToInt64(values[index], System.Globalization.CultureInfo.InvariantCulture) & Convert.ToInt64(enabled, System.Globalization.CultureInfo.InvariantCulture)) != 0)
        {
          result.Add(names[index]);
        }
      }
      return (result.ToArray());
    }

    /// <summary>
    /// Builds the locally offered lists from config. serverIdentification only adjusts what is
    /// offered, and the same lists are used for both directions.
    /// </summary>
    internal KexInitMessage(SecureShellConfig config, string serverIdentification)
    {
      cookie = new byte[16];
      SecureRandom.NextBytes(cookie, 0, cookie.Length);

      SecureShellKeyExchangeAlgorithm keyExchangeAlgorithms = config.KeyExchangeAlgorithms;
      SecureShellEncryptionAlgorithm encryptionAlgorithms = config.EncryptionAlgorithms;
      string[] encryptionOrder = config.GetEncryptionAlgorithms();

      // If removing this algorithm leaves no key-exchange algorithm enabled, the flag is put back,
      // so the list is not left empty by this rule alone.
      if (serverIdentification.IndexOf("VShell") >= 0)
      {
        // VShell has broken KeyExchange implementation so avoid DiffieHellmanGroupExchangeSHA1.
        keyExchangeAlgorithms &= ~SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1;
        if (keyExchangeAlgorithms == SecureShellKeyExchangeAlgorithm.None)
          keyExchangeAlgorithms = SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1;
      }

      // These two flags pick which of the four encryption name tables below is filtered.
      bool cbcEnabled = !((config.EncryptionModes & SecureShellEncryptionMode.CBC) == 0);
      bool ctrEnabled = !((config.EncryptionModes & SecureShellEncryptionMode.CTR) == 0);
      // Only CTR is turned off here; CBC and arcfour stay available for this identification.
      if (ctrEnabled && serverIdentification.IndexOf("OpenSSH_4") >= 0)
      {
        // Checks OpenSSH version
        // this ciphers are not supported by OpenSSH 4
        ctrEnabled = false;
      }

      // The sha256 group-exchange name is offered only when a SHA256 hash algorithm can be
      // created. The instance is only probed and is disposed at once.
      using (HashAlgorithm sha256 = CryptoHelper.CreateFromName("SHA256") as HashAlgorithm)
      {
        if (sha256 == null)
        {
          kexAlgorithms = FilterAlgorithms(keyExchangeAlgorithms, new string[] {
            "diffie-hellman-group-exchange-sha1",
            "diffie-hellman-group14-sha1",
            "diffie-hellman-group1-sha1" }, new Enum[] {
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1,
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1,
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1 }, null);
        }
        else
        {
          kexAlgorithms = FilterAlgorithms(keyExchangeAlgorithms, new string[] {
            "diffie-hellman-group-exchange-sha256",
            "diffie-hellman-group-exchange-sha1",
            "diffie-hellman-group14-sha1",
            "diffie-hellman-group1-sha1" }, new Enum[] {
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA256,
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroupExchangeSHA1,
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup14SHA1,
            SecureShellKeyExchangeAlgorithm.DiffieHellmanGroup1SHA1 }, null);
        }
      }

      // RSA is listed first only when it is the preferred host-key algorithm. Any other
      // preference, including None, puts DSS first. Both are still filtered by
      // config.HostKeyAlgorithms.
      if (config.PreferredHostKeyAlgorithm != SecureShellHostKeyAlgorithm.RSA)
      {
        hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
          "ssh-dss",
          "ssh-rsa" }, new Enum[] {
          SecureShellHostKeyAlgorithm.DSS,
          SecureShellHostKeyAlgorithm.RSA }, null);
      }
      else
      {
        hostKeyAlgorithms = FilterAlgorithms(config.HostKeyAlgorithms, new string[] {
          "ssh-rsa",
          "ssh-dss" }, new Enum[] {
          SecureShellHostKeyAlgorithm.RSA,
          SecureShellHostKeyAlgorithm.DSS }, null);
      }

      if (!SecuritySettings.FipsAlgorithmsOnly)
      {
        // Several names share one enum flag, so enabling a family such as AES offers every name of
        // that family in the table. encryptionOrder, when not null, can reorder the names or leave
        // some out.
        if (ctrEnabled && cbcEnabled)
        {
          encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
            "aes256-ctr",
            "aes192-ctr",
            "aes128-ctr",
            "aes256-cbc",
            "aes192-cbc",
            "aes128-cbc",
            "3des-ctr",
            "3des-cbc",
            "twofish256-ctr",
            "twofish192-ctr",
            "twofish128-ctr",
            "twofish256-cbc",
            "twofish192-cbc",
            "twofish128-cbc",
            "twofish-cbc",
            "blowfish-ctr",
            "blowfish-cbc",
            "arcfour256",
            "arcfour128",
            "arcfour" }, new Enum[] {
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.TripleDES,
            SecureShellEncryptionAlgorithm.TripleDES,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Blowfish,
            SecureShellEncryptionAlgorithm.Blowfish,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4,}, encryptionOrder);
        }
        else if (cbcEnabled)
        {
          encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
            "aes256-cbc",
            "aes192-cbc",
            "aes128-cbc",
            "3des-cbc",
            "twofish256-cbc",
            "twofish192-cbc",
            "twofish128-cbc",
            "twofish-cbc",
            "blowfish-cbc",
            "arcfour256",
            "arcfour128",
            "arcfour" }, new Enum[] {
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.TripleDES,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Blowfish,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4 }, encryptionOrder);
        }
        else if (ctrEnabled)
        {
          encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
            "aes256-ctr",
            "aes192-ctr",
            "aes128-ctr",
            "3des-ctr",
            "twofish256-ctr",
            "twofish192-ctr",
            "twofish128-ctr",
            "blowfish-ctr",
            "arcfour256",
            "arcfour128",
            "arcfour" }, new Enum[] {
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.AES,
            SecureShellEncryptionAlgorithm.TripleDES,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Twofish,
            SecureShellEncryptionAlgorithm.Blowfish,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4 }, encryptionOrder);
        }
        else
        {
          encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
            "arcfour256",
            "arcfour128",
            "arcfour" }, new Enum[] {
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4,
            SecureShellEncryptionAlgorithm.RC4 }, encryptionOrder);
        }
      }
      else
      {
        // Under the FIPS-only setting, encryptionOrder is not used, and only CBC names for AES and
        // 3DES are offered. AES is offered only when the crypto provider reports support for it.
        if (cbcEnabled)
        {
          // FIPS 140-2 algorithms
          if (CryptoProvider.IsAlgorithmSupported(CryptoAlgorithm.Aes))
          {
            encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
              "aes256-cbc",
              "aes192-cbc",
              "aes128-cbc",
              "3des-cbc" }, new Enum[] {
              SecureShellEncryptionAlgorithm.AES,
              SecureShellEncryptionAlgorithm.AES,
              SecureShellEncryptionAlgorithm.AES,
              SecureShellEncryptionAlgorithm.TripleDES }, null);
          }
          else
          {
            encryptionAlgorithmsClientToServer = FilterAlgorithms(encryptionAlgorithms, new string[] {
              "3des-cbc" }, new Enum[] {
              SecureShellEncryptionAlgorithm.TripleDES }, null);
          }
        }
        else
        {
          // With CBC disabled under FIPS there is nothing to offer, so the list is empty and
          // NegotiateEncryption will find no match.
          encryptionAlgorithmsClientToServer = new string[0];
        }
      }

      if (!SecuritySettings.FipsAlgorithmsOnly)
      {
        // MAC lists follow the same pattern: the full-length HMACs are listed before their
        // truncated forms, and the FIPS list drops MD5.
        macAlgorithmsClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
          "hmac-sha1",
          "hmac-md5",
          "hmac-sha1-96",
          "hmac-md5-96" }, new Enum[] {
          SecureShellMacAlgorithm.SHA1,
          SecureShellMacAlgorithm.MD5,
          SecureShellMacAlgorithm.SHA1,
         SecureShellMacAlgorithm.MD5 }, null);
      }
      else
      {
        macAlgorithmsClientToServer = FilterAlgorithms(config.MacAlgorithms, new string[] {
          "hmac-sha1",
          "hmac-sha1-96" }, new Enum[] {
          SecureShellMacAlgorithm.SHA1,
          SecureShellMacAlgorithm.SHA1 }, null);
      }

      // "none" is still offered when compression is turned off, but it is put first, so a peer
      // that orders by this list would choose it. Enabling compression only moves "none" to the
      // end.
      if (!config.CompressionEnabled)
      {
        compressionAlgorithmsClientToServer = new string[] {
          "none",
          "zlib",
          "zlib@openssh.com" };
      }
      else
      {
        compressionAlgorithmsClientToServer = new string[] {
          "zlib",
          "zlib@openssh.com",
          "none" };
      }

      languagesClientToServer = new string[0];

      // Our preferences are identical to our offers
      encryptionAlgorithmsServerToClient = encryptionAlgorithmsClientToServer;
      // These lines copy array references, so each server-to-client field is the same array object
      // as its client-to-server field, and changing one changes the other.
      macAlgorithmsServerToClient = macAlgorithmsClientToServer;
      compressionAlgorithmsServerToClient = compressionAlgorithmsClientToServer;
      languagesServerToClient = languagesClientToServer;
    }

    /// <summary>
    /// Parses a received KEXINIT packet in the same field order that Write produces.
    /// </summary>
    internal KexInitMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
      SshDataReader reader = new SshDataReader(buffer, offset, count, encoding);
      byte messageType = reader.ReadByte();
      if (messageType != (byte)SshMessageType.KexInit)
      {
        throw (new SecureShellException(SecureShellErrorCode.ProtocolError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", messageType)));
      }

      cookie = reader.ReadBytes(16);
      kexAlgorithms = reader.ReadNameList();
      hostKeyAlgorithms = reader.ReadNameList();
      encryptionAlgorithmsClientToServer = reader.ReadNameList();
      encryptionAlgorithmsServerToClient = reader.ReadNameList();
      macAlgorithmsClientToServer = reader.ReadNameList();
      macAlgorithmsServerToClient = reader.ReadNameList();
      compressionAlgorithmsClientToServer = reader.ReadNameList();
      compressionAlgorithmsServerToClient = reader.ReadNameList();
      languagesClientToServer = reader.ReadNameList();
      languagesServerToClient = reader.ReadNameList();
      firstKexPacketFollows = reader.ReadBoolean();
      // reserved uint32
      reader.ReadBytes(4);

      // Throws, through the reader, if bytes remain after the reserved field. An oversized or
      // malformed packet is therefore rejected instead of partly accepted.
      reader.EnsureEnd();
    }
  }

  /// <summary>
  /// Carries only its type byte, in both the writing and the parsing direction.
  /// </summary>
  class NewKeysMessage : SshMessage
  {
    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.NewKeys);
    }

    internal NewKeysMessage()
    {
    }

    internal NewKeysMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
      SshDataReader reader = new SshDataReader(buffer, offset, count, encoding);
      byte messageType = reader.ReadByte();
      if (messageType != (byte)SshMessageType.NewKeys)
      {
        throw (new SecureShellException(SecureShellErrorCode.ProtocolError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", messageType)));
      }
    }
  }

  /// <summary>
  /// Holds the value that is sent. The class has no parsing constructor, so it is only written.
  /// </summary>
  class KexDhInitMessage : SshMessage
  {
    byte[] value;

    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.KexDhInit);
      SshMessage.Write(writer, value, false);
    }

    /// <summary>
    /// Protected so that KexDhGexInitMessage can write the same value under its own type byte.
    /// </summary>
    protected byte[] GetValue()
    {
      return (value);
    }

    internal KexDhInitMessage(byte[] value)
    {
      this.value = value;
    }
  }

  /// <summary>
  /// Serves both the plain DH reply and, through the protected constructor, the group-exchange
  /// reply. The three byte fields are read in the order host key, server value, signature.
  /// </summary>
  class KexDhReplyMessage : SshMessage
  {
    byte[] hostKey, serverValue, signature;

    internal byte[] GetServerValue()
    {
      return (serverValue);
    }

    /// <summary>
    /// A 40-byte signature blob whose host key starts with the name "ssh-dss" is returned rewrapped
    /// as the name string followed by the blob. This gives it the same shape as a signature that
    /// already carries its algorithm name. Any other length or algorithm is returned as read.
    /// </summary>
    internal byte[] GetSignature()
    {
      if (signature.Length == 40)
      {
        // rfc4253#section-6.6
        SshDataReader reader = new SshDataReader(hostKey, 0, hostKey.Length, SshUtil.DefaultEncoding);
        string algorithm = reader.ReadString();
        if (algorithm == "ssh-dss")
        {
          SshDataWriter writer = new SshDataWriter(SshUtil.DefaultEncoding);
          SshMessage.Write(writer, algorithm);
          SshMessage.Write(writer, signature, false);
          return (writer.ToArray());
        }
      }
      return (signature);
    }

    internal byte[] GetHostKey()
    {
      return (hostKey);
    }

    /// <summary>
    /// expectedType lets subclasses reuse this parsing with a different message type byte.
    /// </summary>
    protected KexDhReplyMessage(byte[] buffer, int offset, int count, SshMessageType expectedType, Encoding encoding)
    {
      SshDataReader reader = new SshDataReader(buffer, offset, count, encoding);
      byte messageType = reader.ReadByte();
      if (messageType != (byte)expectedType)
      {
        throw (new SecureShellException(SecureShellErrorCode.ProtocolError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", messageType)));
      }

      hostKey = reader.ReadBytes();
      serverValue = reader.ReadBytes();
      signature = reader.ReadBytes();
    }

    internal KexDhReplyMessage(byte[] buffer, int offset, int count, Encoding encoding)
      : this(buffer, offset, count, SshMessageType.KexDhReply, encoding)
    {
    }
  }

  /// <summary>
  /// Differs from KexDhInitMessage only in the type byte written before the value.
  /// </summary>
  class KexDhGexInitMessage : KexDhInitMessage
  {
    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.KexDhGexInit);

      byte[] value = GetValue();
      SshMessage.Write(writer, value, false);
    }

    internal KexDhGexInitMessage(byte[] value)
      : base(value)
    {
    }
  }

  class KexDhGexRequestMessage : SshMessage
  {
    readonly int minimum;
    readonly int preferred;
    readonly int maximum;

    /// <summary>
    /// The three values are written as uint32 in the order minimum, preferred, maximum.
    /// </summary>
    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.KexDhGexRequest);
      SshMessage.Write(writer, (uint)minimum);
      SshMessage.Write(writer, (uint)preferred);
      SshMessage.Write(writer, (uint)maximum);
    }

    internal KexDhGexRequestMessage(int minimum, int preferred, int maximum)
    {
      this.minimum = minimum;
      this.preferred = preferred;
      this.maximum = maximum;
    }
  }

  /// <summary>
  /// The older request form, which carries only the preferred value.
  /// </summary>
  class KexDhGexRequestOldMessage : SshMessage
  {
    readonly int preferred;

    public override void Write(SshDataWriter writer)
    {
      SshMessage.Write(writer, (byte)SshMessageType.KexDhGexRequestOld);
      SshMessage.Write(writer, (uint)preferred);
    }

    internal KexDhGexRequestOldMessage(int preferred)
    {
      this.preferred = preferred;
    }
  }

  /// <summary>
  /// Holds the prime and generator exactly as read. Converting them to numbers is left to the
  /// caller.
  /// </summary>
  class KexDhGexGroupMessage : SshMessage
  {
    readonly byte[] prime;
    readonly byte[] generator;

    internal byte[] GetPrime()
    {
      return (prime);
    }

    internal byte[] GetGenerator()
    {
      return (generator);
    }

    internal KexDhGexGroupMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
      SshDataReader reader = new SshDataReader(buffer, offset, count, encoding);

      byte messageType = reader.ReadByte();
      if (messageType != (byte)SshMessageType.KexDhGexGroup)
      {
        throw (new SecureShellException(SecureShellErrorCode.ProtocolError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", messageType)));
      }

      prime = reader.ReadBytes();
      generator = reader.ReadBytes();
    }
  }

  class KexDhGexReplyMessage : KexDhReplyMessage
  {
    internal KexDhGexReplyMessage(byte[] buffer, int offset, int count, Encoding encoding)
      : base(buffer, offset, count, SshMessageType.KexDhGexReply, encoding)
    {
    }
  }

  /// <summary>
  /// Holds the banner text with control characters replaced, so that it can be displayed as a
  /// single line.
  /// </summary>
  class UserAuthBannerMessage : SshMessage
  {
    string message;

    internal string Message
    {
      get
      {
        return (message);
      }
    }

    internal UserAuthBannerMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
      SshDataReader reader = new SshDataReader(buffer, offset, count, encoding);

      byte messageType = reader.ReadByte();
      if (messageType != (byte)SshMessageType.UserAuthBanner)
      {
        throw (new SecureShellException(SecureShellErrorCode.ProtocolError, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", messageType)));
      }

      string text = reader.ReadString();
      StringBuilder builder = new StringBuilder();
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        // Every character below 32, including tab, CR and LF, and also DEL (127) becomes a space.
        // For example, "a\r\nb" becomes "a  b", with two spaces.
        if (c >= 32 && c != 127)
        {
          builder.Append(c);
        }
        else
        {
          builder.Append(' ');
        }
      }
      message = builder.ToString();

      // The language tag is read to consume the field but is not stored.
      string language = reader.ReadString();
    }
  }
}
