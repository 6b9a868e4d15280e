/*
 * Holds one FTP server reply as a three-digit code, its text and the raw reply. The public
 * constructor and Parse keep the code within 100–599, while Reset and SetCode can set other
 * values, and RawResponse rebuilds the raw text on demand when none is stored.
 */
using System;

namespace ComponentPro.Net {
    public class FtpResponse
    {
        int code;
        string description;
        string raw;

        internal FtpResponse() {
        }

        public FtpResponse(int code, string description, string raw) {
            if (code < 100 || code >= 600) {
                throw new ArgumentOutOfRangeException("code", code, "Argument is out of range of valid values.");
            }
            this.code = code;
            this.description = description;
            this.raw = raw;
        }

        internal FtpResponse Copy() {
            // Constructs with 200 to pass the range check, then the initializer restores the real
            // code, so even a reset code of 0 can be copied.
            return new FtpResponse(200, description, raw){code = code};
        }
        internal void SetCode(int newCode) {
            this.code = newCode;
        }
        internal void Reset() {
            code = 0;
            description = null;
            raw = null;
        }
        /// <summary>
        /// For "331 Need password" the code is 331 and the description is the trimmed text from
        /// index 4 up to length. A short line or a non-numeric code becomes an FtpException.
        /// </summary>
        internal void Parse(string line, int length) {
            try {
                code = int.Parse(line.Substring(0, 3));
                description = line.Substring(4, length - 4).Trim();
                raw = null;
            }
            catch {
                throw new FtpException("Invalid FTP code.", FtpExceptionStatus.InvalidResponse);
            }
            if (code < 100 || code >= 600) {
                throw new FtpException(string.Format("Invalid FTP response ({0}).", "D"), FtpExceptionStatus.InvalidResponse);
            }
        }
        /// <summary>
        /// A stored description wins. Otherwise the text starts after the indent and the four code
        /// characters and drops the last two characters, so indent 0 with "220 Ready\r\n" gives
        /// "Ready".
        /// </summary>
        internal void SetRawResponse(string rawText, int indent) {
            if (string.IsNullOrEmpty(description)) {
                description = rawText.Substring(indent + 4, rawText.Length - indent - 6);
            }
            raw = rawText;
        }
        public int Code {
            get { return code; }
        }
        public string Description {
            get { return description; }
        }
        /// <summary>
        /// The reply class comes from the first digit, for example 331 / 100 = 3.
        /// </summary>
        public int Group {
            get { return code / 100; }
        }
        public string RawResponse {
            get {
                if (raw == null) {
                    raw = string.Concat(code, " ", description, "\r\n");
                }
                return raw;
            }
        }
    }
}
