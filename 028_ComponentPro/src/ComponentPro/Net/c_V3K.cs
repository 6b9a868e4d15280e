/*
 * Parses a packet carrying a message text and a language tag, decoding strings with the given
 * encoding.
 */
using System.Text;

namespace ComponentPro.Net
{
    internal class c_V3K
    {
        private readonly string _message;
        private readonly string _language;

        public c_V3K(byte[] buffer, int offset, int count, Encoding encoding)
        {
            c_VSK reader = new c_VSK(buffer, offset, count, encoding);
            // c_DNA runs first; the two strings are then read in packet order, message before
            // language.
            reader.c_DNA();
            _message = reader.c_CRA();
            _language = reader.c_CRA();
        }

        public string c_L8K
        {
            get { return _message; }
        }

        public string c_N8K
        {
            get { return _language; }
        }
    }
}
