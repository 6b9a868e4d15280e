/*
 * Parses and builds FTP control-channel text. Most parsers first call GetResponseText, which takes
 * the last LF-terminated line of a reply and drops its first four characters (the code and
 * separator). They then read a date, size, quoted path or endpoint from that text, throwing
 * FtpException with InvalidResponse when it cannot be read. ComposePortCommand builds PORT or EPRT
 * for active mode, and ParsePassiveModeResponse reads passive replies. Authenticator computes a
 * one-time password from the algorithm, sequence and seed that DecodeOtpChallenge extracts.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using ComponentPro;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
    internal static class Parser
    {
        /// <summary>
        /// The input is a whole reply, not just the timestamp. The text must be 14 to 18
        /// characters: "YYYYMMDDHHMMSS" becomes ".0", a 15th digit gets a dot inserted before it,
        /// and the fraction is right-padded to three digits; a 16-character value ending ".5" gives
        /// 500 ms. Any out-of-range part returns false.
        /// </summary>
        public static bool TryParseMLSxDate(string dateStr, out DateTime? date)
        {
            date = null;

            string str = GetResponseText(dateStr);
            if (str.Length < 14)
                return false;
            if (str.Length > 18)
                return false;
            if (str.Length == 15)
            {
                if (str.IndexOf(".") >= 0)
                    return false;
                str = str.Insert(14, ".");
            }
            if (str.Length == 14)
                str += ".0";
            str = str.PadRight(18, '0');

            try
            {
                date = new DateTime(Int32.Parse(str.Substring(0, 4)), Int32.Parse(str.Substring(4, 2)), Int32.Parse(str.Substring(6, 2)), Int32.Parse(str.Substring(8, 2)), Int32.Parse(str.Substring(10, 2)), Int32.Parse(str.Substring(12, 2)), Int32.Parse(str.Substring(15, 3)));
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Example: port 50000 is sent as 195,80, since 195*256+80 is 50000. An IPv6 endpoint gives
        /// EPRT |2| with any "%scope" suffix removed and uppercased. An IPv4 endpoint with
        /// clientIPv6Available gives EPRT |1|, and any other family falls back to PORT with
        /// 0,0,0,0.
        /// </summary>
        public static string ComposePortCommand(EndPoint point, bool clientIPv6Available)
        {
            IPEndPoint ipEndPoint = point as IPEndPoint;

            string cmd;
            if (ipEndPoint == null)
                throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);

            int port = ipEndPoint.Port;
            byte[] addressBytes = ipEndPoint.Address.GetAddressBytes();

            if (addressBytes.Length != 4)
            {
                if (ipEndPoint.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    string scopedAddress = ipEndPoint.Address.ToString();
                    int iPercent = scopedAddress.IndexOf('%');
                    if (iPercent >= 0)
                        scopedAddress = scopedAddress.Substring(0, iPercent);
                    return string.Format("EPRT |2|{0}|{1}|", scopedAddress.ToUpper(CultureInfo.InvariantCulture), port);
                }
                else
                    addressBytes = new byte[4];
            }
            else if (clientIPv6Available)
                return string.Format("EPRT |1|{0}|{1}|", ipEndPoint.Address, port);

            cmd = "PORT {0},{1},{2},{3},{4},{5}";
            return string.Format(cmd, addressBytes[0], addressBytes[1], addressBytes[2], addressBytes[3], (port >> 8) & 0xFF, port & 0xFF);
        }

        /// <summary>
        /// The whole string is read as hexadecimal into a 32-bit unsigned value, so "1A2B" gives
        /// 6699. Any failure is reported as an XCRC parse error.
        /// </summary>
        public static long ParseHashResponse(string resp)
        {
            try
            {
                return Convert.ToUInt32(resp, 16);
            }
            catch
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.InvalidResponse);
            }
        }

        /// <summary>
        /// Example: "213 1024\r\n" has its only LF at 9, so j is 4 and the text is "1024". The
        /// reply must end with LF, and its last line must be longer than the four-character prefix.
        /// </summary>
        public static string GetResponseText(string b)
        {
            int i = b.LastIndexOf('\n');
            if (i < 4)
                throw new FtpException(string.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.InvalidResponse);
            int j = b.LastIndexOf('\n', i - 1) + 5;
            if (i <= j)
                throw new FtpException(string.Format("Invalid FTP response ({0}).", "D"), FtpExceptionStatus.InvalidResponse);
            return b.Substring(j, i - j).Trim().Replace("\r", "");
        }

        public static long ParseResponseLength(string b)
        {
            try
            {
                string temp = Parser.GetResponseText(b);
                // For "213 1024 bytes." the text becomes "1024 bytes", then "1024", giving 1024.
                temp = temp.TrimEnd('.');
                if (temp.EndsWith("bytes"))
                    return Int64.Parse(temp.Substring(0, temp.Length - 5).TrimEnd(' '));
                else
                    return Int64.Parse(temp);
            }
            catch
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.InvalidResponse);
            }
        }

        public static DateTime ParseMDTMResponse(string responseText)
        {
            DateTime? date;
            if (!TryParseMLSxDate(responseText, out date))
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
            return date.Value;
        }

        /// <summary>
        /// An empty line before the first non-250 line throws. Trailing blank lines are removed
        /// first by TrimEnd, so they never trigger this.
        /// </summary>
        public static string GetMLxLine(string lines)
        {
            // Return the first line that isn't a 250 status line.
            lines = lines.Replace("\r", "").TrimEnd();
            string[] linesArr = lines.Split('\n');
            for (int i = 0; i < linesArr.Length; i++)
            {
                string line = linesArr[i].Trim();
                if (line.Length == 0)
                    throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.InvalidResponse);
                if (!line.StartsWith("250", StringComparison.Ordinal))
                    return line;
            }
            // Some servers prefix the facts line with the reply code.
            if (linesArr.Length == 3)
            {
                // Example: "250-Listing", "250- type=file;size=5; x", "250 End" returns
                // "type=file;size=5; x".
                string typeLine = linesArr[1].Trim();
                if (typeLine.StartsWith("250-", StringComparison.Ordinal) && typeLine.IndexOf("type=", StringComparison.OrdinalIgnoreCase) >= 0)
                    return typeLine.Substring(4);
            }
            return "";
        }

        /// <summary>
        /// Returns the seed and sets fto and seq from a 331 reply such as "Response to otp-md5 99
        /// ab12", which gives Md5, 99 and "ab12". The sequence must fit in Int16. On a bad
        /// sequence, null is returned with fto already set.
        /// </summary>
        public static string DecodeOtpChallenge(FtpResponse resp, out FtpOtp fto, out int seq)
        {
            fto = null;
            seq = 0;
            string challenge = "Response to otp-";
            if (resp.Code != 331 || !resp.Description.StartsWith(challenge, StringComparison.Ordinal))
                return null;

            string[] parms = resp.Description.Substring(challenge.Length).ToLower(CultureInfo.InvariantCulture).Split(' ');
            if (parms.Length < 3)
                return null;
            switch (parms[0])
            {
                case "md4":
                    fto = new FtpOtp(HashingAlgorithmId.Md4);
                    break;
                case "md5":
                    fto = new FtpOtp(HashingAlgorithmId.Md5);
                    break;
                default:
                    return null;
            }
            
            try
            {
                seq = Convert.ToInt16(parms[1]);
            }
            catch 
            { 
                return null;
            }
            return parms[2];
        }

        public static string ParseNamelistResponse(string resp)
        {
            string dummy;
            return ParseNamelistResponse(resp, out dummy);
        }

        /// <summary>
        /// Example: '257 "/a ""b"" c" created' gives '/a "b" c', with rest ' created'. Text with
        /// fewer than two quotes gives null.
        /// </summary>
        public static string ParseNamelistResponse(string resp, out string rest)
        {
            rest = string.Empty;
            resp = Parser.GetResponseText(resp);
            if (resp.Length < 2)
                return null;

            int startIndex = resp.IndexOf('\"');
            int endIndex = resp.LastIndexOf('\"');
            if (endIndex <= startIndex)
                return null;
            if (endIndex + 1 < resp.Length)
                rest = resp.Substring(endIndex + 1);
            string path = resp.Substring(startIndex + 1, endIndex - startIndex - 1);

            // handle quote escape
            return path.Replace("\"\"", "\"");
        }

        /// <summary>
        /// For PASV, the six comma-separated numbers are read as four address bytes and a port of
        /// p1*256+p2. Otherwise the port is read between "||" and "|)", and the address is taken
        /// from the control endpoint, or IPAddress.None when that is not an IPEndPoint.
        /// </summary>
        public static IPEndPoint ParsePassiveModeResponse(EndPoint point, string command, string reply)
        {
            reply = GetResponseText(reply);
            if (command == "PASV")
            {
                // filter out garbage
                string good = "";
                // Digits are kept, ',' and '.' become '.', and spaces are kept except leading or
                // repeated ones. Everything else is dropped, so "Entering Passive Mode
                // (h1,h2,h3,h4,195,80)." reduces to "h1.h2.h3.h4.195.80".
                for (int i = 0; i < reply.Length; i++)
                {
                    char ch = reply[i];
                    if (ch == ' ' && (good.Length == 0 || good[good.Length - 1] == ' '))
                        continue;
                    if (ch >= '0' && ch <= '9')
                        good += ch;
                    else if (ch == '.' || ch == ',')
                        good += '.';
                    else if (ch == ' ')
                        good += ' ';
                }

                good = good.Trim(' ', '.');
                foreach (string item in good.Split(' '))
                {
                    good = item.Trim(' ', '.');
                    // Each space-separated token of 11 to 23 characters with six parts is tried in
                    // turn; the first that parses wins.
                    if (good.Length >= 11 && good.Length <= 23)
                    {
                        string[] items = good.Split('.');
                        if (items.Length == 6)
                        {
                            try
                            {
                                // The first octet goes in the lowest byte, matching the byte order
                                // the IPEndPoint(long) constructor expects.
                                long lip = (byte.Parse(items[0]) + ((uint) byte.Parse(items[1]) << 8) + ((uint) byte.Parse(items[2]) << 16) + ((uint) byte.Parse(items[3]) << 24));
                                int port = ((byte.Parse(items[4]) << 8) + byte.Parse(items[5]));
                                return new IPEndPoint(lip, port);
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            else
            {
                int iTail = reply.LastIndexOf("|)", StringComparison.Ordinal);
                if (iTail >= 0)
                {
                    // For "(|||50000|)" the search backward from "|)" finds the "||" just before
                    // the digits, so len is 5 and the candidate is "50000".
                    int iHead = reply.LastIndexOf("||", iTail, StringComparison.Ordinal);
                    if (iHead >= 0)
                    {
                        int len = iTail - iHead - 2;
                        if (len > 0)
                        {
                            string cand = reply.Substring(iHead + 2, len);
                            try
                            {
                                int port = UInt16.Parse(cand);
                                IPEndPoint ep = point as IPEndPoint;
                                return (ep != null) ? new IPEndPoint(ep.Address, port) : new IPEndPoint(IPAddress.None, port);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            throw new FtpException(string.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.InvalidResponse);
        }

        /// <summary>
        /// Handles several reply forms. Text starting with "FTP" is returned whole without trailing
        /// dots, and "FILE:" is followed by the name. Otherwise the name follows the last " for "
        /// or the last space, so "Opening data connection for file.txt." gives "file.txt".
        /// </summary>
        public static string ParseStouResponse(string resp)
        {
            string resultPath;
            if (resp.StartsWith("FTP", StringComparison.Ordinal))
            {
                resultPath = resp.TrimEnd('.');
            }
            else if (resp.StartsWith("FILE:", StringComparison.Ordinal))
            {
                resultPath = resp.Substring(5).Trim();
            }
            else
            {
                int start = resp.LastIndexOf(" for ", StringComparison.Ordinal);
                if (start > 0)
                {
                    start += 5;
                }
                else
                {
                    // This wording carries no file name, so null means the name is unknown.
                    if (resp.EndsWith("Transfer starting.", StringComparison.Ordinal))       // server supplies no extra info
                        return null;

                    start = resp.LastIndexOf(' ');
                    if (start > 0)
                        start++;
                }

                if (start <= 0)
                    throw new FtpException(string.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.InvalidResponse);

                resultPath = resp.Substring(start).Trim(new char[] { '.', ' ' });
            }

            return resultPath;
        }

        public static string ExtractFtpResponse(FtpResponse resp)
        {
            if (resp.RawResponse == null)
                return null;

            CultureInfo ci = CultureInfo.InvariantCulture;
            // On each line the regex removes the leading "code-" or "code " prefix, or else any
            // leading spaces, plus trailing spaces, tabs and CR. So "250-Features\r\n MLST\r\n250
            // End" becomes "Features\nMLST\nEnd".
            string pattern = @"(?:^{0}(?:-{1}| )|^\x20*|[ \t\r]*$)";
            Regex regex = new Regex(string.Format(ci, pattern, resp.Code, string.Empty), RegexOptions.Multiline);
            return regex.Replace(resp.RawResponse, string.Empty);
        }
    }

    internal class Authenticator
    {
        /// <summary>
        /// The lowercased seed is followed by the password as given; the loop then hashes
        /// count+1 times, each time folding the 16-byte digest to 8 bytes by XOR of its halves.
        /// </summary>
        public static string BuildOtpHexString(FtpOtp fto, int count, string seed, string password)
        {
            byte[] sd = FtpEncoding.Default.GetBytes(seed.ToLower(CultureInfo.InvariantCulture));
            byte[] passwd = FtpEncoding.Default.GetBytes(password);
            
            byte[] tmp = new byte[passwd.Length + sd.Length];
            sd.CopyTo(tmp, 0);
            passwd.CopyTo(tmp, sd.Length);
            passwd = tmp;

            byte[] part;
            byte[] folded;
            int i, j;
            // Runs count+1 times, so a count of 0 still hashes once.
            for (i = 0; i <= count; i++)
            {
                // Folding reads bytes 0 to 15, so the digest must be at least 16 bytes long, as
                // MD4 and MD5 digests are.
                part = fto.ComputeHash(passwd);
                folded = new byte[8];
                for (j = 0; j < 8; j++)
                    folded[j] = (byte)(part[j] ^ part[j + 8]);

                passwd = folded;
            }
            // The final 8 bytes become 16 lowercase hex digits with no separators.
            return BitConverter.ToString(passwd).Replace("-","").ToLower(CultureInfo.InvariantCulture);
        }
    }
}
