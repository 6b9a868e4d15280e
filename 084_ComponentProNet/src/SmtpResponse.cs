#region

using System;
using System.Globalization;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     The parse of Smtp response.
    /// </summary>
    [Serializable]
    class SmtpResponse {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the SmtpResponse class.
        /// </summary>
        internal SmtpResponse() { }

        /// <summary>
        ///     Initializes a new instance of the SmtpResponse class.
        /// </summary>
        /// <param name="message"> The message. </param>
        internal SmtpResponse(string message) {
            Parse(message);
        }

        #endregion

        #region Fields and Constants

        /// <summary>
        ///     The _message.
        /// </summary>
        string _message;

        /// <summary>
        ///     The _number.
        /// </summary>
        int _number;

        /// <summary>
        ///     The _raw.
        /// </summary>
        string _raw;

        #endregion

        #region General Methods

        /// <summary>
        ///     Removes an enhanced status code (such as 2.1.1 or 5.7.0) from the start of the message.
        /// </summary>
        internal void ReparceResponceMessage() {
            int iTemp = _message.IndexOf(' ');
            if (iTemp < 0) iTemp = _message.Length;
            // Strips an enhanced code like "2.1.1" only when its first digit matches the reply
            // group; for "250 2.1.5 Ok" the message becomes "Ok".
            if (iTemp >= 5 && iTemp <= 9 && _message[1] == '.') {
                switch (_message[0]) {
                case '2':
                case '4':
                case '5':
                    if (Group == _message[0] - '0') {
                        string[] subCodes = _message.Substring(2, iTemp - 2).Split('.');
                        if (2 == subCodes.Length)
                            try {
                                _message = iTemp < _message.Length ? _message.Substring(iTemp + 1) : String.Empty;
                            } catch (FormatException) {
                            }
                    }
                    break;
                }
            }
        }

        /// <summary>
        ///     The parse.
        /// </summary>
        /// <param name="response">   The response.</param>
        /// <exception cref="EmailValidatorException"></exception>
        internal void Parse(string response) {
            // The reply must start with three digits; the text after them may be missing.
            var rNumber = response.Substring(0, 3);

            try {
                this._number = int.Parse(rNumber, CultureInfo.InvariantCulture);
                // Skips the separator after the code, which may be a space or '-' on continuation
                // lines.
                _message = response.Length > 4 ? response.Substring(4).Trim() : String.Empty;
                _raw = response;
                ReparceResponceMessage();
            } catch (FormatException ex) {
                throw new EmailValidatorException(ex, EmailValidatorExceptionStatus.InvalidSmtpCode, response);
            }

            // Codes outside 100 to 599 are rejected even if they parse.
            if ((this._number < 100) || (this._number >= 600)) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidSmtpResponse);
            }
        }

        #endregion

        #region General Properties

        /// <summary>
        ///     Gets a value indicating whether Success.
        /// </summary>
        public bool Success => Group == 2 || Group == 3;

        /// <summary>
        ///     Gets the number of Group.
        /// </summary>
        public int Group => _number / 100;

        /// <summary>
        ///     Gets the Raw.
        /// </summary>
        public string Raw {
            get {
                // Raw is rebuilt from code and message only when the response was not parsed from
                // text.
                if (_raw == null)
                    _raw = _number + " " + _message + "\r\n";

                return _raw;
            }
        }

        #endregion
    }
}
