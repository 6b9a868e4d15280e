using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Net
{
    /// <summary>
    /// A TLS protocol message as TlsSslHandshakeProtocol sends it: its record content type and its
    /// encoding (CreatePackage).
    /// </summary>
    internal abstract class TlsMessage
    {
        private readonly ContentType contentType;

        protected TlsMessage(ContentType contentType)
        {
            this.contentType = contentType;
        }

        public ContentType ContentType
        {
            get { return contentType; }
        }

        public abstract byte[] CreatePackage();

        /// <summary>Reads a big-endian length-prefixed vector from <paramref name="data"/> at <paramref name="offset"/>.</summary>
        internal static byte[] ReadVector(byte[] data, ref int offset, int end, int lengthSize)
        {
            if (offset + lengthSize > end)
                throw new TlsException(AlertDescription.DecodeError, "Truncated handshake message.");
            int length = 0;
            for (int i = 0; i < lengthSize; i++)
                length = (length << 8) | data[offset++];
            if (offset + length > end)
                throw new TlsException(AlertDescription.DecodeError, "Truncated handshake message.");
            byte[] result = new byte[length];
            Array.Copy(data, offset, result, 0, length);
            offset += length;
            return result;
        }

        internal static void WriteVector(Stream output, byte[] value, int lengthSize)
        {
            for (int i = lengthSize - 1; i >= 0; i--)
                output.WriteByte((byte)(value.Length >> (8 * i)));
            output.Write(value, 0, value.Length);
        }
    }

    internal class Alert : TlsMessage
    {
        private readonly byte level;
        private readonly byte description;

        public Alert(AlertLevel level, AlertDescription description) : this((byte)level, (byte)description)
        {
        }

        public Alert(byte level, byte description) : base(ContentType.Alert)
        {
            this.level = level;
            this.description = description;
        }

        public byte Level
        {
            get { return level; }
        }

        public byte Description
        {
            get { return description; }
        }

        public override byte[] CreatePackage()
        {
            return new byte[] { level, description };
        }
    }

    internal class ChangeCipherSpec : TlsMessage
    {
        public ChangeCipherSpec() : base(ContentType.ChangeCipherSpec)
        {
        }

        public override byte[] CreatePackage()
        {
            return new byte[] { 1 };
        }
    }

    /// <summary>
    /// A handshake message: a type byte, a 24-bit body length and the body.
    /// </summary>
    internal abstract class HandshakeMessage : TlsMessage
    {
        private readonly HandshakeType handshakeType;

        protected HandshakeMessage(HandshakeType handshakeType) : base(ContentType.Handshake)
        {
            this.handshakeType = handshakeType;
        }

        public HandshakeType HandshakeType
        {
            get { return handshakeType; }
        }

        protected abstract void WriteBody(Stream output);

        public override byte[] CreatePackage()
        {
            MemoryStream body = new MemoryStream();
            WriteBody(body);
            byte[] result = new byte[4 + body.Length];
            result[0] = (byte)handshakeType;
            result[1] = (byte)(body.Length >> 16);
            result[2] = (byte)(body.Length >> 8);
            result[3] = (byte)body.Length;
            Array.Copy(body.GetBuffer(), 0, result, 4, (int)body.Length);
            return result;
        }

        /// <summary>
        /// Parses one whole handshake message (header included); null for an unknown type.
        /// </summary>
        public static HandshakeMessage Receive(byte[] data, int offset, int length)
        {
            int start = offset + 4;
            int end = offset + length;
            switch ((HandshakeType)data[offset])
            {
                case HandshakeType.HelloRequest: return new HelloRequest();
                case HandshakeType.ClientHello: return new ClientHello(data, start, end);
                case HandshakeType.ServerHello: return new ServerHello(data, start, end);
                case HandshakeType.Certificate: return new Certificate(data, start, end);
                case HandshakeType.ServerKeyExchange: return new ServerKeyExchange(data, start, end);
                case HandshakeType.CertificateRequest: return new CertificateRequest(data, start, end);
                case HandshakeType.ServerHelloDone: return new ServerHelloDone();
                case HandshakeType.CertificateVerify: return new CertificateVerify(data, start, end);
                case HandshakeType.ClientKeyExchange: return new ClientKeyExchange(data, start, end);
                case HandshakeType.Finished: return new Finished(data, start, end);
                default: return null;
            }
        }
    }

    internal class HelloRequest : HandshakeMessage
    {
        public HelloRequest() : base(HandshakeType.HelloRequest)
        {
        }

        protected override void WriteBody(Stream output)
        {
        }
    }

    internal class ClientHello : HandshakeMessage
    {
        private readonly int version;
        private readonly byte[] random;
        private readonly byte[] sessionId;
        private readonly int[] cipherSuites;

        /// <summary>
        /// A hello offering every suite of the suite table; a resumed session's suite goes first.
        /// </summary>
        public ClientHello(TlsSslProtocol protocol, byte[] random, byte[] sessionId, int cipherSuiteCode)
            : base(HandshakeType.ClientHello)
        {
            this.version = (int)protocol;
            this.random = random;
            this.sessionId = sessionId ?? new byte[0];
            List<int> suites = new List<int>();
            if (cipherSuiteCode >= 0)
                suites.Add(cipherSuiteCode);
            foreach (int code in CipherSuiteTable.Codes)
                if (code != cipherSuiteCode)
                    suites.Add(code);
            this.cipherSuites = suites.ToArray();
        }

        public ClientHello(byte[] data, int offset, int end) : base(HandshakeType.ClientHello)
        {
            if (end - offset < 38)
                throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ClientHello"));
            version = (data[offset] << 8) | data[offset + 1];
            random = new byte[32];
            Array.Copy(data, offset + 2, random, 0, 32);
            offset += 34;
            sessionId = ReadVector(data, ref offset, end, 1);
            byte[] suites = ReadVector(data, ref offset, end, 2);
            cipherSuites = new int[suites.Length / 2];
            for (int i = 0; i < cipherSuites.Length; i++)
                cipherSuites[i] = (suites[2 * i] << 8) | suites[2 * i + 1];
        }

        public int Version
        {
            get { return version; }
        }

        public byte[] Random
        {
            get { return random; }
        }

        public byte[] SessionId
        {
            get { return sessionId; }
        }

        public int[] CipherSuites
        {
            get { return cipherSuites; }
        }

        protected override void WriteBody(Stream output)
        {
            output.WriteByte((byte)(version >> 8));
            output.WriteByte((byte)version);
            output.Write(random, 0, random.Length);
            WriteVector(output, sessionId, 1);
            byte[] suites = new byte[cipherSuites.Length * 2];
            for (int i = 0; i < cipherSuites.Length; i++)
            {
                suites[2 * i] = (byte)(cipherSuites[i] >> 8);
                suites[2 * i + 1] = (byte)cipherSuites[i];
            }
            WriteVector(output, suites, 2);
            WriteVector(output, new byte[] { 0 }, 1);
        }
    }

    internal class ServerHello : HandshakeMessage
    {
        private readonly int version;
        private readonly byte[] random;
        private readonly byte[] sessionId;
        private readonly int cipherSuiteCode;
        private readonly CipherSuiteInfo cipherSuite;

        /// <summary>
        /// The server's answer: the highest common version and, unless a resumed session fixes it,
        /// the first suite of the client's list that the configuration allows and can serve.
        /// </summary>
        public ServerHello(SslConfig config, ClientHello clientHello, int cipherSuiteCode, byte[] sessionId)
            : base(HandshakeType.ServerHello)
        {
            TlsSslVersion versions = config.GetSupportedTlsSslVersions();
            if (clientHello.Version >= (int)TlsSslProtocol.TLS11 && (versions & TlsSslVersion.TLS11) != 0)
                version = (int)TlsSslProtocol.TLS11;
            else if (clientHello.Version >= (int)TlsSslProtocol.TLS10 && (versions & TlsSslVersion.TLS10) != 0)
                version = (int)TlsSslProtocol.TLS10;
            else if (clientHello.Version >= (int)TlsSslProtocol.SSL30 && (versions & TlsSslVersion.SSL30) != 0)
                version = (int)TlsSslProtocol.SSL30;
            else
                throw new TlsException(AlertDescription.ProtocolVersion, "Disallowed TLS/SSL protocol version.");
            random = config.GenerateRandom();
            this.sessionId = sessionId;
            if (cipherSuiteCode < 0)
            {
                foreach (int code in clientHello.CipherSuites)
                {
                    if (CipherSuiteTable.CanServe(code, config))
                    {
                        cipherSuiteCode = code;
                        break;
                    }
                }
                if (cipherSuiteCode < 0)
                    throw new TlsException(AlertDescription.HandshakeFailure, "No common cipher suite.");
            }
            this.cipherSuiteCode = cipherSuiteCode;
            cipherSuite = CipherSuiteTable.Find(cipherSuiteCode, (TlsSslProtocol)version);
        }

        public ServerHello(byte[] data, int offset, int end) : base(HandshakeType.ServerHello)
        {
            if (end - offset < 38)
                throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerHello"));
            version = (data[offset] << 8) | data[offset + 1];
            random = new byte[32];
            Array.Copy(data, offset + 2, random, 0, 32);
            offset += 34;
            sessionId = ReadVector(data, ref offset, end, 1);
            if (offset + 3 > end)
                throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerHello"));
            cipherSuiteCode = (data[offset] << 8) | data[offset + 1];
            if (data[offset + 2] != 0)
                throw new TlsException(AlertDescription.IllegalParameter, "Unsupported compression method.");
            cipherSuite = CipherSuiteTable.Find(cipherSuiteCode, (TlsSslProtocol)version);
            if (cipherSuite == null)
                throw new TlsException(AlertDescription.IllegalParameter, "The server chose a cipher suite that was not offered.");
        }

        public int Version
        {
            get { return version; }
        }

        public byte[] Random
        {
            get { return random; }
        }

        public byte[] SessionId
        {
            get { return sessionId; }
        }

        public int CipherSuiteCode
        {
            get { return cipherSuiteCode; }
        }

        public CipherSuiteInfo CipherSuite
        {
            get { return cipherSuite; }
        }

        protected override void WriteBody(Stream output)
        {
            output.WriteByte((byte)(version >> 8));
            output.WriteByte((byte)version);
            output.Write(random, 0, random.Length);
            WriteVector(output, sessionId, 1);
            output.WriteByte((byte)(cipherSuiteCode >> 8));
            output.WriteByte((byte)cipherSuiteCode);
            output.WriteByte(0);
        }
    }

    /// <summary>The Certificate message: the sender's certificate chain, its own certificate first.</summary>
    internal class Certificate : TlsSessionParameters
    {
        private readonly Pkcs7CertChain chain;

        public Certificate(Pkcs7CertChain chain) : base(HandshakeType.Certificate)
        {
            this.chain = chain ?? new Pkcs7CertChain();
        }

        public Certificate(byte[] data, int offset, int end) : base(HandshakeType.Certificate)
        {
            byte[] list = ReadVector(data, ref offset, end, 3);
            chain = new Pkcs7CertChain();
            int position = 0;
            while (position < list.Length)
            {
                byte[] encoded = ReadVector(list, ref position, list.Length, 3);
                chain.Add(new X509Certificate(encoded));
            }
        }

        public Pkcs7CertChain Chain
        {
            get { return chain; }
        }

        protected override void WriteBody(Stream output)
        {
            MemoryStream list = new MemoryStream();
            for (int i = 0; i < chain.Count; i++)
                WriteVector(list, chain[i].GetRawCertData(), 3);
            WriteVector(output, list.ToArray(), 3);
        }
    }

    /// <summary>
    /// ServerKeyExchange: ephemeral DH parameters (p, g, Ys) or a temporary RSA key (modulus,
    /// exponent), signed by the server certificate's key unless the suite is anonymous.
    /// </summary>
    internal class ServerKeyExchange : HandshakeMessage
    {
        private readonly byte[][] parameters;
        private readonly byte[] signature;

        public ServerKeyExchange(X509Certificate certificate, RSAParameters key, byte[] clientRandom, byte[] serverRandom)
            : this(certificate, new byte[][] { key.Modulus, key.Exponent }, clientRandom, serverRandom)
        {
        }

        public ServerKeyExchange(X509Certificate certificate, DhParameters key, byte[] clientRandom, byte[] serverRandom)
            : this(certificate, new byte[][] { key.P, key.G, key.Y }, clientRandom, serverRandom)
        {
        }

        public ServerKeyExchange(DhParameters key) : base(HandshakeType.ServerKeyExchange)
        {
            parameters = new byte[][] { key.P, key.G, key.Y };
        }

        private ServerKeyExchange(X509Certificate certificate, byte[][] values, byte[] clientRandom, byte[] serverRandom)
            : base(HandshakeType.ServerKeyExchange)
        {
            parameters = values;
            if (certificate.KeyAlgorithm == KeyAlgorithm.DSA)
                signature = certificate.SignDigest(ComputeHash(HashAlgorithmType.SHA1, clientRandom, serverRandom), HashAlgorithmType.SHA1, false);
            else
                signature = certificate.SignDigest(ComputeHash(HashAlgorithmType.MD5SHA1, clientRandom, serverRandom), HashAlgorithmType.MD5SHA1, false);
        }

        /// <summary>
        /// Four vectors are DH parameters with a signature; three are DH parameters of an
        /// anonymous suite, or an RSA key with a signature (which VerifySignature tells apart).
        /// </summary>
        public ServerKeyExchange(byte[] data, int offset, int end) : base(HandshakeType.ServerKeyExchange)
        {
            List<byte[]> values = new List<byte[]>();
            while (offset < end)
                values.Add(ReadVector(data, ref offset, end, 2));
            if (values.Count < 3 || values.Count > 4)
                throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ServerKeyExchange"));
            if (values.Count == 4)
            {
                signature = values[3];
                values.RemoveAt(3);
            }
            parameters = values.ToArray();
        }

        private byte[] ComputeHash(HashAlgorithmType type, byte[] clientRandom, byte[] serverRandom)
        {
            MemoryStream signed = new MemoryStream();
            signed.Write(clientRandom, 0, clientRandom.Length);
            signed.Write(serverRandom, 0, serverRandom.Length);
            foreach (byte[] value in parameters)
                WriteVector(signed, value, 2);
            byte[] content = signed.ToArray();
            byte[] sha1;
            using (SHA1 hash = SHA1.Create())
                sha1 = hash.ComputeHash(content);
            if (type == HashAlgorithmType.SHA1)
                return sha1;
            byte[] result = new byte[36];
            using (MD5 hash = MD5.Create())
                Array.Copy(hash.ComputeHash(content), result, 16);
            Array.Copy(sha1, 0, result, 16, 20);
            return result;
        }

        /// <summary>
        /// Checks the signature against the server certificate. With an RSA key the message
        /// holds two parameters and the signature, so the third vector is taken as the signature.
        /// </summary>
        public bool VerifySignature(X509Certificate certificate, byte[] clientRandom, byte[] serverRandom)
        {
            byte[][] values = parameters;
            byte[] sign = signature;
            if (sign == null && parameters.Length == 3)
            {
                // modulus, exponent and signature
                ServerKeyExchange rsa = new ServerKeyExchange(new byte[][] { parameters[0], parameters[1] });
                return rsa.Verify(certificate, parameters[2], clientRandom, serverRandom);
            }
            if (sign == null)
                return false;
            return Verify(certificate, sign, clientRandom, serverRandom);
        }

        private ServerKeyExchange(byte[][] values) : base(HandshakeType.ServerKeyExchange)
        {
            parameters = values;
        }

        private bool Verify(X509Certificate certificate, byte[] sign, byte[] clientRandom, byte[] serverRandom)
        {
            if (certificate.KeyAlgorithm == KeyAlgorithm.DSA)
                return certificate.VerifySignature(ComputeHash(HashAlgorithmType.SHA1, clientRandom, serverRandom), HashAlgorithmType.SHA1, sign);
            return certificate.VerifySignature(ComputeHash(HashAlgorithmType.MD5SHA1, clientRandom, serverRandom), HashAlgorithmType.MD5SHA1, sign);
        }

        public RSAParameters GetRSAPublicKey()
        {
            RSAParameters key = new RSAParameters();
            key.Modulus = ArrayEx.TrimLeadingZeros(parameters[0]);
            key.Exponent = parameters[1];
            return key;
        }

        public DhParameters GetDhParameters()
        {
            DhParameters key = new DhParameters();
            key.P = parameters[0];
            key.G = parameters[1];
            key.Y = parameters[2];
            return key;
        }

        protected override void WriteBody(Stream output)
        {
            foreach (byte[] value in parameters)
                WriteVector(output, value, 2);
            if (signature != null)
                WriteVector(output, signature, 2);
        }
    }

    internal class CertificateRequest : HandshakeMessage
    {
        private readonly byte[] certificateTypes;
        private readonly List<byte[]> authorities = new List<byte[]>();

        public CertificateRequest(byte[] certificateTypes) : base(HandshakeType.CertificateRequest)
        {
            this.certificateTypes = certificateTypes;
        }

        public CertificateRequest(byte[] data, int offset, int end) : base(HandshakeType.CertificateRequest)
        {
            certificateTypes = ReadVector(data, ref offset, end, 1);
            byte[] names = ReadVector(data, ref offset, end, 2);
            int position = 0;
            while (position < names.Length)
                authorities.Add(ReadVector(names, ref position, names.Length, 2));
        }

        public byte[] CertificateTypes
        {
            get { return certificateTypes; }
        }

        /// <summary>The DER-encoded names of the certificate authorities the server accepts.</summary>
        public byte[][] Authorities
        {
            get { return authorities.ToArray(); }
        }

        protected override void WriteBody(Stream output)
        {
            WriteVector(output, certificateTypes, 1);
            WriteVector(output, new byte[0], 2);
        }
    }

    internal class ServerHelloDone : HandshakeMessage
    {
        public ServerHelloDone() : base(HandshakeType.ServerHelloDone)
        {
        }

        protected override void WriteBody(Stream output)
        {
        }
    }

    /// <summary>
    /// ClientKeyExchange: the premaster secret encrypted with the server's RSA key, or the
    /// client's DH public value. SSL 3.0 sends the encrypted secret without a length.
    /// </summary>
    internal class ClientKeyExchange : HandshakeMessage
    {
        private byte[] exchangeKeys;
        private byte[] preMasterSecret;
        private readonly int clientVersion;
        private bool rawValue;

        public ClientKeyExchange(int clientVersion) : base(HandshakeType.ClientKeyExchange)
        {
            this.clientVersion = clientVersion;
        }

        public ClientKeyExchange(int version, byte[] clientPublic, byte[] sharedSecret) : base(HandshakeType.ClientKeyExchange)
        {
            exchangeKeys = clientPublic;
            preMasterSecret = sharedSecret;
        }

        public ClientKeyExchange(byte[] data, int offset, int end) : base(HandshakeType.ClientKeyExchange)
        {
            exchangeKeys = new byte[end - offset];
            Array.Copy(data, offset, exchangeKeys, 0, exchangeKeys.Length);
            rawValue = true;
        }

        public byte[] PreMasterSecret
        {
            get { return preMasterSecret; }
        }

        public void EncryptPreMasterSecret(int version, AsymmetricKeyAlgorithm key)
        {
            preMasterSecret = new byte[48];
            ArrayEx.FillRandom(preMasterSecret, 2, 46);
            preMasterSecret[0] = (byte)(clientVersion >> 8);
            preMasterSecret[1] = (byte)clientVersion;
            exchangeKeys = key.Encrypt(preMasterSecret);
            rawValue = version == (int)TlsSslProtocol.SSL30;
        }

        private byte[] GetValue(int version)
        {
            if (version == (int)TlsSslProtocol.SSL30)
                return exchangeKeys;
            int offset = 0;
            return ReadVector(exchangeKeys, ref offset, exchangeKeys.Length, 2);
        }

        public byte[] GetDhPublicValue()
        {
            return GetValue((int)TlsSslProtocol.TLS10);
        }

        public void DecryptPreMasterSecret(int version, X509Certificate certificate)
        {
            preMasterSecret = certificate.DecryptRawData(GetValue(version), false);
        }

        public void DecryptPreMasterSecret(int version, AsymmetricKeyAlgorithm key)
        {
            preMasterSecret = key.Decrypt(GetValue(version));
        }

        protected override void WriteBody(Stream output)
        {
            if (rawValue)
                output.Write(exchangeKeys, 0, exchangeKeys.Length);
            else
                WriteVector(output, exchangeKeys, 2);
        }
    }

    internal class CertificateVerify : HandshakeMessage
    {
        private readonly byte[] signAndHash;

        public CertificateVerify(byte[] signature) : base(HandshakeType.CertificateVerify)
        {
            signAndHash = signature;
        }

        public CertificateVerify(byte[] data, int offset, int end) : base(HandshakeType.CertificateVerify)
        {
            signAndHash = ReadVector(data, ref offset, end, 2);
        }

        public byte[] SignAndHash
        {
            get { return signAndHash; }
        }

        protected override void WriteBody(Stream output)
        {
            WriteVector(output, signAndHash, 2);
        }
    }

    internal class Finished : HandshakeMessage
    {
        private readonly byte[] verifyData;

        public Finished(byte[] verifyData) : base(HandshakeType.Finished)
        {
            this.verifyData = verifyData;
        }

        public Finished(byte[] data, int offset, int end) : base(HandshakeType.Finished)
        {
            verifyData = new byte[end - offset];
            Array.Copy(data, offset, verifyData, 0, verifyData.Length);
        }

        public byte[] VerifyData
        {
            get { return verifyData; }
        }

        protected override void WriteBody(Stream output)
        {
            output.Write(verifyData, 0, verifyData.Length);
        }
    }
}
