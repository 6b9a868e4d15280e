namespace ComponentPro.Net.Mail {
    using System;
    using System.Collections;
    using System.Text;
    using System.Globalization;
    using System.Security.Cryptography;

    /// <summary>
    /// Handles one Digest-MD5 exchange: the challenge is parsed once, CreateResponse builds the
    /// reply, and VerifyServerResponse checks the server's rspauth against a value saved while
    /// building it.
    /// </summary>
    internal class DigestMd5Client {
        public const string EncodingNotSupportedMessage = "Digest-MD5 credentials cannot be fully encoded using Latin-1 and the server doesn't support any other encoding.";
        public const string NoQopMessage = "Server offers no recognizable Digest-MD5 quality-of-protection value.";
        private string[] challengeParts;
        private readonly Hashtable qopRanks;
        private string challengeText = "";
        private string serviceName = "";
        private string clientNonce = "";
        private string expectedResponseAuth = "";
        private readonly MD5 md5;

        public DigestMd5Client(string encodedChallenge, string service) {
            // Parse the challenge.
            byte[] challenge = Convert.FromBase64String(encodedChallenge);
            // Each byte becomes the char with the same code, so the challenge is read as Latin-1
            // text.
            challengeText = ToByteString(challenge);
            challengeParts = SplitChallenge(challengeText);
            serviceName = service;
            md5 = MD5.Create();

            // Build a random hex cnonce from a random GUID repeated three 
            // times, with its '-' characters removed.

            byte[] nonceBytes = new byte[16];
            RandomNumberGenerator.Create().GetBytes(nonceBytes);
            Guid nonceGuid = new Guid(nonceBytes);
            // GetParameter reads challengeParts, so this must come after the split above.
            string nonce = GetParameter("nonce");
            string nonceRandom = nonceGuid.ToString() + nonceGuid.ToString() + 
             nonceGuid.ToString();
            // Each GUID gives 32 hex digits once the dashes go, so 96 in all. A server nonce
            // longer than that makes the Substring below throw ArgumentOutOfRangeException, and an
            // empty one gives an empty cnonce.
            nonceRandom = nonceRandom.Replace("-", "");

            // Make the string the same length as the nonce.
            clientNonce = nonceRandom.Substring(0, nonce.Length);
            // Higher rank wins in SelectQop; names match ignoring case under the current culture.
            qopRanks = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
            qopRanks.Add("auth", 1);
            qopRanks.Add("auth-int", 2);
            qopRanks.Add("auth-conf", 3);
        }

        /// <summary>
        /// Call before VerifyServerResponse: computing the response value also stores the expected
        /// rspauth.
        /// </summary>
        public string CreateResponse(string userName, string password) {
            StringBuilder response = new StringBuilder();
            string charset = GetParameter("charset");
            string authzid = GetParameter("authzid");
            string realm = GetParameter("realm");
            string nonce = GetParameter("nonce");
            string cnonce = clientNonce;
            string qop = SelectQop();
            string digestUri = serviceName + "/" + realm;
            // Must equal the nonce count hashed in ComputeResponseValue.
            string nonceCount = "00000001";
            string cipher = GetParameter("cipher");
            // Computed before any text is appended, so a CryptographicException from SelectQop or
            // ToLatin1 is raised before any output exists.
            string r = ComputeResponseValue(userName, password);

            if (charset.Length > 0) {
                response.Append("charset=" + charset + ",");
            }
            response.Append("username=\"" + userName + "\"");
            if (realm.Length > 0) {
                response.Append(",realm=\"" + realm + "\"");
            }
            if (nonce.Length > 0) {
                response.Append(",nonce=\"" + nonce + "\"");
            }
            if (nonceCount.Length > 0) {
                response.Append(",nc=" + nonceCount);
            }
            if (cnonce.Length > 0) {
                response.Append(",cnonce=\"" + cnonce + "\"");
            }
            if (digestUri.Length > 0) {
                response.Append(",digest-uri=\"" + digestUri + "\"");
            }
            // The response field is always written and never quoted, unlike the optional fields
            // around it.
            response.Append(",response=" + r);
            if (qop.Length > 0) {
                response.Append(",qop=" + qop);
            }
            if (cipher.Length > 0) {
                response.Append(",cipher=" + cipher);
            }
            if (authzid.Length > 0) {
                response.Append(",authzid=\"" + authzid + "\"");
            }

            // Encode the completed response in Base64 and return it.
            return EncodeBase64(response.ToString());
        }

        /// <summary>
        /// Parses the qop value(s) of the server's challenge and returns the 
        /// highest-valued qop that we fully support.
        /// </summary>
        /// <returns>Contains qop options which we support.  An empty string is 
        /// returned if the server offers no qop value.</returns>
        private string SelectQop() {
            string s = GetParameter("qop");
            if (s.Length == 0) {
                return s;
            }

            // If there are multiple qops available, we pick the highest-valued 
            // supported qop.

            char[] delimiters = new char[] { ' ', '\t', '\r', '\n', ',' };
            // Runs of whitespace yield empty entries, skipped below. Example: "auth auth-int"
            // gives auth-int, rank 2 beating rank 1.
            string[] qops = s.Split(delimiters);
            string s2 = "";
            int currentVal = 0;
            for (int i = 0; i < qops.Length; i++) {
                string qop = qops[i];
                if (qop.Length <= 0) {
                    continue;
                }
                object value = qopRanks[qop];
                if (value == null) {
                    continue;
                }
                int val = (int)value;
                if (val > currentVal) {
                    s2 = qop;
                    currentVal = val;
                }
            }
            // Reached when qop values were offered but none is in qopRanks.
            if (currentVal == 0) {
                throw new CryptographicException(NoQopMessage);
            }
            return s2;
        }

        /// <summary>
        /// Base64 encodes the specified string using the proper character 
        /// encoding.
        /// </summary>
        /// <param name="text"> The string to Base64 encode.</param>
        /// <returns> The Base64 encoded string.</returns>
        private string EncodeBase64(string text) {
            string charset = GetParameter("charset");
            // Any charset value switches the encoding to UTF-8, whatever it names; without one the
            // reply is Latin-1.
            string s = charset.Length == 0 ? "iso-8859-1" : "utf-8";
            Encoding encoding = Encoding.GetEncoding(s);
            byte[] bytes = encoding.GetBytes(text);
            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Converts the specified bytes into a hexadecimal string in lower case.
        /// </summary>
        /// <param name="data"> The byte array to convert.</param>
        /// <returns> A hex string.</returns>
        private static string ToHex(byte[] data) {
            // Example: bytes {0xAB, 0x01} give "ab01"; a 16-byte digest gives 32 chars.
            return BitConverter.ToString(data).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns hex MD5(hex A1 : nonce : nc : cnonce : qop : hex A2), where A1 starts with the
        /// raw MD5 of user:realm:password and A2 is "AUTHENTICATE:" plus digest-uri. The expected
        /// rspauth is the same hash with A2 lacking "AUTHENTICATE".
        /// </summary>
        private string ComputeResponseValue(string userName, string password) {
            string authzid = GetParameter("authzid");
            string realm = GetParameter("realm");
            string nonce = GetParameter("nonce");
            string cnonce = clientNonce;
            string nonceCount = "00000001";
            string digestUri = serviceName + "/" + realm;
            string qop = SelectQop();

            // Credentials that round-trip through Latin-1 become one char per byte; others pass
            // only when the server sent a charset, otherwise this throws.
            userName = ToLatin1(userName);
            password = ToLatin1(password);

            string s = userName + ":" + realm + ":" + password;
            byte[] bytes = md5.ComputeHash(ToBytes(s));
            // The digest stays raw, one char per byte, rather than hex.
            s = ToByteString(bytes);
            s = s + ":" + nonce + ":" + cnonce;
            if (authzid.Length > 0) {
                s = s + ":" + authzid;
            }
            string s2 = null, s3 = null;
            // auth-int and auth-conf append a colon and 32 zero digits to both A2 strings; any
            // other qop, empty included, hashes like auth.
            switch (qop.ToLower(CultureInfo.InvariantCulture)) {
                case "auth" : {
                    s2 = "AUTHENTICATE:" + digestUri;
                    s3 = ":" + digestUri;
                    break;
                }
                case "auth-int":
                case "auth-conf" : {
                    s2 = "AUTHENTICATE:" + digestUri + ":00000000000000000000000000000000";
                    s3 = ":" + digestUri + ":00000000000000000000000000000000";
                    break;
                }
                default : {
                    s2 = "AUTHENTICATE:" + digestUri;
                    s3 = ":" + digestUri;
                    break;
                }
            }

            bytes = md5.ComputeHash(ToBytes(s));
            s = ToHex(bytes);
            bytes = md5.ComputeHash(ToBytes(s2));
            s2 = ToHex(bytes);
            bytes = md5.ComputeHash(ToBytes(s3));
            s3 = ToHex(bytes);
            string s4 = s + ":" + nonce + ":" + nonceCount + ":" + cnonce + ":" + 
             qop + ":" + s2;
            string result = null;
            bytes = md5.ComputeHash(ToBytes(s4));
            result = ToHex(bytes);
            expectedResponseAuth = s + ":" + nonce + ":" + nonceCount + ":" + cnonce + ":" + 
             qop + ":" + s3;
            bytes = md5.ComputeHash(ToBytes(expectedResponseAuth));
            expectedResponseAuth = ToHex(bytes);
            return result;
        }

        private string ToLatin1(string value) {
            Encoding latin = Encoding.GetEncoding("iso-8859-1");
            byte[] bytes = latin.GetBytes(value);
            string s2 = latin.GetString(bytes, 0, bytes.Length);
            // A changed round trip means some char has no Latin-1 form.
            if (s2 == value) {
                return ToByteString(bytes);
            }
            string s = GetParameter("charset");
            if (s.Length > 0) {
                return ToByteString(Encoding.UTF8.GetBytes(value));
            }
            throw new CryptographicException(EncodingNotSupportedMessage);
        }

        private static string[] SplitChallenge(string text) {
            // Splits on commas that are not inside a quoted value.
            ArrayList parts = new ArrayList();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++) {
                if (text[i] == '"') {
                    quoted = !quoted;
                } else if (text[i] == ',' && !quoted) {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return (string[])parts.ToArray(typeof(string));
        }

        /// <summary>
        /// Reads the server response to ensure that the server has successfully 
        /// authenticated.
        /// </summary>
        /// <param name="encodedResponse"> The server response message.</param>
        /// <returns>True if the exchange succeeded.  False otherwise.</returns>
        public bool VerifyServerResponse(string encodedResponse) {
            byte[] challenge = Convert.FromBase64String(encodedResponse);
            string s = ToByteString(challenge);
            // Takes everything after the first '=' following the first "rspauth", so any text
            // after the value makes the match fail.
            int index = s.IndexOf("rspauth");
            if (index < 0) {
                return false;
            }
            index = s.IndexOf("=", index + 7);
            if (index < 0) {
                return false;
            }
            string s2 = s.Substring(index + 1);
            // Ordinal, case-sensitive compare against lower-case hex.
            return (s2 == expectedResponseAuth);
        }

        /// <summary>
        /// Returns the value of the specified parameter.
        /// </summary>
        /// <param name="name"> The name of the parameter to 
        /// search the preamble.</param>
        /// <returns> Returns a string value of the parameter found.
        /// If the parameter or its value is not found,
        /// an empty string is returned.
        /// </returns>
        private string GetParameter(string name) {
            // Each comma-separated part is searched for the name as a case-insensitive substring,
            // and the first part that contains it wins.
            name = name.ToUpper(CultureInfo.InvariantCulture);
            string s;
            foreach (string s2 in challengeParts) {
                s = s2.ToUpper(CultureInfo.InvariantCulture);
                // Does this match the requested parameter?
                if (s.IndexOf(name) >= 0) {
                    int index = s2.IndexOf("=");
                    if (index <= 0) {
                        // -1 means no "=" found.  0 means "=" was the 
                        // first character found.
                        return "";
                    }
                    string s3 = s2.Substring(index + 1);
                    // A value starting with a quote loses its first and last char.
                    if (s3.IndexOf("\"") == 0) {
                        // The string is quoted, remove the quotes.
                        return s3.Substring(1, s3.Length - 2);
                    }
                    // The string isn't quoted, return as is.
                    return s3;
                }
            }
            return "";
        }

        /// <summary>
        /// Converts the specified string into a byte array.
        /// </summary>
        /// <param name="text"> The string to convert to bytes.</param>
        /// <returns> The resulting byte array.</returns>
        private static byte[] ToBytes(string text) {
            // Keeps the low 8 bits of each char; undoes ToByteString for chars 0-255.
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++) {
                bytes[i] = (byte)text[i];
            }
            return bytes;
        }

        /// <summary>
        /// Converts the specified byte array into a string.
        /// </summary>
        /// <param name="data"> The byte array to convert to a string.</param>
        /// <returns> The resulting string.</returns>
        private static string ToByteString(byte[] data) {
            char[] chars = new char[data.Length];
            for (int i = 0; i < data.Length; i++) {
                chars[i] = (char)data[i];
            }
            return new string(chars);
        }
    }
}
