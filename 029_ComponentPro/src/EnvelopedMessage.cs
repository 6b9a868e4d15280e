/*
 * Builds, encrypts, decrypts, encodes and parses an enveloped CMS message whose payload is kept as
 * bytes inside a CmsEncryptedContentInfo. The public constructors generate a fresh symmetric key
 * and IV, cache the key and store the plain content. Encrypt and Decrypt then run a cipher from
 * GetCipher over those bytes in place and flip the encrypted flag. Save writes the contentInfo
 * wrapper, which is built around this object as its IAsn1Node. Decode and Load reset all state and
 * feed bytes to an Asn1Decoder that drives BeginElement, GetChild and EndElement. Recipients
 * supply the content key when none is cached, and their certificates are resolved against the
 * originator certificates using recipientMatching.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using ComponentPro;

/// <summary>
/// The encrypted flag says whether encryptedContentInfo.Bytes currently hold ciphertext or
/// plaintext. Encrypt, Decrypt, Save and the Content setter all check it before acting.
/// </summary>
internal class EnvelopedMessage: PkcsCore, IAsn1Node {
      [NonSerialized]
      private CmsContent content;
      [NonSerialized]
      private bool encrypted;
      [NonSerialized]
      private CmsEncryptedContentInfo encryptedContentInfo;
      [NonSerialized]
      private AlgorithmIdentifier contentEncryptionAlgorithm;
      [NonSerialized]
      private SubjectIdentifierKind recipientMatching;
      [NonSerialized]
      private CmsOriginatorInfo originatorInfo;
      [NonSerialized]
      private CmsContentInfo contentInfo;
      [NonSerialized]
      private byte[] contentEncryptionKey;
      [NonSerialized]
      private CmsRecipientCollection recipients;
      [NonSerialized]
      private bool useKeyStore;
      [NonSerialized]
      private CmsAttributeSet unprotectedAttributes;
      [NonSerialized]
      private DerInteger version;

      /// <summary>
      /// Passes nulls, so the three-argument constructor substitutes empty content and its default
      /// algorithm identifier.
      /// </summary>
      public EnvelopedMessage() : this(null, null) {
      }

      /// <summary>
      /// Copy used by Clone. Recipients, the encrypted content info and attributes are cloned, and
      /// the key array is copied. Certificates and CRLs are added to fresh sets as the same
      /// objects.
      /// </summary>
      private EnvelopedMessage(EnvelopedMessage source) {
            version = new DerInteger(0);
            // A new wrapper is built around the copy, so encoding the copy never writes through
            // the source's contentInfo.
            contentInfo = new CmsContentInfo (this, new ObjectIdentifier("1.2.840.113549.1.7.3"));
            originatorInfo = new CmsOriginatorInfo();
            foreach(ComponentPro.Security.Certificates.X509Certificate certificate in source.originatorInfo.Certificates)
                  originatorInfo.Certificates.Add(certificate);
            foreach(Asn1RawElement crl in source.originatorInfo.Crls)
                  originatorInfo.Crls.Add(crl);
            recipients = new CmsRecipientCollection(this);
            foreach(CmsRecipient recipient in source.recipients)
                  recipients.Add(recipient.Clone());
            if (source.encryptedContentInfo != null)
                  encryptedContentInfo = source.encryptedContentInfo.Clone();
            unprotectedAttributes = new CmsAttributeSet();
            foreach(Asn1RawElement attribute in source.unprotectedAttributes)
                  unprotectedAttributes.Add(attribute.Clone());
            if (source.contentEncryptionKey != null)
                  contentEncryptionKey = (byte[]) source.contentEncryptionKey.Clone();
            encrypted = source.encrypted;
            recipientMatching = source.recipientMatching;
            useKeyStore = source.useKeyStore;
      }

      public EnvelopedMessage(CmsContent content) : this(content,
                                 new ObjectIdentifier (
                                 "1.2.840.113549.3.7")) {
      }

      public EnvelopedMessage(CmsContent content, 
                     ObjectIdentifier algorithm) : this(content, 
                                              algorithm, 0) {
      }

      /// <summary>
      /// useKeyStore and recipientMatching are set before Reset, which does not touch them, so they
      /// keep these defaults.
      /// </summary>
      public EnvelopedMessage(CmsContent content, 
            ObjectIdentifier algorithm, 
            int keyLength) {
            useKeyStore = true;
            recipientMatching = SubjectIdentifierKinds.IssuerAndSerialNumber;
            // Reset builds empty collections and leaves encrypted false, so the message starts as
            // plaintext.
            Reset(null);
            if (content == null)
                  content = new CmsContent(new byte[0]);
            if (algorithm == null)
                  algorithm = new ObjectIdentifier("1.2.840.113549.3.7");
            string algorithmOid = algorithm.Value;
            using(CmsContentCipher cipher = new CmsContentCipher(algorithmOid)) {
                  // keyLength is applied only for the single algorithm identifier tested here.
                  // Other algorithms, or a keyLength of 0 or less, keep the cipher's default key
                  // size.
                  if (algorithmOid == "1.2.840.113549.3.2" && 
                  keyLength > 0)
                        cipher.KeyLength = keyLength;
                  cipher.GenerateKey();
                  cipher.GenerateIV();
                  // The AlgorithmIdentifier is built from the cipher after the key and IV exist.
                  // The key is copied out before the using block disposes the cipher.
                  AlgorithmIdentifier algorithmIdentifier = new AlgorithmIdentifier(cipher);
                  contentEncryptionKey = cipher.GetKey();
                  this.content = content;
                  encryptedContentInfo = new CmsEncryptedContentInfo(this.content, algorithmIdentifier);
            }
      }
      /// <summary>
      /// True as soon as one recipient reports it can decrypt the key with the current useKeyStore
      /// setting; false for an empty recipient list.
      /// </summary>
      public bool CanDecryptKey() {
            foreach(Object item in recipients)
                  if (((CmsRecipient) item).CanDecryptKey(useKeyStore))
                        return true;
            return false;
      }

      public EnvelopedMessage Clone() {
            return new EnvelopedMessage(this);
      }
      /// <summary>
      /// State is reset first, so nothing from a previously loaded or built message mixes into the
      /// newly decoded one.
      /// </summary>
      private Stream CreateDecoderStream() {
            Reset(null);
            return new Asn1Decoder(contentInfo);
      }

      public void Decode(byte[] encodedMessage) {
            if (encodedMessage == null)
                  throw new ArgumentNullException("encodedMessage");
            Stream stream = CreateDecoderStream();
            // Closing the stream finishes parsing and triggers the final checks in EndElement.
            stream.Write(encodedMessage, 0, encodedMessage.Length);
            stream.Close();
      }

      /// <summary>
      /// Runs the decryptor over the whole stored buffer in one TransformFinalBlock call and writes
      /// the result back into the same content info.
      /// </summary>
      public void Decrypt() {
            if (!encrypted)
                  throw new CryptographicException(
                  "The message is already decrypted.");
            byte[] data;
            using(CmsContentCipher cipher = GetCipher()) {
                  // A null cipher means neither the cache nor any recipient could yield the
                  // content key.
                  if (cipher == null)
                        throw new CryptographicException(
                        "Cannot retrieve the symmetric key.");
                  using(ICryptoTransform transform = cipher.CreateDecryptor()) {
                        data = encryptedContentInfo.Bytes;
                        data = transform.TransformFinalBlock(
                        data, 0, data.Length);
                  }
            }
            encryptedContentInfo.Bytes = data;
            // Clearing the cache makes the next Content read wrap the decrypted bytes.
            content = null;
            encrypted = false;
      }

      public byte[] GetEncoded() {
            Asn1OutputStream stream = new Asn1OutputStream();
            Save(stream);
            return stream.GetBytes();
      }

      /// <summary>
      /// Mirror of Decrypt, using the encryptor over the plaintext bytes held since construction or
      /// the last Decrypt.
      /// </summary>
      public void Encrypt() {
            if (encrypted)
                  throw new CryptographicException(
                    "The message is already encrypted.");
            using(CmsContentCipher cipher = GetCipher()) {
                  if (cipher == null)
                        throw new CryptographicException(
                          "Cannot retrieve the symmetric key.");
                  using(ICryptoTransform transform = cipher.CreateEncryptor()) {
                        byte[] data = encryptedContentInfo.Bytes;
                        data = transform.TransformFinalBlock(data,
                                 0, data.Length);
                        encryptedContentInfo.Bytes = data;
                        content = null;
                        encrypted = true;
                        return;
                  }
            }
      }

      /// <summary>
      /// Returns null when no key is found. The cipher obtained here is not disposed, unlike in
      /// Encrypt and Decrypt.
      /// </summary>
      public SymmetricAlgorithm GetSymmetricAlgorithm() {
            CmsContentCipher cipher = GetCipher();
            if (cipher == null)
                  return null;
            return cipher.GetAlgorithm();
      }

      /// <summary>
      /// Recipients are asked in list order; the first non-null key wins and is cached. Because the
      /// cache is checked first, later changes to recipients or UseKeyStore do not change the
      /// result.
      /// </summary>
      public byte[] GetContentEncryptionKey() {
            if (contentEncryptionKey != null)
                  return contentEncryptionKey;
            foreach(Object item in recipients) {
                  byte[] key =
                  ((CmsRecipient) item).GetContentEncryptionKey(useKeyStore);
                  if (key != null) {
                        contentEncryptionKey = key;
                        return key;
                  }
            }
            return null;
      }

      /// <summary>
      /// The key lookup happens before the content check, so with no key available this returns
      /// null even if no message has been loaded.
      /// </summary>
      internal CmsContentCipher GetCipher() {
            byte[] key = GetContentEncryptionKey();
            if (key == null)
                  return null;
            if (encryptedContentInfo == null)
                  throw new 
                    CryptographicException(
                    "No message has been loaded yet.");
            CmsContentCipher cipher = encryptedContentInfo.CreateCipher();
            cipher.SetKey(key);
            return cipher;
      }

      /// <summary>
      /// Wipes every piece of message state except useKeyStore and recipientMatching. With a null
      /// argument it creates a new wrapper with the default content type.
      /// </summary>
      internal void Reset(CmsContentInfo info) {
            if (info == null) {
                  info = new CmsContentInfo(this,
                        new ObjectIdentifier("1.2.840.113549.1.7.3"));
            }
            if (recipients != null) {
                  // Old recipients are detached from this message before the list is replaced.
                  // Reading sets SetOwner(this) again.
                  for(int i = 0; 
                        i < recipients.Count; 
                        i++)
                        recipients[i].SetOwner(null);
            }
            
            version = new DerInteger(0);
            originatorInfo = new CmsOriginatorInfo();
            recipients = new CmsRecipientCollection(this);
            encryptedContentInfo = null;
            contentEncryptionAlgorithm = null;
            unprotectedAttributes = new CmsAttributeSet();
            contentEncryptionKey = null;
            encrypted = false;
            content = null;
            
            contentInfo = info;
      }

      /// <summary>
      /// Returns false unless the range holds exactly one encoded element. Otherwise it decodes the
      /// range into a standalone CmsContentInfo and compares its content type with the identifier
      /// used by Reset.
      /// </summary>
      public static bool IsEnvelopedData(byte[] data, 
                                 int offset, 
                                 int count) {
            if (!Asn1Decoder.IsSingleElement (data, offset, count))
                  return false;
            CmsContentInfo info = new CmsContentInfo(true);
            Asn1Decoder.Decode(info, data, offset, count);
            return info.ContentType.Value ==
                               "1.2.840.113549.1.7.3";
      }

      /// <summary>
      /// Closes both the decoder stream, which finishes parsing, and the caller's input stream.
      /// </summary>
      public void Load(Stream input) {
            if (input == null)
                  throw new ArgumentNullException("input");
            Stream stream = CreateDecoderStream();
            CopyStream(input, stream);
            stream.Close();
            input.Close();
      }

      void IAsn1Node.BeginElement(Asn1ElementTag tag, 
                       bool constructed, 
                       int index) {
            // The enveloped structure must arrive as a constructed Sequence; the check is handed
            // any other tag as a mismatch.
            Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
      }

      IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, 
                        bool constructed, 
                        int index) {
            // Child indices 0 to 2 are the version, the recipients and the encrypted content info.
            // 0x10000 and 0x10001 are the originator info and the implicitly tagged attribute set,
            // which match what WriteTo emits. Any other index returns null.
            switch(index) {
                  case 0 : return version;
                  case 1 : return recipients;
                  // A new instance is made on each decode, so EndElement can tell whether the field was
                  // present at all.
                  case 2 :encryptedContentInfo = new CmsEncryptedContentInfo();
                               return encryptedContentInfo;
                  case 0x10000 : return originatorInfo;
                  case 0x10001 :
                        return new Asn1ImplicitTag(unprotectedAttributes, 1, 
                              Asn1ElementTag.Set);
                  default: return null;
            }
      }

      /// <summary>
      /// Runs after all children are read. A missing encrypted content info is rejected, the stored
      /// version decides the encrypted flag, and recipients are attached and matched to
      /// certificates.
      /// </summary>
      void IAsn1Node.EndElement() {
            if (encryptedContentInfo == null)
                  throw new 
                    CryptographicException(
                    "Enveloped data does not contain " +
                    "an encrypted content info.");
            int versionNumber = version.ToInt32();
            // A negative stored version marks a plaintext message; for example -3 gives -1 - (-3)
            // = 2, and encrypted becomes false. Zero or positive values mean the bytes are
            // ciphertext.
            if (versionNumber < 0) {
                  versionNumber = -1 - versionNumber;
                  version = new DerInteger(versionNumber);
                  encrypted = false;
            }
            else
                  encrypted = true;
            // The lookup covers only the originator certificates and is disposed once every
            // recipient has been resolved.
            using(CmsCertificateLookup certificates = new 
                  CmsCertificateLookup(originatorInfo.Certificates)) {
                  foreach(CmsRecipient recipient in recipients) {
                        recipient.SetOwner(this);
                        recipient.ResolveCertificate(certificates, recipientMatching);
                  }
            }
      }

      /// <summary>
      /// Nothing to store, since this node is a constructed sequence whose data goes to its
      /// children.
      /// </summary>
      void IAsn1Node.SetContent(byte[] data, 
                         int offset, 
                         int count) {
      }

      void IAsn1Node.WriteTo(Asn1Writer writer) {
            int versionNumber;
            // Version is 3 if the recipient list reports HasSpecialRecipients. It is 2 when originator info is
            // written, unprotected attributes exist or some recipient has a nonzero Version.
            // Otherwise it is 0.
            if (recipients.HasSpecialRecipients)
                  versionNumber = 3;
            else if (!(originatorInfo.IsEmpty && unprotectedAttributes.Count == 0))
                  versionNumber = 2;
            else {
                  // Reached only with no special recipients, empty originator info and no
                  // attributes; the version rises to 2 if any recipient has a nonzero Version.
                  versionNumber = 0;
                  IEnumerator enumerator = recipients.GetEnumerator();
                  while(enumerator.MoveNext() )
                        if(((CmsRecipient) enumerator.Current).Version != 0) {
                              versionNumber = 2;
                              break;
                        }
            }
            // Plaintext state is encoded by folding the version negative, for example 2 becomes
            // -3, which EndElement reverses.
            if (!encrypted)
                  versionNumber = -1 - versionNumber;
            version = new DerInteger(versionNumber);
            ArrayList array = new ArrayList();
            array.Add(version);
            // Optional parts are written only when they have content, the originator info under
            // implicit tag 0 and the attributes under tag 1, in the order GetChild expects.
            if (!originatorInfo.IsEmpty)
                  array.Add(new Asn1ImplicitTag(originatorInfo, 0, 
                        Asn1ElementTag.Sequence));
            array.Add(recipients);
            array.Add(encryptedContentInfo);
            if (unprotectedAttributes.Count > 0)
                  array.Add(new Asn1ImplicitTag(unprotectedAttributes, 1, 
                        Asn1ElementTag.Set));
            
            writer.WriteConstructed(Asn1ElementTag.Sequence, array);
      }

      /// <summary>
      /// Refuses to write plaintext, so GetEncoded, which goes through Save, also throws until
      /// Encrypt has run.
      /// </summary>
      public void Save(Stream output) {
            if (output == null)
                  throw new ArgumentNullException("output");
            if (!encrypted)
                  throw new CryptographicException(
                    "The message is not encrypted. " +
                    "Call the Encrypt method first.");
            Asn1Writer writer = new Asn1Writer(output);
            // Writing the wrapper encodes the outer content-type structure, with this object
            // supplying the inner sequence.
            writer.Write(contentInfo);
            writer.Flush();
      }

      // 
      // public properties
      //
      public SubjectIdentifierKind RecipientMatching {
            get {
                  return recipientMatching;
            }
            // A changed value re-resolves every recipient's certificate against the originator
            // certificates under the new matching kind.
            set {
                  if ((object)recipientMatching == (object)value)
                        return;
                  recipientMatching = value;
                  using(CmsCertificateLookup certificates = new 
                        CmsCertificateLookup(originatorInfo.Certificates)) {
                        foreach(Object item in recipients) {
                              ((CmsRecipient) item).
                                    ResolveCertificate(certificates, recipientMatching);
                        }
                  }
            }
      }

      public CmsCrlSet Crls {
            get {
                  return originatorInfo.Crls;
            }
      }

      public CmsCertificateSet Certificates {
            get {
                  return originatorInfo.Certificates;
            }
      }

      /// <summary>
      /// Returns a new clone on each read, also kept in the field, so callers cannot alter the
      /// algorithm stored in the encrypted content info. It returns null before anything is loaded.
      /// </summary>
      public AlgorithmIdentifier ContentEncryptionAlgorithm {
            get {
                  if (encryptedContentInfo != null &&
                        encryptedContentInfo.ContentEncryptionAlgorithm != null) {
                        contentEncryptionAlgorithm = encryptedContentInfo.ContentEncryptionAlgorithm.Clone();
                        return contentEncryptionAlgorithm;
                  }
                  return null;
            }
      }

      /// <summary>
      /// While the message is encrypted, the wrapped bytes are the ciphertext; the content is
      /// cached until Encrypt, Decrypt or Reset clears it.
      /// </summary>
      public CmsContent Content {
            get {
                  if (encryptedContentInfo == null)
                        return null;
                  if (content == null) {
                        content = new 
                              CmsContent(encryptedContentInfo.ContentType.Value,
                              encryptedContentInfo.Bytes);
                  }
                  return content;
            }
            // Replaces the encrypted content info with one built from the new content, keeping the
            // old algorithm identifier and so the same key parameters.
            set {
                  if (encrypted)
                        throw new CryptographicException(
                          "Cannot change content of an " +
                          "encrypted message, derypt it first.");
                  content = value;
                  AlgorithmIdentifier algorithm =
                        encryptedContentInfo.ContentEncryptionAlgorithm;
                  encryptedContentInfo = new CmsEncryptedContentInfo(content, algorithm);
            }
      }

      /// <summary>
      /// True if any recipient reports its key as available; false for an empty list.
      /// </summary>
      public bool IsKeyAvailable {
            get {
                  foreach(Object item in recipients)
                        if (((CmsRecipient) item).IsKeyAvailable)
                              return true;
                  return false;
            }
      }

      public bool IsEncrypted {
            get {
                  return encrypted;
            }
      }

      public CmsRecipientCollection Recipients {
            get {
                  return recipients;
            }
      }

      /// <summary>
      /// Read each time recipients are asked for the key. It has no effect once a key is cached.
      /// </summary>
      public bool UseKeyStore {
            get {
                  return useKeyStore;
            }
            set {
                  useKeyStore = value;
            }
      }

      public CmsAttributeSet UnprotectedAttributes {
            get {
                  return unprotectedAttributes;
            }
      }
}
