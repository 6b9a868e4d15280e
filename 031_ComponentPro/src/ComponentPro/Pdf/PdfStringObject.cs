/*
 * Holds a PDF string as text in _value plus a cached byte form in _bytes, and writes it either as
 * a literal string in parentheses or as a hex string in angle brackets. Constructors fill the text
 * from plain text, from hex digits or from bytes; a leading FE FF pair means big-endian UTF-16,
 * and any other bytes map one byte to one character. Bytes builds the byte form on first read and
 * keeps it until the Value setter clears it. EncodeBytes chooses the bytes, escapes or hex-encodes
 * them, encrypts them when the document's security asks for it, and wraps them in delimiters.
 * Decrypt runs the reverse once and strips escapes from UTF-16 results.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Pdf
{
    internal partial class PdfStringObject : PdfObject, IPdfWritable
    {
        #region Internal fields

        /// <summary>
        /// Auto lets GetBytes pick Unicode from NeedsUnicode unless KeepEncoding is set; Ascii and
        /// Unicode force the choice whatever the text holds.
        /// </summary>
        internal enum StringEncodingMode
        {
            Auto,
            Ascii,
            Unicode
        };

        #endregion //Internal fields

        #region Private fields
        /// <summary>
        /// For literal strings, EncodeBytes writes the first character before the data and the
        /// second after it.
        /// </summary>
        public const string LiteralDelimiters = "()";
        /// <summary>
        /// The same pair of delimiters for hex strings, chosen whenever IsHex is true.
        /// </summary>
        public const string HexDelimiters = "<>";
        /// <summary>
        /// Two uppercase hex digits per byte, so ToHex turns {0x0A, 0xFF} into "0AFF".
        /// </summary>
        private const string HexByteFormat = "{0:X2}";

        /// <summary>
        /// Only the hex and byte constructors and ConvertToHex assign it, and they always assign
        /// true.
        /// </summary>
        private bool _isHex;
        private string _value;
        /// <summary>
        /// Cached byte form; null means the next read of Bytes rebuilds it from _value through
        /// GetBytes.
        /// </summary>
        private byte[] _bytes;

        /// <summary>
        /// When true, GetBytes skips Unicode detection and ToUnicodeBytes leaves out the byte-order
        /// mark.
        /// </summary>
        private bool _keepEncoding;

        private StringEncodingMode _encodingMode;
        /// <summary>
        /// Set by the first Decrypt call that has an algorithm, so later calls return at once and
        /// the text is not decrypted twice.
        /// </summary>
        private bool _isDecrypted;
        #endregion

        #region Public properties
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Any change clears the cached bytes and resets the encoding mode to Auto, so the
                // next read of Bytes rebuilds the bytes from the new text with automatic
                // detection.
                if (value != _value)
                {
                    _value = value;
                    _bytes = null;
                    EncodingMode = PdfStringObject.StringEncodingMode.Auto;
                }
            }
        }
        #endregion //Public properties

        #region Internal properties
        internal bool IsHex
        {
            get
            {
                return _isHex;
            }
        }

        /// <summary>
        /// The setter ignores the new value on hex strings, which keep whatever setting they had
        /// before they became hex.
        /// </summary>
        internal bool KeepEncoding
        {
            get
            {
                return _keepEncoding;
            }
            set
            {
                if (!_isHex)
                {
                    _keepEncoding = value;
                }
            }
        }

        internal StringEncodingMode EncodingMode
        {
            get
            {
                return _encodingMode;
            }
            set
            {
                _encodingMode = value;
            }
        }
        #endregion //Internal properties

        public bool IsDecrypted
        {
            get
            {
                return _isDecrypted;
            }
        }

        internal byte[] Bytes
        {
            get
            {
                // The bytes are built only once. Later changes to KeepEncoding or EncodingMode have no effect
                // until Value is set to a new value, because only that setter clears the cache.
                if (_bytes == null)
                {
                    _bytes = GetBytes();
                }

                return _bytes;
            }
        }

        public PdfStringObject()
        {
        }

        /// <summary>
        /// A leading character 65279 is dropped, and Bytes builds the bytes later on demand. Any
        /// other text has its bytes built at once, one per character from the low 8 bits, so "AB"
        /// gives {0x41, 0x42}.
        /// </summary>
        public PdfStringObject(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value.Length > 0 && value[0] == 65279)
            {
                _value = value.Substring(1);
            }
            else 
            {
                _value = value;
                _bytes = ToRawBytes(value);
            }
        }

        /// <summary>
        /// With isRaw false and a non-empty value, the text is read as hex digits and decoded to
        /// bytes. With isRaw true or an empty value, it is kept as the text and the bytes are built
        /// later. Either way the object is written as a hex string.
        /// </summary>
        public PdfStringObject(string value, bool isRaw)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (!isRaw && !(value == string.Empty))
            {
                _bytes = HexToBytes(value);
                // Example: "FEFF0041" packs to FE FF 00 41, the first two bytes select big-endian
                // UTF-16, and the text becomes "A"; without that pair each byte becomes one
                // character.
                if (_bytes.Length >= 2 && _bytes[0] == 254 && _bytes[1] == 255)
                {
                    _value = Encoding.BigEndianUnicode.GetString(_bytes, 2, _bytes.Length - 2);
                }
                else
                {
                    _value = FromRawBytes(_bytes);
                }
            }
            else
            {
                _value = value;
            }
            
            _isHex = true;
        }

        /// <summary>
        /// The array is stored as given, not copied, so later changes the caller makes to it show
        /// up in Bytes. Example: {0x48, 0x69} has no FE FF prefix and becomes "Hi".
        /// </summary>
        public PdfStringObject(byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            _bytes = value;
            if (_bytes.Length >= 2 && _bytes[0] == 254 && _bytes[1] == 255)
            {
                _value = Encoding.BigEndianUnicode.GetString(_bytes, 2, _bytes.Length - 2);
            }
            else
            {
                _value = FromRawBytes(_bytes);
            }
            _isHex = true;
        }

        public static string FromRawBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("stream");
            }

            return FromRawBytes(data, data.Length);
        }

        /// <summary>
        /// Each of the first length bytes becomes the character with the same code, so 0xE9 gives
        /// U+00E9; for characters below 256 this reverses ToRawBytes. A length of zero gives an
        /// empty string, and a length above the array size throws.
        /// </summary>
        internal static string FromRawBytes(byte[] data, int length)
        {
            if (data == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (length > data.Length)
            {
                throw new ArgumentOutOfRangeException("length", "The length can't be more then the array lenght.");
            }

            char[] result = new char[length];
            for (int i = 0, len = length; i < len; i++)
            {
                result[i] = (char)data[i];
            }

            return new string(result);
        }

        /// <summary>
        /// UTF-8 uses one byte per character only for characters below 0x80, so the two counts
        /// match only for pure ASCII text: "abc" gives false, and "café" (4 characters, 5 bytes)
        /// gives true. An empty string gives false.
        /// </summary>
        public static bool NeedsUnicode(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            
            //check for a simple ascii only string
            return !(Encoding.UTF8.GetByteCount(value) == value.Length);
        }

        /// <summary>
        /// Example: "A" with addBom gives FE FF 00 41, and without it 00 41. The preamble is copied
        /// first, and the text is written after it starting at offset bomLength.
        /// </summary>
        public static byte[] ToUnicodeBytes(string value, bool addBom)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            byte[] result;

            //add the length of the byte order mask to the total byte count
            int byteCount = Encoding.BigEndianUnicode.GetByteCount(value);

            byte[] bom = null;
            int bomLength = 0;

            //if requested add byte order mask to outgoing data
            if (addBom)
            {
                bom = Encoding.BigEndianUnicode.GetPreamble();
                bomLength = bom.Length;
                byteCount += bomLength;
            }

            //allocate the return array
            result = new byte[byteCount];

            //push the byte order mask into the array 
            if (addBom)
            {
                bom.CopyTo(result, 0);
            }

            //write value using byte order mask
            Encoding.BigEndianUnicode.GetBytes(value, 0, value.Length, result, bomLength);

            return result;
        }

        /// <summary>
        /// Digits run from the four-digit year down to the seconds on a 24-hour clock, after the
        /// prefix; no time zone offset is added.
        /// </summary>
        public static string FormatDate(DateTime date)
        {
            string result = date.ToString("D:yyyyMMddHHmmss");
            return result;
        }

        /// <summary>
        /// Compares byte by byte as unsigned values and returns the first difference. When one
        /// array is a prefix of the other, it returns the length difference: {1, 2} against {1, 3}
        /// gives -1, and {1, 2} against {1, 2, 0} also gives -1. Reading Bytes builds and caches
        /// the byte form of both objects.
        /// </summary>
        internal static int CompareBytes(PdfStringObject first, PdfStringObject second)
        {
            //compare the raw unencrypted bytes of the strings as raw4 comparison
            byte[] thisBytes = first.Bytes;
            byte[] inBytes = second.Bytes;

            int min = Math.Min(thisBytes.Length, inBytes.Length);

            int result = 0;

            for (int i = 0; i < min; i++)
            {
                byte thisByte = thisBytes[i];
                byte inByte = inBytes[i];
                result = thisByte - inByte;
                if (result != 0)
                {
                    break;
                }
            }

            if (result == 0)
            {
                result = thisBytes.Length - inBytes.Length;
            }

            return result;
        }

        /// <summary>
        /// Explicitly converts a string to a string object
        /// </summary>
        /// <param name="str">The str.</param>
        public static explicit operator PdfStringObject(string str)
        {
            if (str == null)
            {
                throw new ArgumentNullException("str");
            }

            PdfStringObject result = new PdfStringObject(str);

            return result;
        }

        /// <summary>
        /// The payload comes from one of three paths. A literal string rebuilds its bytes through
        /// GetBytes and ignores the Bytes cache. A hex string with no cached bytes writes the
        /// characters of Value as they stand, as after ConvertToHex. A hex string with bytes writes
        /// their hex digits. Literal bytes are escaped here only when the document is not
        /// encrypted, because EncryptData escapes after encrypting. A null document means no
        /// encryption.
        /// </summary>
        internal byte[] EncodeBytes(PdfDocumentBase document)
        {
            byte[] data = null;
            if (!IsHex)
            {
                data = GetBytes();
                Security.PdfDocumentSecurity security = document == null ? null : document.Security;
                if (security == null || !security.IsEncrypted)
                {
                    StringBuilder sbTemplate = new StringBuilder();
                    // A data buffer that starts with the 10-byte marker "ColorFound" is passed on
                    // without escaping. The bytes are shifted left by 10 and the array is shortened
                    // by 10, so the marker is dropped.
                    if (data.Length > 10)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            sbTemplate.Append(Convert.ToChar(data[i]));
                        }
                    }
                    if (sbTemplate.ToString() == "ColorFound")
                    {
                        for (int j = 0; j < data.Length - 10; j++)
                        {
                            data[j] = data[j + 10];
                        }
                        Array.Resize(ref data, data.Length - 10);
                    }
                    else
                    {
                        data = EscapeBytes(data);
                    }
                }
            }
            else if (_bytes == null)
            {
                data = ToRawBytes(Value);
            }
            else
            {
                data = ToRawBytes(ToHex(_bytes));
            }

            // The capacity covers the payload plus the two delimiter bytes.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(data.Length + 2);

            string nums = IsHex ? HexDelimiters : LiteralDelimiters;

            // Stays true only when every byte left after encryption is an ASCII hex digit.
            bool execBrackets = true;
            // Encryption runs before the hex-digit check, so the check sees the bytes that will
            // actually be written.
            data = EncryptData(data, document);
            for (int i = 0; i < data.Length; i++)
            {
                // If any byte is not an ASCII hex digit, hex data is hex-encoded once more.
                if (!(data[i] >= 48 && data[i] <= 57 || (data[i] >= 65 && data[i] <= 70 || data[i] >= 97 && data[i] <= 102)))
                { execBrackets = false; break; }
            }
            // Example: a hex string whose encrypted payload is {0x1F} fails the check and is
            // written as the two characters "1F" inside angle brackets. Literal strings are never
            // re-encoded, whatever the check found.
            if (IsHex && !execBrackets)
            {
                data = ToRawBytes(ToHex(data));
            }
            ms.WriteByte((byte)nums[0]);
            ms.Write(data, 0, data.Length);
            ms.WriteByte((byte)nums[1]);
            byte[] result = ms.ToArray();
            ms.Close();
            return result;
        }

        private static byte[] ToRawBytes(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Keeps only the low 8 bits of each character; for example U+0141 becomes 0x41. Use
            // ToUnicodeBytes for text that needs more than 8 bits.
            byte[] result = new byte[value.Length];

            for (int i = 0, len = value.Length; i < len; i++)
            {
                result[i] = (byte)value[i];
            }

            return result;
        }

        /// <summary>
        /// A null array gives an empty string instead of throwing; an empty array gives one too.
        /// </summary>
        internal static string ToHex(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0, len = data.Length; i < len; i++)
            {
                sb.AppendFormat(HexByteFormat, data[i]);
            }

            return sb.ToString();
        }


        /// <summary>
        /// With no document, no security object or encryption turned off, the same array comes back
        /// untouched. Otherwise the encrypted bytes are escaped before they are returned, so
        /// callers must not escape them again.
        /// </summary>
        private byte[] EncryptData(byte[] data, PdfDocumentBase document)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Security.PdfDocumentSecurity security = document == null ? null : document.Security;

            if (security == null || !security.IsEncrypted)
            {
                return data;
            }

            // The document's current object number is passed along with the data to Crypt.
            long objNum = document.PdfWriteState.ObjectNumber;
            data = security.Algorithm.Crypt(objNum, data, true);
            return EscapeBytes(data);
        }

        /// <summary>
        /// Only bytes 40, 41, 92 and 62 get a backslash in front of them, and 13 is written as a
        /// backslash followed by 'r'. Every other value, including 0 and bytes above 127, is copied
        /// unchanged. Example: the bytes of "a(b" become a, backslash, (, b.
        /// </summary>
        internal static byte[] EscapeBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            byte ch;
            for (int i = 0, len = data.Length; i < len; i++)
            {
                ch = data[i];

                switch (ch)
                {
                    case 40:
                    case 41:
                        ms.WriteByte((byte)'\\');
                        ms.WriteByte(ch);
                        break;
                    case 13:
                        ms.WriteByte((byte)'\\');
                        ms.WriteByte((byte)'r');
                        break;
                    case 92:
                    case 62:
                        ms.WriteByte((byte)'\\');
                        ms.WriteByte(ch);
                        break;
                    // Every case from here on falls through to default and copies the byte
                    // unchanged; the list does not change the result.
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 59:
                    case 60:
                    case 61:
                    case 63:
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 93:
                    case 94:
                    case 95:
                    case 96:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                    case 103:
                    case 104:
                    case 105:
                    case 106:
                    case 107:
                    case 108:
                    case 109:
                    case 110:
                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 118:
                    case 119:
                    case 120:
                    case 121:
                    case 122:
                    case 123:
                    case 124:
                    case 125:
                    case 126:
                    case 127:
                    default:
                        ms.WriteByte(ch);
                        break;
                }
            }

            byte[] result = PdfStreamObject.ToBytes(ms);
            ms.Close();
            return result;
        }

        /// <summary>
        /// Helper function to convert hex string to an array of
        /// bytes.  This function automatically strips the delimiters
        /// "&lt;'&gt;" provided with the hex string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The array of bytes representing this hex string.</returns>
        public byte[] HexToBytes(string value)
        {
            List<byte> resultStr = new List<byte>(value.Length);

            foreach (char hChar in value)
            {
                if (Char.IsLetterOrDigit(hChar))
                {
                    byte hb = HexCharToByte(hChar);
                    resultStr.Add(hb);
                }
            }
            byte[] result = PackNibbles(resultStr);
            return result;
        }

        /// <summary>
        /// Convert a single hex character to its binary counterpart
        /// </summary>
        /// <param name="hexChar"></param>
        /// <returns></returns>
        private byte HexCharToByte(char hexChar)
        {
            //Convert single hex to binary equivalent 00 thru 0f
            byte tb = 0;
            // Any character outside 0-9, A-F and a-f falls through all three tests and yields 0.
            if ((hexChar >= '0') && (hexChar <= '9'))
                tb = (byte)(hexChar - '0');
            else if ((hexChar >= 'A') && (hexChar <= 'F'))
                tb = (byte)((hexChar - 'A')+ 10);
            else if ((hexChar >= 'a') && (hexChar <= 'f'))
                tb = (byte)(hexChar - 'a' + 10);
            return tb;
        }

        /// <summary>
        /// Helper function to convert an input list of 4 bit bytes coming in
        /// a single 8 bit byte 2 to 1.
        /// </summary>
        /// <param name="nibbles">The input character array.</param>
        /// <returns>The resulting byte array.</returns>
        private byte[] PackNibbles(List<byte> nibbles)
        {
            // Nibbles pair up as high then low, and an odd count leaves the last one as a high
            // nibble with a zero low half. Example: [4, 1, 0xA] gives {0x41, 0xA0}.
            byte q = 0;
            bool first = true;

            List<byte> resultStr = new List<byte>(nibbles.Count / 2 + 1);

            foreach (byte b in nibbles)
            {
                if (first)
                {
                    // The first nibble of a pair moves to the upper four bits.
                    q = (byte)(b << 4);
                    first = false;
                }
                else
                {
                    q += b;
                    resultStr.Add(q);
                    first = true;
                }
            }
                
            // Flushes a trailing unpaired nibble, which was already shifted into the high half.
            if (!first)
            {
                resultStr.Add(q);
            }

            return resultStr.ToArray();
        }

        /// <summary>
        /// Converts the value to a buffer, detecting whether it should be Unicode encoded.
        /// </summary>
        private byte[] GetBytes()
        {
            //if it's not libary user defined
            //don't change encoding
            bool isUnicode = !KeepEncoding && NeedsUnicode(_value);

            //OR they may manually
            //override this behaviour;

            if (EncodingMode == StringEncodingMode.Ascii)
            {
                // An explicit Ascii or Unicode mode overrides the automatic choice made above,
                // even when KeepEncoding is true.
                isUnicode = false;
            }
            else if (EncodingMode == StringEncodingMode.Unicode)
            {
                isUnicode = true;
            }

            return GetBytes(isUnicode);
        }

        /// <summary>
        /// Unicode means big-endian UTF-16, with a leading byte-order mark unless KeepEncoding is
        /// set. Otherwise each character keeps only its low 8 bits.
        /// </summary>
        private byte[] GetBytes(bool isUnicode)
        {
            byte[] buffer = isUnicode ? ToUnicodeBytes(_value, !KeepEncoding) : ToRawBytes(_value);
            return buffer;
        }

        /// <summary>
        /// The writer's document supplies the security settings, and EncodeBytes treats a null
        /// document as unencrypted.
        /// </summary>
        public void Write(PdfObjectWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.Write(EncodeBytes(writer.Document));
        }

        /// <summary>
        /// The bytes GetBytes would write become two hex digits each in Value, so "A" becomes "41".
        /// Setting Value clears the cache and resets EncodingMode to Auto. _isHex is set
        /// afterwards, so EncodeBytes takes the path that writes Value's characters as they are. A
        /// string that is already hex is left alone.
        /// </summary>
        internal void ConvertToHex()
        {
            if (!IsHex)
            {
                byte[] data = GetBytes();
                Value = ToHex(data);
                _isHex = true;
            }
        }

        /// <summary>
        /// Lets code outside this class use the private ToRawBytes conversion, including its
        /// low-8-bit truncation.
        /// </summary>
        internal static byte[] GetRawBytes(string data)
        {
            return ToRawBytes(data);
        }

        /// <summary>
        /// The 2-byte byte-order mark at the start of the text is skipped. Then each backslash that
        /// comes before one of the bytes EscapeBytes escapes is removed, and the rest is decoded with the
        /// given encoding. The result no longer includes the mark.
        /// </summary>
        private void Unescape(ref string text, Encoding encoding)
        {
            byte[] encodedBytes = GetRawBytes(text.Substring(2));
            // Each time a backslash is removed, the array is rebuilt one byte shorter and i is
            // stepped back, so the byte that moved into position i is checked next. Example: the
            // bytes \ ( become (. The loop stops before the last byte, so a trailing backslash
            // stays.
            for (int i = 0; i < encodedBytes.Length - 1; i++)
            {
                if (encodedBytes[i] == '\\')
                {
                    if ((encodedBytes[i + 1] == '(' || encodedBytes[i + 1] == ')' || encodedBytes[i + 1] == '\r' || encodedBytes[i + 1] == '>' || encodedBytes[i + 1] == '\\'))
                    {
                        for (int j = i; j < encodedBytes.Length - 1; j++)
                        {
                            encodedBytes[j] = encodedBytes[j + 1];
                        }

                        byte[] newBytes = new byte[encodedBytes.Length - 1];
                        Buffer.BlockCopy(encodedBytes, 0, newBytes, 0, encodedBytes.Length - 1);
                        encodedBytes = newBytes;
                        i--;
                    }
                }
            }

            text = encoding.GetString(encodedBytes, 0, encodedBytes.Length);
        }

        bool IPdfWritable.c_R8O
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Does nothing for a null algorithm or on a second call. The text is first turned into one
        /// character per cached byte. Crypt with false then replaces it with the decrypted bytes,
        /// one character per byte. If the result starts with either UTF-16 byte-order mark,
        /// Unescape removes the mark and the escapes and decodes with the matching byte order.
        /// </summary>
        public void Decrypt(PdfEncryptionAlgorithm algorithm, long objectNumber) 
        {
            if (algorithm != null && !_isDecrypted)
            {
                _isDecrypted = true;
                // Setting the text clears the cached bytes, and the next read of Bytes rebuilds
                // them from this text. That way the decryption input matches the current value.
                Value = FromRawBytes(Bytes);
                // This is the same Crypt call that EncryptData makes with true, here made with
                // false and the caller's object number.
                Value = FromRawBytes(algorithm.Crypt(objectNumber, Bytes, false));

                // Encoding.Unicode's preamble is FF FE and BigEndianUnicode's is FE FF; each is
                // turned into a two-character string to compare with the start of Value.
                byte[] uniID = Encoding.Unicode.GetPreamble();
                string uniIDString = FromRawBytes(uniID);
                byte[] bigID = Encoding.BigEndianUnicode.GetPreamble();
                string bigIDString = FromRawBytes(bigID);
                // At least two characters are needed for the Substring calls here and in Unescape.
                if (Value.Length > 1)
                {
                    if (Value.Substring(0, 2).Equals(uniIDString))
                    {
                        // Unescape writes _value directly and skips the setter, so this step
                        // touches neither the byte cache nor EncodingMode.
                        Unescape(ref _value, Encoding.Unicode);
                    }
                    else if (Value.Substring(0, 2).Equals(bigIDString))
                    {
                        Unescape(ref _value, Encoding.BigEndianUnicode);
                    }
                }
            }
        }

        private enum StringKind
        {
            Literal,
            Hex
        }
    }
}
