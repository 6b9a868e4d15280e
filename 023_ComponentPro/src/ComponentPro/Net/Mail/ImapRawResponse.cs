/*
 * Parses one IMAP response line into a tree of items. Atoms and quoted strings become strings, NIL
 * becomes null, literals become byte arrays taken from the response, and parenthesized lists
 * become nested ImapRawResponse objects. Nested lists are parsed by recursive constructor calls
 * that share one reader, so the reader passes through the text only once.
 */
using System;
using System.Collections;
using System.Text;

namespace ComponentPro.Net.Mail
{
    internal class ImapRawResponse
    {
        private readonly ArrayList items;
        private readonly Encoding encoding;

        public static ImapRawResponse Parse(string text, ImapResponse response, Encoding encoding)
        {
            return new ImapRawResponse(new c_KM(text), response, false, encoding);
        }

        /// <summary>
        /// A top-level parse runs to the end of the text and rejects a stray ')'. A nested parse
        /// must start at '(' and returns only at its matching ')', so text that ends inside a list
        /// throws. Example: A (B C) NIL gives "A", a child holding "B" and "C", and null.
        /// </summary>
        private ImapRawResponse(c_KM reader, ImapResponse response, bool nested, Encoding encoding)
        {
            if (nested)
            {
                if (reader.c_LQF != '(')
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                reader.c_DV();
            }
            reader.c_NQF();
            items = new ArrayList();
            this.encoding = encoding;
            while (!reader.c_OQF)
            {
                string s;
                switch (reader.c_LQF)
                {
                    case ')':
                        if (!nested)
                            throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                        reader.c_DV();
                        return;
                    case '(':
                        ImapRawResponse child = new ImapRawResponse(reader, response, true, this.encoding);
                        items.Add(child);
                        break;
                    case '{':
                        // The length announced in the braces sets how many bytes are taken from
                        // the response; the bytes are stored undecoded, and GetString decodes them
                        // later with the stored encoding.
                        int length = reader.c_PQF();
                        byte[] bytes = response.c_ROF(length);
                        items.Add(bytes);
                        break;
                    case '"':
                        s = reader.c_QQF();
                        items.Add(s);
                        break;
                    default:
                        s = reader.c_RQF();
                        // String.Compare here is case-sensitive, so only the uppercase atom NIL
                        // becomes null, while "nil" stays a string.
                        if (String.Compare(s, "NIL") == 0)
                            items.Add(null);
                        else
                            items.Add(s);
                        break;
                }
                reader.c_NQF();
            }
            if (nested)
            {
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
            }
        }

        public int Count
        {
            get
            {
                return items.Count;
            }

        }

        public object GetItem(int index)
        {
            return items[index];
        }

        public string GetString(int index)
        {
            return ConvertToString(items[index], encoding);
        }

        public string GetString(int index, bool decode)
        {
            string text = GetString(index);
            // MIME header decoding runs only when requested and when the item is not null.
            if (decode && text != null)
                text = MailHeader.DecodeMimeHeader(text);
            return text;
        }

        /// <summary>
        /// Strings are returned unchanged and byte arrays are decoded whole; anything else,
        /// including null items from NIL and nested lists, yields null.
        /// </summary>
        public static string ConvertToString(Object value, Encoding encoding)
        {
            string text = value as string;
            if (text != null)
                return text;

            byte[] b = value as byte[];
            if (b != null)
                return encoding.GetString(b, 0, b.Length);

            return null;
        }
    }
}
