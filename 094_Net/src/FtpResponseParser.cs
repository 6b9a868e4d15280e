/*
 * Static helpers that extract values from FTP reply text (timestamps, sizes, checksums, paths,
 * passive endpoints, OTP challenges and STOU names) and build the PORT/EPRT command. Several of
 * them read only the last reply line through GetLastLineText, which drops the three-digit code and
 * its separator. Unreadable replies raise FtpException with status InvalidResponse, except in
 * TryParseTimestamp, ParseOtpChallenge and ParseQuotedPath, where many cases return false or null
 * instead.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Globalization;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;

sealed partial class FtpResponseParser {
   FtpResponseParser() {
   }
   /// <summary>
   /// Accepts 14 to 18 characters. Fourteen digits gain ".0", and 15 characters without a dot gain
   /// one after the fourteenth; everything is then padded to 18, so the last three characters are
   /// milliseconds and a single fractional digit 5 becomes 500 ms. A 15-character text that already
   /// has a dot is rejected, and any value DateTime refuses returns false.
   /// </summary>
   public static bool TryParseTimestamp(string response, out DateTime? fecha) {
      fecha = null;
      var text = GetLastLineText(response);
      if (text.Length < 14) { // YYYYMMDDHHMMSS
         return false;
      }
      if (text.Length > 18) { // YYYYMMDDHHMMSS.FFF
         return false;
      }
      if (text.Length == 15) {
         int idxPuntoDecimal = text.IndexOf(".");
         if (idxPuntoDecimal >= 0) {
            return false;
         }
         text = text.Insert(14, ".");
      }
      if (text.Length == 14) {
         text += ".0";
      }
      text = text.PadRight(18, '0');
      try {
         fecha = new DateTime(int.Parse(text.Substring(0, 4)), int.Parse(text.Substring(4, 2)), int.Parse(text.Substring(6, 2)), int.Parse(text.Substring(8, 2)), int.Parse(text.Substring(10, 2)), int.Parse(text.Substring(12, 2)), int.Parse(text.Substring(15, 3)));
         return true;
      } catch {
         return false;
      }
   }
   /// <summary>
   /// An IPv6 endpoint yields EPRT with protocol 2 and the address minus its zone suffix. An IPv4
   /// endpoint yields EPRT with protocol 1 when sendRangeOption is set, otherwise PORT. Port 50000
   /// splits into 50000 &gt;&gt; 8 = 195 and 50000 &amp; 0xFF = 80, and other address lengths fall
   /// through to PORT with four zero bytes.
   /// </summary>
   public static String GetPortCommand(EndPoint serv, Boolean sendRangeOption) {
      var ipEndPoint = serv as IPEndPoint;
      if (ipEndPoint == null) {
         throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
      }
      var puerto = ipEndPoint.Port;
      var bytes = ipEndPoint.Address.GetAddressBytes();
      var longBytes = bytes.Length != 4;
      if (longBytes) {
         var af = ipEndPoint.AddressFamily;
         if (af == System.Net.Sockets.AddressFamily.InterNetworkV6) {
            var ipString = ipEndPoint.Address.ToString();
            var scope = ipString.IndexOf('%');
            if (scope >= 0) {
               ipString = ipString.Substring(0, scope);
            }
            return String.Format("EPRT |2|{0}|{1}|", ipString.ToUpperInvariant(), puerto);
         }
         bytes = new System.Byte[4];
      } else {
         if (sendRangeOption) {
            return String.Format("EPRT |1|{0}|{1}|", ipEndPoint.Address, puerto);
         }
      }
      return String.Format("PORT {0},{1},{2},{3},{4},{5}", bytes[0], bytes[1], bytes[2], bytes[3], (puerto >> 8) & 0xFF, puerto & 0xFF);
   }
   /// <summary>
   /// The reply is read as a hexadecimal 32-bit unsigned value and widened to long, so the result
   /// is never negative.
   /// </summary>
   public static long ParseCrc(string response) {
      try {
         return Convert.ToUInt32(response, 16);
      } catch {
         throw new FtpException(string.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.InvalidResponse);
      }
   }
   /// <summary>
   /// The last line runs from the previous '\n' plus five characters (the newline and "NNN ") up to
   /// the final '\n'. For "213 1234\r\n" there is no earlier newline, so start is -1 + 5 = 4 and
   /// the result is "1234". A final newline before index 4, or an empty span, throws.
   /// </summary>
   public static string GetLastLineText(string sText) {
      var end = sText.LastIndexOf('\n');
      if (end < 4) {
         throw new FtpException(string.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.InvalidResponse);
      }
      var start = sText.LastIndexOf('\n', end - 1) + 5;
      if (end <= start) {
         throw new FtpException(string.Format("Invalid FTP response ({0}).", "D"), FtpExceptionStatus.InvalidResponse);
      }
      return sText.Substring(start, end - start).Trim().Replace("\r", "");
   }
   /// <summary>
   /// Trailing dots and a "bytes" suffix are removed first, so "1024 bytes." parses to 1024.
   /// </summary>
   public static long ParseSize(string response) {
      long size;
      try {
         var resp = GetLastLineText(response);
         resp = resp.TrimEnd('.');
         if (resp.EndsWith("bytes")) {
            resp = resp.Substring(0, resp.Length - 5).TrimEnd(' ');
         }
         size = long.Parse(resp);
      } catch {
         throw new FtpException(string.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.InvalidResponse);
      }
      return size;
   }
   public static DateTime ParseModificationTime(string response) {
      DateTime? dt;
      if (!TryParseTimestamp(response, out dt)) {
         throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
      }
      return dt.Value;
   }
   /// <summary>
   /// Returns the first trimmed line that does not start with "250", and an empty line throws. If
   /// every line starts with 250, a three-line reply whose middle line begins "250-" and contains
   /// "type=" gives the text after "250-"; anything else gives an empty string.
   /// </summary>
   public static string ParseMlstLine(string response) {
      response = response.Replace("\r", "").TrimEnd();
      var lines = response.Split(new char[] { '\n' });
      for (var index = 0; index < lines.Length; index++) {
         var line = lines[index].Trim();
         if (line.Length == 0) {
            throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.InvalidResponse);
         }
         if (!line.StartsWith("250", StringComparison.Ordinal)) {
            return line;
         }
      }
      if (lines.Length == 3) {
         var line = lines[1].Trim();
         if (line.StartsWith("250-", StringComparison.Ordinal)) {
            if (line.IndexOf("type=", StringComparison.OrdinalIgnoreCase) >= 0) {
               return line.Substring(4);
            }
         }
      }
      return "";
   }
   /// <summary>
   /// Only a 331 reply whose text starts with "Response to otp-" is read, as algorithm, sequence
   /// and seed separated by spaces, and the seed is returned. An unknown algorithm, fewer than
   /// three items or a sequence outside the Int16 range gives null.
   /// </summary>
   public static string ParseOtpChallenge(FtpResponse response, out FtpOtp cryptoService, out int sequence) {
      cryptoService = null;
      sequence = 0;
      var responseTag = "Response to otp-";
      if (response.Code != 331 || !response.Description.StartsWith(responseTag, StringComparison.Ordinal)) {
         return null;
      }
      var items = response.Description.Substring(responseTag.Length).ToLowerInvariant().Split(' ');
      if (items.Length < 3) {
         return null;
      }
      switch (items[0]) {
      case "md4":
         cryptoService = new FtpOtp(HashingAlgorithmId.Md4);
         break;
      case "md5":
         cryptoService = new FtpOtp(HashingAlgorithmId.Md5);
         break;
      default:
         return null;
      }
      try {
         sequence = Convert.ToInt16(items[1]);
      } catch {
         return null;
      }
      return items[2];
   }
   public static string ParseQuotedPath(string response) {
      string mlst;
      return ParseQuotedPath(response, out mlst);
   }
   /// <summary>
   /// Takes the text between the first and last double quote and turns doubled quotes into one, so
   /// "/a ""b""" gives /a "b"; text after the closing quote goes to mlst. Fewer than two quotes
   /// gives null.
   /// </summary>
   public static string ParseQuotedPath(string response, out string mlst) {
      mlst = string.Empty;
      response = GetLastLineText(response);
      if (response.Length < 2) {
         return null;
      }
      var i = response.IndexOf('\"');
      var j = response.LastIndexOf('\"');
      if (j <= i) {
         return null;
      }
      if (j + 1 < response.Length) {
         mlst = response.Substring(j + 1);
      }
      return response.Substring(i + 1, j - i - 1).Replace("\"\"", "\"");
   }
   public static IPEndPoint ParsePassiveEndPoint(EndPoint cs, string command, string response) {
      response = GetLastLineText(response);
      // For PASV, digits are kept, '.' and ',' both become '.', runs of spaces collapse to one and
      // other characters are dropped. Each space-separated piece of 11–23 characters with six
      // fields is tried in turn, with the first field placed in the lowest address byte and the
      // port computed as p1 * 256 + p2, so 195,80 gives 50000.
      if (command == "PASV") {
         var ipInfo = "";
         for (var index = 0; index < response.Length; index++) {
            var character = response[index];
            if (character != ' ' || (ipInfo.Length != 0 && ipInfo[ipInfo.Length - 1] != ' ')) {
               if (character >= '0' && character <= '9') {
                  ipInfo += character.ToString();
               } else if (character == '.' || character == ',') {
                  ipInfo += ".";
               } else if (character == ' ') {
                  ipInfo += " ";
               }
            }
         }
         ipInfo = ipInfo.Trim(' ', '.');
         foreach (var piece in ipInfo.Split(' ')) {
            ipInfo = piece.Trim(' ', '.');
            if (ipInfo.Length < 11 || ipInfo.Length > 23) {
               continue;
            }
            var bytes = ipInfo.Split('.');
            if (bytes.Length != 6) {
               continue;
            }
            try {
               var address = byte.Parse(bytes[0]) + (byte.Parse(bytes[1]) << 8) + (byte.Parse(bytes[2]) << 16) + (byte.Parse(bytes[3]) << 24);
               var port = (byte.Parse(bytes[4]) << 8) + byte.Parse(bytes[5]);
               return new IPEndPoint((uint)address, port);
            } catch {
            }
         }
      } else {
         // Other commands read the port between the last "||" and "|)", so "(|||50000|)" gives
         // 50000, and reuse the control connection's IP. Without an IP control endpoint the
         // address is IPAddress.None, which Connect treats as a request to dial the server by
         // name.
         var end = response.LastIndexOf("|)", StringComparison.Ordinal);
         if (end >= 0) {
            var start = response.LastIndexOf("||", end, StringComparison.Ordinal);
            if (start >= 0) {
               var length = end - start - 2;
               if (length > 0) {
                  var portText = response.Substring(start + 2, length);
                  try {
                     var port = ushort.Parse(portText);
                     var ipEndPoint = cs as IPEndPoint;
                     return ipEndPoint == null ? new IPEndPoint(IPAddress.None, port) : new IPEndPoint(ipEndPoint.Address, port);
                  } catch {
                  }
               }
            }
         }
      }
      throw new FtpException(string.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.InvalidResponse);
   }
   /// <summary>
   /// Checks in order: text starting with "FTP" is returned minus trailing dots, a "FILE:" prefix
   /// is stripped, and then the text after the last " for " is used. If there is no " for ",
   /// "Transfer starting." at the end gives null and otherwise the last word is taken. Dots and
   /// spaces are trimmed from the result, so "... for name.txt." gives "name.txt".
   /// </summary>
   public static string ParseStouFileName(string response) {
      if (response.StartsWith("FTP", StringComparison.Ordinal)) {
         return response.TrimEnd('.');
      }
      if (response.StartsWith("FILE:", StringComparison.Ordinal)) {
         return response.Substring(5).Trim();
      }
      var i = response.LastIndexOf(" for ", StringComparison.Ordinal);
      if (i > 0) {
         i += 5;
      } else if (response.EndsWith("Transfer starting.", StringComparison.Ordinal)) {
         return null;
      } else {
         i = response.LastIndexOf(' ');
         if (i > 0) {
            i++;
         }
      }
      if (i <= 0) {
         throw new FtpException(string.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.InvalidResponse);
      }
      return response.Substring(i).Trim(new char[] { '.', ' ' });
   }
   public static string GetResponseText(FtpResponse response) {
      if (response.RawResponse == null) {
         return null;
      }
      // On each line, the multiline pattern removes a leading "code-" or "code " marker, leading
      // spaces, and trailing spaces, tabs and CRs, so "230-Hi\r\n230 Done\r\n" becomes
      // "Hi\nDone\n".
      var i = new Regex(string.Format(CultureInfo.InvariantCulture, "(?:^{0}(?:-{1}| )|^\\x20*|[ \t\r]*$)", response.Code, ""), RegexOptions.Multiline);
      var resp = i.Replace(response.RawResponse, "");
      return resp;
   }
}
