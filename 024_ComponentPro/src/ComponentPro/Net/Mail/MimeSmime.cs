using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using CmsCertificate = ComponentPro.Security.Certificates.X509Certificate;
using HashAlgorithmType = ComponentPro.Security.Certificates.HashAlgorithmType;

// The S/MIME layer of the MIME entity that MailMessage's Sign and Encrypt call (its c_ABH, c_T6B, c_WAH, c_DPB and
// the entity kinds of signed and enveloped content), written in the product's names over the Network unit's CMS
// (029's SignedMessage and EnvelopedMessage): multipart/signed with an application/pkcs7-signature part (detached),
// application/pkcs7-mime signed-data and enveloped-data (RFC 8551).
namespace ComponentPro.Net.Mail
{
    /// <summary>How a message is signed: a detached signature beside the content, or the content inside the signature.</summary>
    public enum MailSignatureStyle
    {
        Detached,
        Enveloped,
    }

    /// <summary>The certificates MailMessage hands to the CMS layer (its c_KJ): the key of a certificate that has one
    /// goes with it, for signing.</summary>
    internal static class SmimeCertificates
    {
        public static CmsCertificate FromCertificate(X509Certificate2 certificate)
        {
            CmsCertificate result = new CmsCertificate(certificate);
            if (certificate.HasPrivateKey)
                result.SetPrivateKey(certificate.PrivateKey);
            return result;
        }
    }

    public partial class MimeEntity
    {
        private MimeEntity innerContent;
        private MimeEntity contentToProtect;
        private MailSignatureStyle signatureStyle;
        private HashAlgorithmType hashAlgorithm;
        private CmsCertificate[] certificates;
        private string envelopedAlgorithm;

        /// <summary>The part that carries the signature of a signed entity.</summary>
        internal MimeEntity SignaturePart { get; set; }

        /// <summary>The content a signed entity protects: the first part of multipart/signed, or the content inside
        /// signed-data.</summary>
        internal MimeEntity InnerContent
        {
            get
            {
                if (innerContent == null && Kind == MimeEntityKind.Signed)
                {
                    if (IsMultipart && Parts.Count > 0)
                    {
                        innerContent = Parts[0];
                        if (Parts.Count > 1)
                            SignaturePart = Parts[1];
                    }
                    else
                    {
                        SignedMessage signed = new SignedMessage();
                        signed.Decode(GetContent());
                        innerContent = Parse(signed.Content.Bytes);
                    }
                }
                return innerContent;
            }
        }

        /// <summary>The OID of the content encryption algorithm of enveloped data.</summary>
        internal string EncryptionAlgorithmOid
        {
            get
            {
                if (envelopedAlgorithm == null && Kind == MimeEntityKind.Enveloped)
                {
                    EnvelopedMessage enveloped = new EnvelopedMessage();
                    enveloped.Decode(GetContent());
                    envelopedAlgorithm = enveloped.ContentEncryptionAlgorithm.Oid.Value;
                }
                return envelopedAlgorithm;
            }
        }

        /// <summary>Signed or Enveloped by the media type (and its smime-type), else Simple.</summary>
        private MimeEntityKind SecuredKind()
        {
            ContentType type = ContentType;
            string protocol = type.Parameters["protocol"];
            if (type.MediaType == "multipart/signed" && protocol != null && protocol.ToLowerInvariant().EndsWith("pkcs7-signature", StringComparison.Ordinal))
                return MimeEntityKind.Signed;
            if (type.MediaType == "application/pkcs7-mime" || type.MediaType == "application/x-pkcs7-mime")
            {
                string smimeType = (type.Parameters["smime-type"] ?? string.Empty).ToLowerInvariant();
                if (smimeType == "signed-data")
                    return MimeEntityKind.Signed;
                if (smimeType == "enveloped-data" || smimeType.Length == 0)
                    return MimeEntityKind.Enveloped;
            }
            return MimeEntityKind.Simple;
        }

        private static MimeEntity Parse(byte[] data)
        {
            MimeMessage entity = new MimeMessage();
            entity.Options = MimeOptions.LoadFull | MimeOptions.IgnoreUnparsableHeaders;
            entity.Load(new MemoryStream(data, false));
            return entity;
        }

        private static byte[] Serialize(MimeEntity entity)
        {
            MemoryStream data = new MemoryStream();
            entity.Write(data);
            return data.ToArray();
        }

        /// <summary>Takes the content to sign, the signature style, the digest and the signers (MailMessage's c_ABH).</summary>
        internal void SetSignedContent(MimeEntity content, MailSignatureStyle style, HashAlgorithmType algorithm, CmsCertificate[] signers)
        {
            contentToProtect = content;
            signatureStyle = style;
            hashAlgorithm = algorithm;
            certificates = signers;
        }

        /// <summary>
        /// Signs the content (MailMessage's c_T6B): its written bytes are kept as they are, as the first part of
        /// multipart/signed beside the detached signature, or inside application/pkcs7-mime signed-data.
        /// </summary>
        internal void EncodeSigned()
        {
            byte[] data = Serialize(contentToProtect);
            bool detached = signatureStyle == MailSignatureStyle.Detached;
            SignedMessage signed = new SignedMessage(new CmsContent(data), detached);
            foreach (CmsCertificate signer in certificates)
                signed.Signers.Add(new CmsSigner(signer, hashAlgorithm));
            signed.Sign();
            byte[] signature = signed.Encode();
            Parts.Clear();
            if (detached)
            {
                MimeEntity content = Parse(data);
                MimeEntity signaturePart = new MimeEntity();
                signaturePart.SetContent(signature, "application/pkcs7-signature", null);
                signaturePart.ContentType.Parameters["name"] = "smime.p7s";
                ContentDisposition disposition = new ContentDisposition("attachment");
                disposition.FileName = "smime.p7s";
                signaturePart.ContentDisposition = disposition;
                ContentType type = new ContentType("multipart/signed");
                type.Parameters["protocol"] = "application/pkcs7-signature";
                type.Parameters["micalg"] = MicAlg(hashAlgorithm);
                ContentType = type;
                Parts.Add(content);
                Parts.Add(signaturePart);
                innerContent = content;
                SignaturePart = signaturePart;
            }
            else
            {
                SetOpaque(signature, "signed-data");
                innerContent = contentToProtect;
            }
            kind = MimeEntityKind.Signed;
        }

        /// <summary>Takes the content to encrypt, the algorithm OID and the recipients (MailMessage's c_WAH).</summary>
        internal void SetEnvelopedContent(MimeEntity content, string algorithmOid, CmsCertificate[] recipients)
        {
            contentToProtect = content;
            envelopedAlgorithm = algorithmOid;
            certificates = recipients;
        }

        /// <summary>Encrypts the content for its recipients into application/pkcs7-mime enveloped-data (MailMessage's c_DPB).</summary>
        internal void EncodeEnveloped()
        {
            EnvelopedMessage enveloped = new EnvelopedMessage(new CmsContent(Serialize(contentToProtect)), new ObjectIdentifier(envelopedAlgorithm));
            foreach (CmsCertificate recipient in certificates)
                enveloped.Recipients.Add(new CmsKeyTransRecipient(recipient));
            enveloped.Encrypt();
            SetOpaque(enveloped.GetEncoded(), "enveloped-data");
            innerContent = contentToProtect;
            kind = MimeEntityKind.Enveloped;
        }

        /// <summary>The enveloped data with the keys of the current user's certificate store (My) matched to its
        /// recipients.</summary>
        private EnvelopedMessage OpenEnveloped()
        {
            EnvelopedMessage enveloped = new EnvelopedMessage();
            enveloped.Decode(GetContent());
            CmsCertificateSet keys = new CmsCertificateSet();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey)
                        keys.Add(SmimeCertificates.FromCertificate(certificate));
                }
            }
            finally
            {
                store.Close();
            }
            using (CmsCertificateLookup keyStore = new CmsCertificateLookup(keys))
            {
                foreach (CmsRecipient recipient in enveloped.Recipients)
                    recipient.ResolveCertificate(keyStore, enveloped.RecipientMatching);
            }
            return enveloped;
        }

        /// <summary>Whether a recipient's key is in the current user's store (MailMessage's c_Q3G.c_AKB).</summary>
        internal bool CanDecrypt
        {
            get { return OpenEnveloped().IsKeyAvailable; }
        }

        /// <summary>Decrypts the enveloped data with a recipient's key from the current user's store; the content
        /// becomes InnerContent (MailMessage's c_FPB).</summary>
        internal void Decrypt()
        {
            EnvelopedMessage enveloped = OpenEnveloped();
            if (!enveloped.IsKeyAvailable)
                throw new MailException("No certificate with a private key for any recipient of the message was found.");
            enveloped.Decrypt();
            innerContent = Parse(enveloped.Content.Bytes);
        }

        private void SetOpaque(byte[] data, string smimeType)
        {
            SetContent(data, "application/pkcs7-mime", null);
            TransferEncoding = TransferEncoding.Base64;
            ContentType type = ContentType;
            type.Parameters["smime-type"] = smimeType;
            type.Parameters["name"] = "smime.p7m";
            ContentType = type;
            ContentDisposition disposition = new ContentDisposition("attachment");
            disposition.FileName = "smime.p7m";
            ContentDisposition = disposition;
        }

        private static string MicAlg(HashAlgorithmType algorithm)
        {
            switch (algorithm)
            {
                case HashAlgorithmType.MD5: return "md5";
                case HashAlgorithmType.SHA256: return "sha-256";
                case HashAlgorithmType.SHA384: return "sha-384";
                case HashAlgorithmType.SHA512: return "sha-512";
                default: return "sha-1";
            }
        }
    }
}
