/*
 * Parses one SMTP reply line into a numeric code and message text, removing an enhanced status
 * prefix such as 5.1.1 when its class digit matches the reply's category. Category and IsPositive
 * are derived from the code, while Raw returns the received text or, for an instance built empty,
 * rebuilds a line from code and message.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a response received from an SMTP server.
    /// </summary>
    [Serializable()]
    internal class SmtpResponse
    {
        private int _code;
        private string _message;
        private string _raw;

        internal SmtpResponse()
        {
        }

        internal SmtpResponse(string response)
        {
            Parse(response);
        }

        internal void StripEnhancedStatusCode()
        {
            // The first word ends at the first space, or at the end of the message when there is
            // none; it must be 5 to 9 characters long, as "5.1.1" is.
            int i = _message.IndexOf(' ');
            if (i < 0)
                i = _message.Length;
            if (i >= 5 && i <= 9)
            {
                // check if it's an enhanced response code
                if (_message[1] == '.')
                {
                    switch (_message[0])
                    {
                        case '2':
                        case '4':
                        case '5':
                            // Strips the prefix only when its class digit equals the category:
                            // "5.1.1" on a 550 reply, but not on a 250 reply.
                            if (Category == ((int)_message[0]) - '0')
                            {
                                String[] parts = _message.Substring(2, i - 2).Split(new char[] {'.'});
                                // Needs exactly two parts after the class, so "2.1.0" gives
                                // {"1","0"} and passes while "2.1" fails.
                                if (parts.Length == 2)
                                {
                                    try
                                    {
                                        // Keeps the text after the separating space, or an empty
                                        // string when the prefix was the whole message.
                                        _message = i < _message.Length ? _message.Substring(i + 1) : string.Empty;
                                    }
                                    catch (FormatException) { }
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Expects three digits, then a separator and the text; a bare code leaves an empty
        /// message.
        /// </summary>
        internal void Parse(string response)
        {
            // parse the response code
            string temp = response.Substring(0, 3);
            try
            {
                // For "550 5.1.1 No such user" the code is 550 and the message is "5.1.1 No such
                // user", which StripEnhancedStatusCode shortens to "No such user".
                _code = Int32.Parse(temp, NumberStyles.Integer, CultureInfo.InvariantCulture);
                // Skips index 3 whatever character it holds, so a continuation line "250-SIZE"
                // keeps "SIZE".
                _message = response.Length > 4 ? response.Substring(4).Trim() : string.Empty;
                // Raw keeps the full text, before the prefix is stripped.
                _raw = response;

                StripEnhancedStatusCode();
            }
            catch (FormatException e)
            {
                throw new EmailValidatorException(e, EmailValidatorExceptionStatus.InvalidSmtpCode, temp);
            }

            // validate the response code
            if (_code < 100 || _code >= 600)
                throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidSmtpResponse);
        }

        public int Category
        {
            get { return _code / 100; }
        }

        public string Raw
        {
            get
            {
                // Only an instance made with the parameterless constructor reaches this point with
                // a null value.
                if (_raw == null)
                    _raw = _code + " " + _message + "\r\n";
                return _raw;
            }
        }

        public bool IsPositive
        {
            // Both 2xx and 3xx count as positive; 3xx is the class SMTP uses for the go-ahead
            // after DATA.
            get { return this.Category == 2 || this.Category == 3; }
        }
    }
}
