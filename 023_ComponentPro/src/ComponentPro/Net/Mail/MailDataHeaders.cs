/*
 * Mail header value classes, each holding one immutable value and implementing IMailHeader's
 * Clone, ToString and Encode. Values given to the public constructors pass through a MailUtils
 * check first. Clone and the internal FromToken factories build headers from an already parsed
 * HeaderToken or existing value, and they go through private constructors that skip that check.
 * Encode writes the value to a TextWriter: tabs in plain, unstructured and message-id values
 * become single spaces, and an address is written between angle brackets.
 */
namespace ComponentPro.Net.Mail {
    using System;
    using System.IO;
    
    
    /// <summary>
    /// Unstructured mail header.
    /// </summary>
    [Serializable]
    class UnstructuredDataHeader : IMailHeader {
        
        /// <summary>
        /// Stored exactly as given; tabs are turned into spaces only when Encode writes the value
        /// out.
        /// </summary>
        private readonly string rawData;
        
        public UnstructuredDataHeader(string data) : this(data, true) {
        }
        
        /// <summary>
        /// The decode flag chooses whether the text is checked by MailUtils.CheckValidText. The
        /// public constructor passes true, while Clone and FromToken pass false because the value
        /// was already accepted or comes from a parsed token. A null value is rejected either way.
        /// </summary>
        private UnstructuredDataHeader(string data, bool decode) {
            if (data == null)
                throw new ArgumentNullException("data");
            if (decode)
                MailUtils.CheckValidText(data, "data", true);
            rawData = data;
        }

        /// <exclude/>
        public IMailHeader Clone() {
            return new UnstructuredDataHeader(rawData, false);
        }

        /// <exclude/>
        public override string ToString() {
            return rawData;
        }

        /// <exclude/>
        public void Encode(TextWriter writer) {
            if (writer == null)
                throw new ArgumentNullException("writer");
            // Uses PlainDataHeader's tab-to-space writer, so both header kinds produce the same
            // output for the same text.
            PlainDataHeader.Encode(writer, rawData);
        }

        internal static IMailHeader FromToken(HeaderToken token) {
            return new UnstructuredDataHeader(token.Value, false);
        }
    }
    
    /// <summary>
    /// Mail address mail header.
    /// </summary>
    /// <remarks>
    /// <p>See <see cref="MailAddress">MailAddress</see> for more information on mail addresses.</p>
    /// </remarks>
    [Serializable]
    class MailAddressDataHeader : IMailHeader {
        
        private readonly MailAddressData data;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ComponentPro.Net.Mail.MailAddressDataHeader"/>class 
        /// with the specified value. 
        /// </summary>
        public MailAddressDataHeader(string address) {
            if (address == null)
                throw new ArgumentNullException("address");
            // Parsing of the address text is left to MailAddressData; only null is rejected here.
            data = new MailAddressData(address);
        }
        
        /// <summary>
        /// Used by Clone and FromToken to wrap address data that already exists, without parsing
        /// any text again.
        /// </summary>
        private MailAddressDataHeader(MailAddressData data) {
            this.data = data;
        }

        /// <exclude/>
        public IMailHeader Clone() {
            return new MailAddressDataHeader(data);
        }
        
        /// <summary>
        /// Gets the string representation of the address.
        /// </summary>
        public string Address { get { return data.ToString(); } }
        
        /// <summary>
        /// Gets the display name of the mailbox.
        /// </summary>
        public string DisplayName { get { if (data.displayName == null) return ""; else return data.displayName; } }
        
        /// <summary>
        /// Gets the local part of the mailbox.
        /// </summary>
        public string LocalPart { get { if (data.localPart == null) return ""; else return data.localPart; } }
        
        /// <exclude/>
        public override string ToString() {
            return data.ToString();
        }

        /// <exclude/>
        public void Encode(TextWriter writer) {
            if (writer == null)
                throw new ArgumentNullException("writer");
            // The angle brackets come from this method; MailAddressData.Encode writes only what
            // lies between them.
            writer.Write("<");
            data.Encode(writer);
            writer.Write(">");
        }

        
        /// <summary>
        /// Parses the token through the MailAddress constructor and keeps only its internal data,
        /// which FromToken then wraps in a new header.
        /// </summary>
        private static MailAddressData GetValue(HeaderToken token) {
            MailAddress address = new MailAddress(token);
            return address.data;
        }
        
        internal static IMailHeader FromToken(HeaderToken token) {
            return new MailAddressDataHeader(GetValue(token));
        }

    }
    
    /// <summary>
    /// Plain data mail header.
    /// </summary>
    [Serializable]
    class PlainDataHeader : IMailHeader {
        
        private readonly string rawData;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ComponentPro.Net.Mail.PlainDataHeader"/> class
        /// with the specified value.
        /// </summary>
        public PlainDataHeader(string value) : this(value, true) {
        }
        
        private PlainDataHeader(string value, bool decode) {
            if (value == null)
                throw new ArgumentNullException("value");
            if (decode)
                MailUtils.CheckValidText(value, "value", true);
            rawData = value;
        }
        
        /// <exclude/>
        public IMailHeader Clone() {
            return new PlainDataHeader(rawData, false);
        }

        /// <exclude/>
        public override string ToString() {
            return rawData;
        }

        /// <exclude/>
        public void Encode(TextWriter writer) {
            if (writer == null)
                throw new ArgumentNullException("writer");
            Encode(writer, rawData);
        }

        /// <summary>
        /// Splits on tab and rejoins with a single space, so each tab becomes exactly one space and
        /// other characters pass through unchanged. For example, "Re:\tHello" is written as "Re:
        /// Hello" and "a\t\tb" as "a  b". Text without tabs yields one member and is written as is.
        /// A null value would fail at Split, but the instance Encode never passes one because the
        /// constructor rejects null.
        /// </summary>
        internal static void Encode(TextWriter writer, string value) {
            string[] members = value.Split('\t');
            for (int i = 0; i < members.Length; i++) {
                if (i > 0)
                    writer.Write(' ');
                writer.Write(members[i]);
            }
        }

        internal static IMailHeader FromToken(HeaderToken token) {
            return new PlainDataHeader(token.Value, false);
        }
    }
    
    /// <summary>
    /// Message id mail header.
    /// </summary>
    [Serializable]
    class MessageIdDataHeader : IMailHeader {                

        private readonly string rawData;

        /// <exclude/>
        public MessageIdDataHeader(string value) : this(value, true) {
        }
        
        /// <summary>
        /// Validation here uses MailUtils.CheckValidMessageId instead of the text check used by the
        /// other headers, and runs only when decode is true.
        /// </summary>
        private MessageIdDataHeader(string value, bool decode) {
            if (value == null)
                throw new ArgumentNullException("value");
            if (decode)
                MailUtils.CheckValidMessageId(value, "value", true);
            rawData = value;
        }

        /// <exclude/>
        public IMailHeader Clone() {
            return new MessageIdDataHeader(rawData, false);
        }
        
        /// <summary>
        /// Gets the raw message id value.
        /// </summary>
        public string Value {
            get {
                return rawData;
            }
        }

        /// <exclude/>
        public override string ToString() {
            return rawData;
        }

        /// <exclude/>
        public void Encode(TextWriter writer) {
            if (writer == null)
                throw new ArgumentNullException("writer");
            // Same tab-to-space rule as PlainDataHeader.Encode, except that each tab-separated
            // piece goes through MimeEncoder.Encode rather than being written directly.
            string[] members = rawData.Split(new char[]{'\t'});
            for (int i = 0; i < members.Length; i++) {
                if (i > 0)
                    writer.Write(' ');
                MimeEncoder.Encode(writer, members[i], true, false);
            }
        }

        internal static IMailHeader FromToken(HeaderToken token) {
            string value = token.Value;
            // Token text is passed through MailUtils.ToPlain before it is stored, unlike the plain
            // and unstructured headers, which keep token.Value as it is.
            value = MailUtils.ToPlain(value);
            return new MessageIdDataHeader(value, false);
        }
    }
}
