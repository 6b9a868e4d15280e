/*
 * Splits a Content-Type value into its media type, stored under "media-type", and the name=value
 * parameters separated by ';'. Quotes and whitespace are trimmed, and keys are case-sensitive. A
 * null input makes the indexer return null for every key.
 */
using System.Collections.Generic;

namespace ComponentPro.Mail
{
    internal class ContentTypeParser
    {
        private Dictionary<string, string> _values;

        private string _text;

        private int _position;

        public string this[string key]
        {
            get
            {
                if (_values == null) {
                    return null;
                }
                return _values.TryGetValue(key, out _text) ? _text : null;
            }
        }

        public ContentTypeParser(string contentType)
        {
            if (contentType == null) {
                return;
            }

            _text = contentType.Trim();

            _values = new Dictionary<string, string>();
            // For example, "text/plain; charset=\"utf-8\"" gives media-type "text/plain" and
            // charset "utf-8". A repeated parameter name makes Add throw.
            _values.Add("media-type", ReadToken(';'));
            while (_position < _text.Length) {
                string name = ReadToken('=');
                _values.Add(name, ReadToken(';'));
            }
        }

        string ReadToken(char separator)
        {
            string token;
            int index = _text.IndexOf(separator, _position);
            if (index < 0) {
                token = _text.Substring(_position);
                _position = _text.Length;
            }
            else {
                token = _text.Substring(_position, index - _position);
                _position = index + 1;/*set position after the separator*/
            }

            // Trims whitespace, then quote characters, then any whitespace that was inside the
            // quotes.
            return token.Trim().Trim(new[] {'\"','\''}).Trim();
        }
    }
}
