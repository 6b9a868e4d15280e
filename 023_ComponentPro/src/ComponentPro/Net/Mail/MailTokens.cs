/*
 * Immutable string tokens used in mail parsing. MailToken stores the text and reports its length,
 * while the AsciiDataToken and StringToken variants store the text after MailUtils.ToPlain
 * conversion.
 */
namespace ComponentPro.Net.Mail {
    using System;
    
    [Serializable]
    abstract class MailToken {
        private readonly string token;
        
        protected MailToken(string token) {
            this.token = token;
        }
        
        /// <exclude/>
        public override string ToString() {
            return token;
        }

        /// <exclude/>
        public virtual int Length { get { return token.Length; } }
    }
    
    [Serializable]
    class DataToken : MailToken {

        public DataToken(string data) : base(data) {
        }
    }
    
    [Serializable]
    class AsciiDataToken : DataToken {
        
        private AsciiDataToken(string data) : base(data) {
        }
        
        /// <exclude/>
        public static MailToken FromToken(MailToken data) {
            // Returns the original token when ToPlain leaves the text unchanged, so a new
            // AsciiDataToken is allocated only when the conversion altered something.
            string s = data.ToString();
            string result = MailUtils.ToPlain(s);
            if (s == result)
                return data;
            return new AsciiDataToken(result);
        }
    }
    
    [Serializable]
    class StringToken : MailToken {
        public StringToken(string data): base(MailUtils.ToPlain(data)) {
        }
    }
}
